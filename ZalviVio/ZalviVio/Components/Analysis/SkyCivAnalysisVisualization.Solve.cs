/*
 * Draws one chosen kind of structural analysis result for one load case or combination into the
 * active Rhino document, and outputs reaction positions and vectors. The solve takes the results
 * JSON from input 0 or a cached copy, and reads the model file beside the document for node
 * coordinates and member end nodes. It then walks the results run whose name matches the requested
 * combination. Each result group calls ClearPreviousResults with the type recorded in the
 * resultRun field before recording the new one. Drawing calls are queued to the UI thread, and
 * reactions become arrows, displacements displaced member lines, and member forces coloured lines,
 * labels or filled diagrams.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using ZalviVio.Components.Analysis;
using ZalviVio.Util;
using System.Windows.Forms;

namespace ZalviVio.Components.Analysis
{
    public partial class SkyCivAnalysisVisualization : GH_Component
    {
        /// <summary>
        /// Call order inside each result group matters: ClearPreviousResults runs before resultRun
        /// is overwritten, because resultRun is the only record of which type was drawn on the
        /// previous solve.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Failures below end in the catch at the bottom and show as an error on the component,
            // for example a missing model file, malformed JSON, a run without a "name" key or a
            // non-numeric node id.
            try
            {
                // Retrieve inputs
                string analysisJSON = string.Empty;
                string loadCombination = string.Empty;
                string resultType = string.Empty;
                double scalarFactor = 1.0; // Default to 1.0
                // Input 0 takes priority. The cachedAnalysisJson field is used only when it yields
                // nothing, and with neither the solve stops with a warning before any file is
                // read.
                if (!DA.GetData(0, ref analysisJSON))
                {
                    if (!string.IsNullOrEmpty(cachedAnalysisJson))
                    {
                        analysisJSON = cachedAnalysisJson;
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "No AnalysisJSON provided and no cached analysis available.");
                        return;
                    }
                }
                // Both the combination name and the result type are required. Because of the
                // short-circuit, resultType is not read when loadCombination is missing, and
                // either way the solve stops with a warning and no outputs are set.
                if (!DA.GetData(1, ref loadCombination) || !DA.GetData(2, ref resultType))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please provide valid inputs.");
                    return;
                }
                // Reading a GH_Number leaves the variable null when the input is empty, and that
                // null alone selects the default of 1.0, so GetData's return value is not checked
                // here.
                GH_Number scalarFactorInput = null;
                DA.GetData(3, ref scalarFactorInput); // "ScalarFactor"
                                                      // Assign either default or numerical value
                if (scalarFactorInput == null)
                {
                    scalarFactor = 1.0;
                }
                else
                {
                    scalarFactor = scalarFactorInput.Value;
                }
                // Only the reaction group adds to these lists, one point and one vector per
                // matched node, so index i of both lists refers to the same node.
                List<Point3d> positions = new List<Point3d>();
                List<Vector3d> vectors = new List<Vector3d>();


                // Pull mod file for frame and support geometry 
                string folder = Path.GetDirectoryName(OnPingDocument().FilePath) ?? Path.GetTempPath();
                string modName = Path.GetFileNameWithoutExtension(OnPingDocument().DisplayName);
                // An asterisk in the display name would end up in the model file name, so it is
                // removed, e.g. "Frame*" becomes "Frame".
                if (modName.Contains("*"))
                {
                    modName = modName.Replace("*", "");
                }
                // The model file must sit in the same folder as the document (the temp folder while
                // it is unsaved) and be named after it with "_mod_input.json" appended, e.g.
                // "Frame.gh" reads "Frame_mod_input.json". A missing file throws, and the catch below
                // reports it as an error.
                var modelJson = File.ReadAllText(folder + Path.DirectorySeparatorChar + modName + "_mod_input.json");
                // The model is parsed once as a dynamic object and given to both parsers, which
                // then serve the node coordinate and member end node lookups used by every result
                // group.
                var model = JsonConvert.DeserializeObject<dynamic>(modelJson);

                NodeParser np = new NodeParser(model);
                MemberParser mp = new MemberParser(model);

                // The largest member length is the reference passed to ApplyMinimumOffset for
                // reactions and displacements. Member forces pass each member's own length
                // instead.
                double maxMemberLength = mp.GetMaxMemberLength(np.Nodes);

                // Deserialize the analysis results JSON
                dynamic analysisResults = JsonConvert.DeserializeObject(analysisJSON);

                // If the results deserialize to null, nothing is drawn and execution goes straight
                // to setting both outputs, which are then empty.
                if (analysisResults != null)
                {
                    // Only the choice of group ignores case. The comparisons and key derivations
                    // inside each group use resultType exactly as given.
                    switch (resultType.ToLower())
                    {
                        case "reactions_fx":
                        case "reactions_fy":
                        case "reactions_fz":
                        case "reactions_mx":
                        case "reactions_my":
                        case "reactions_mz":

                            // If there is a previous result, clear it
                            if (resultRun != null && resultRun != "")
                            {
                                ClearPreviousResults(resultRun);
                            }
                            // The new type is recorded only after the old one has been cleared, so
                            // the next solve clears this type in turn.
                            resultRun = resultType.ToLower();

                            // Check for reactions results
                            foreach (var run in analysisResults.Properties())
                            {
                                // Each run must be a JSON object, because the cast throws
                                // otherwise and the catch reports it.
                                dynamic runObject = (JObject)run.Value;

                                // Each top-level property of the results is one load case or
                                // combination, and only the one whose "name" equals the LoadCombination
                                // input is drawn. If none match, nothing is drawn and both outputs
                                // are empty lists.
                                if (runObject["name"].ToString() == loadCombination)
                                {
                                    // Extract reactions fx, fy, fz, mx, my, mz for this node
                                    string reactionKey = "";
                                    // The prefix is stripped and the first letter capitalised to
                                    // match the keys inside each reaction entry, e.g.
                                    // "reactions_fz" gives "fz" and then "Fz".
                                    switch (resultType.Replace("reactions_", ""))
                                    {
                                        case "mx":
                                        case "my":
                                        case "mz":
                                        case "fx":
                                        case "fy":
                                        case "fz":
                                            reactionKey = resultType.Replace("reactions_", "");
                                            reactionKey = reactionKey.Substring(0, 1).ToUpper() + reactionKey.Substring(1);
                                            break;
                                    }

                                    // Under "reactions", each property name is a node id, and its
                                    // value holds one entry per component, read here through
                                    // reactionKey.
                                    foreach (var reaction in runObject["reactions"])
                                    {
                                        // The id goes through an integer and back to a string for
                                        // the node lookup, so "007" is looked up as "7". A
                                        // non-numeric name throws.
                                        int reactionId = Convert.ToInt32(reaction.Name);

                                        // Retrieve node position based on nodeId
                                        var nodePosition = np.GetNodeXYZ(reactionId.ToString());

                                        // Compute vector components based on reactionType
                                        double reactionValue = reaction.Value[reactionKey].Value;
                                        // The value passes through ApplyMinimumOffset before it is
                                        // used, so the output vector, the arrow and the label all
                                        // carry the adjusted value rather than the raw one.
                                        reactionValue = ApplyMinimumOffset(reactionValue, maxMemberLength);

                                        // Forces and moments both become a vector along one global
                                        // axis. A moment's vector points along the axis it acts
                                        // about, e.g. an Mz of 5 gives (0, 0, 5).
                                        Vector3d reactionVector = new Vector3d(0, 0, 0);
                                        if (resultType == "reactions_fx")
                                        {
                                            reactionVector = new Vector3d(reactionValue, 0, 0);
                                        }
                                        else if (resultType == "reactions_fy")
                                        {
                                            reactionVector = new Vector3d(0, reactionValue, 0);
                                        }
                                        else if (resultType == "reactions_fz")
                                        {
                                            reactionVector = new Vector3d(0, 0, reactionValue);
                                        }
                                        else if (resultType == "reactions_mx")
                                        {
                                            reactionVector = new Vector3d(reactionValue, 0, 0);
                                        }
                                        else if (resultType == "reactions_my")
                                        {
                                            reactionVector = new Vector3d(0, reactionValue, 0);
                                        }
                                        else if (resultType == "reactions_mz")
                                        {
                                            reactionVector = new Vector3d(0, 0, reactionValue);
                                        }


                                        // Collect position and vector for the outputs
                                        positions.Add(nodePosition);
                                        // Zero-valued reactions are still collected, which keeps
                                        // positions and vectors index-aligned even where no arrow
                                        // is drawn.
                                        vectors.Add(reactionVector);

                                        // Draw Force arrow and label
                                        RhinoApp.InvokeOnUiThread(new Action(() =>
                                        {

                                            // Determine color based on result type
                                            System.Drawing.Color color = Color.Black; // Default color
                                            // Each branch picks black, so forces and moments in
                                            // every direction are drawn in the same colour.
                                            if (resultType == "reactions_fx" || resultType == "reactions_mx")
                                            {
                                                color = Color.Black;
                                            }
                                            else if (resultType == "reactions_fy" || resultType == "reactions_my")
                                            {
                                                color = Color.Black;
                                            }
                                            else if (resultType == "reactions_fz" || resultType == "reactions_mz")
                                            {
                                                color = Color.Black;
                                            }

                                            // Draw arrow if there is a force
                                            if (reactionValue != 0)
                                            {
                                                // Only a non-zero value gets an arrow, labelled with
                                                // the component and two decimals, e.g. "Fz: 12.50".
                                                // The ScalarFactor input and the result type are
                                                // passed along to DrawArrow.
                                                DrawArrow(nodePosition, reactionVector, color, $"{reactionKey}: {reactionValue:F2}", scalarFactor, resultType);
                                            }

                                        }));

                                        // Only the reaction group asks the views to redraw, once
                                        // per reaction. The other groups add objects without an
                                        // explicit redraw.
                                        RhinoDoc.ActiveDoc.Views.Redraw();
                                    }
                                }
                            }
                            break;
                        // Displacement types draw each member at its displaced end positions as
                        // two points, a connecting line and two labels.
                        case "member_displacements_x":
                        case "member_displacements_y":
                        case "member_displacements_z":

                            // Clear any previous results
                            ClearPreviousResults(resultType);
                            // In this group, ClearPreviousResults is called for the requested type
                            // as well as for the type recorded in resultRun.
                            if (!string.IsNullOrEmpty(resultRun))
                            {
                                ClearPreviousResults(resultRun);
                            }
                            resultRun = resultType.ToLower();

                            foreach (var run in analysisResults.Properties())
                            {
                                dynamic runObject = (JObject)run.Value;

                                if (runObject["name"].ToString() == loadCombination)
                                {

                                    // Display Modified Positions
                                    string displacementKey = resultType.Replace("member_displacements_", "displacement_");

                                    // displacementKey turns e.g. "member_displacements_y" into
                                    // "displacement_y". Under that key each property name is a
                                    // member number, and its value holds displacements at stations
                                    // "0.0" and "100.0", the member's start and end.
                                    foreach (var member in runObject["member_displacements"][displacementKey])
                                    {
                                        // Get the end nodes of the member
                                        int memberNumber = Convert.ToInt32(member.Name);
                                        // The member number is normalised through an integer like
                                        // the node ids, and its two end nodes give the undisplaced
                                        // start and end positions.
                                        var (nodeI, nodeJ) = mp.GetNodesForMember(memberNumber.ToString());

                                        Point3d nodePosition0 = np.GetNodeXYZ(nodeI.ToString());
                                        Point3d nodePosition100 = np.GetNodeXYZ(nodeJ.ToString());

                                        // Get displacement at member start and end
                                        double displacement0 = member.Value["0.0"].Value;
                                        double displacement100 = member.Value["100.0"].Value;

                                        displacement0 = ApplyMinimumOffset(displacement0, maxMemberLength);
                                        displacement100 = ApplyMinimumOffset(displacement100, maxMemberLength);

                                        double memberLength = nodePosition0.DistanceTo(nodePosition100);
                                        // The factor makes the larger end value a tenth of the
                                        // member length. For length 5 with end values 2 and -4 it
                                        // is 0.1 * 5 / 4 = 0.125, so 4 scales to 0.5. With both
                                        // ends zero the factor is zero, which also avoids dividing
                                        // by zero.
                                        double displacementFactor = displacement0 == 0 && displacement100 == 0 ? 0 : 0.1 * (memberLength / Math.Max(Math.Abs(displacement0), Math.Abs(displacement100)));

                                        // Determine transformed point positions
                                        var displacedPosition0 = nodePosition0;
                                        var displacedPosition100 = nodePosition100;

                                        // The axis letter is the last underscore-separated part of
                                        // the type, e.g. "x", and is passed to ApplyDisplacement
                                        // and shown in the labels.
                                        string component = resultType.Split('_').Last().ToLower();
                                        // Both positions start at the undisplaced nodes and are
                                        // changed in place through ref.
                                        ApplyDisplacement(
                                            ref displacedPosition0,
                                            ref displacedPosition100,
                                            displacement0,
                                            displacement100,
                                            component,
                                            displacementFactor
                                        );

                                        // The positions captured here are declared inside the
                                        // loop, so each queued callback draws its own member's
                                        // values.
                                        RhinoApp.InvokeOnUiThread(new Action(() =>
                                        {
                                            RhinoDoc.ActiveDoc.Objects.AddPoint(displacedPosition0, LayerAttributes(resultType, Color.Black));
                                            RhinoDoc.ActiveDoc.Objects.AddPoint(displacedPosition100, LayerAttributes(resultType, Color.Black));
                                            RhinoDoc.ActiveDoc.Objects.AddLine(displacedPosition0, displacedPosition100, LayerAttributes(resultType, Color.Black));

                                            // Labels show the end values after ApplyMinimumOffset,
                                            // not the scaled offsets, e.g. "Δx: 2.00 mm".
                                            AddTextAtPoint(displacedPosition0, $"Δ{component}: {displacement0:F2} mm", Color.Black, 1.0, resultType);
                                            AddTextAtPoint(displacedPosition100, $"Δ{component}: {displacement100:F2} mm", Color.Black, 1.0, resultType);
                                        }));
                                    }
                                }
                            }

                            break;
                        // Force types read runObject["member_forces"] under the type without its
                        // "member_" prefix, e.g. "member_shear_force_y" gives "shear_force_y" and
                        // "member_torsion" gives "torsion".
                        case "member_axial_force":
                        case "member_shear_force_y":
                        case "member_shear_force_z":
                        case "member_bending_moment_y":
                        case "member_bending_moment_z":
                        case "member_torsion":
                            // If there is a previous result, clear it
                            ClearPreviousResults(resultRun);

                            if (!string.IsNullOrEmpty(resultRun))
                                ClearPreviousResults(resultRun);
                            // Unlike the other two groups, resultRun keeps resultType here without
                            // lowering its case.
                            resultRun = resultType;

                            foreach (var run in analysisResults.Properties())
                            {
                                dynamic runObject = (JObject)run.Value;

                                if (runObject["name"].ToString() == loadCombination)
                                {
                                    // Extract values for member results

                                    // Check for member forces results
                                    string forceResultKey = resultType.Replace("member_", "");

                                    // Each property name is a member number, and its value maps
                                    // station percentages written as strings, such as "0.0" and
                                    // "100.0", to the result at that station.
                                    foreach (var force in runObject["member_forces"][forceResultKey])
                                    {
                                        // Display based on result type
                                        int forceMemberNumber = Convert.ToInt32(force.Name);
                                        var (nodeI, nodeJ) = mp.GetNodesForMember(forceMemberNumber.ToString());

                                        Point3d nodePosition0 = np.GetNodeXYZ(nodeI.ToString());
                                        Point3d nodePosition100 = np.GetNodeXYZ(nodeJ.ToString());

                                        // The point halfway between the end nodes is where the
                                        // axial label is placed.
                                        var midPoint = new Point3d(
                                        (nodePosition0.X + nodePosition100.X) / 2,
                                        (nodePosition0.Y + nodePosition100.Y) / 2,
                                        (nodePosition0.Z + nodePosition100.Z) / 2);

                                        // Member length
                                        double memberLength = nodePosition0.DistanceTo(nodePosition100);

                                        // Get values at member start and end
                                        double force0 = force.Value["0.0"];
                                        // The start and end values are read directly from stations
                                        // "0.0" and "100.0".
                                        double force100 = force.Value["100.0"];
                                        
                                        double maxForceVal = 0.0;
                                        bool isPositive = true;
                                        // The returned pair gives Item1, the value used for the
                                        // shear scale and the axial label, and Item2, the sign
                                        // flag that picks the axial colour and tag.
                                        var maxResult = GetMaxAbsoluteValueWithSign(force);
                                        maxForceVal = maxResult.Item1;
                                        isPositive = maxResult.Item2;

                                        var forceFactor = ApplyMinimumOffset(maxForceVal, memberLength);
                                        
                                        if (resultType == "member_axial_force")
                                        {
                                            // Determine color based on sign
                                            Color forceColor = isPositive ? Color.Red : Color.Blue;

                                            // A positive value is shown in red with "(C)", and a
                                            // negative one in blue with "(T)", e.g. "12.50(C)" at
                                            // the midpoint. The whole member line takes the same
                                            // colour.
                                            RhinoApp.InvokeOnUiThread(new Action(() =>
                                            {
                                                string labelPrefix = isPositive ? "(C)" : "(T)";
                                                AddTextAtPoint(midPoint, $"{maxForceVal:F2}{labelPrefix}", forceColor, 1.0, resultType);
                                                RhinoDoc.ActiveDoc.Objects.AddLine(nodePosition0, nodePosition100, LayerAttributes(resultType, forceColor));
                                            }));
                                        }
                                        else if (resultType == "member_shear_force_y" || resultType == "member_shear_force_z")
                                        {
                                            List<Point3d> displacedPoints = new List<Point3d>();

                                            // Compute scale factor for the displaced points
                                            var maxForce = Math.Abs(maxForceVal);
                                            // Shear is scaled so that an ordinate equal to the
                                            // extreme value sits a tenth of the member length off
                                            // the member. Length 4 and extreme 20 give 0.02, so a
                                            // value of 10 is offset by 0.2. A zero extreme gives a
                                            // zero factor and a flat diagram.
                                            double displacementFactor = maxForce == 0 ? 0 : 0.1 * memberLength / maxForce;


                                            // Add displaced points
                                            foreach (var position in force.Value)
                                            {
                                                // The property name is the station along the member
                                                // as a percentage from 0 to 100, parsed with the
                                                // invariant culture.
                                                double stationPercent = double.Parse(position.Name, CultureInfo.InvariantCulture); // Position on member as a percentage from 0 to 100

                                                // The position is interpolated along the member by
                                                // station, e.g. station 50 on a member from (0,0,0)
                                                // to (4,0,0) gives (2,0,0).
                                                Point3d newPosition = nodePosition0 + (nodePosition100 - nodePosition0) * (stationPercent / 100);
                                                // A station value may be a single number or an
                                                // array, and for an array only its first element is
                                                // used.
                                                double forceValue = position.Value.Type == JTokenType.Array ? position.Value[0].Value : position.Value.Value;
                                                double displacement = forceValue * displacementFactor;

                                                // Apply displacement based on resultType
                                                if (resultType == "member_shear_force_y")
                                                {
                                                    newPosition.Y += displacement; // Move in Y-axis
                                                }
                                                else if (resultType == "member_shear_force_z")
                                                {
                                                    newPosition.Z += displacement; // Move in Z-axis
                                                }

                                                displacedPoints.Add(newPosition); // Add the displaced point

                                            }

                                            Point3d displacedForce0 = new Point3d(nodePosition0);
                                            Point3d displacedForce100 = new Point3d(nodePosition100);

                                            if (resultType == "member_shear_force_y")
                                            {
                                                displacedForce0.Y += force0 * displacementFactor; // Move in Y-axis at the start
                                                displacedForce100.Y += force100 * displacementFactor; // Move in Y-axis at the end
                                            }
                                            else if (resultType == "member_shear_force_z")
                                            {
                                                displacedForce0.Z += force0 * displacementFactor; // Move in Z-axis at the start
                                                displacedForce100.Z += force100 * displacementFactor; // Move in Z-axis at the end
                                            }

                                            RhinoApp.InvokeOnUiThread(new Action(() =>
                                            {
                                                // The diagram is added first as an open polyline
                                                // covering only the stations. The closing points are
                                                // appended to the list afterwards and feed only the
                                                // filled region.
                                                Polyline polyline = new Polyline(displacedPoints);
                                                RhinoDoc.ActiveDoc.Objects.AddPolyline(polyline, LayerAttributes(resultType, Color.Blue));

                                                // Close the polyline properly
                                                displacedPoints.Add(nodePosition100);
                                                // The outline returns along the member from the end
                                                // node to the start node and back to the first
                                                // diagram point, so the filled area lies between the
                                                // diagram and the member.
                                                displacedPoints.Add(nodePosition0);
                                                displacedPoints.Add(displacedPoints[0]); // Close the loop

                                                // CreatePlanarBreps can return null, in which case
                                                // the fill is skipped. Otherwise only the first brep
                                                // is added.
                                                var shearBrep = Brep.CreatePlanarBreps(new PolylineCurve(displacedPoints));
                                                
                                                if (shearBrep != null)
                                                {
                                                    // The shear fill uses light blue, while the moment
                                                    // fill below uses the same blue as its outline.
                                                    RhinoDoc.ActiveDoc.Objects.AddBrep(shearBrep[0], LayerAttributes(resultType, Color.LightBlue));
                                                }
                                            }));
                                        }
                                        else if (resultType == "member_bending_moment_y" || resultType == "member_bending_moment_z")
                                        {

                                            // Compute scale factor from the end moments
                                            var maxMoment = Math.Max(Math.Abs(force0), Math.Abs(force100));

                                            // Determine transformed point positions
                                            double displacementFactor = maxMoment == 0 ? 0 : 0.1 * memberLength / maxMoment;

                                            // Moment diagrams are built station by station like
                                            // shear, but with a different offset rule.
                                            List<Point3d> displacedPoints = new List<Point3d>();

                                            // Add displaced points
                                            foreach (var position in force.Value)
                                            {
                                                double stationPercent = double.Parse(position.Name, CultureInfo.InvariantCulture); // Position on member as a percentage from 0 to 100

                                                Point3d newPosition = nodePosition0 + (nodePosition100 - nodePosition0) * (stationPercent / 100);
                                                // As with shear, an array value contributes only its
                                                // first element.
                                                double moment = position.Value.Type == JTokenType.Array ? position.Value[0].Value : position.Value.Value;
                                                // The offset is the moment times the ScalarFactor
                                                // input, not times displacementFactor. A moment of
                                                // 12 with a factor of 0.1 is drawn 1.2 off the
                                                // member, and with the default of 1.0 it is offset
                                                // by the raw moment.
                                                double displacement = moment * scalarFactor;

                                                // Apply displacement based on resultType
                                                if (resultType == "member_bending_moment_y")
                                                {
                                                    newPosition.Y += displacement; // Move in Y-axis
                                                }
                                                else if (resultType == "member_bending_moment_z")
                                                {
                                                    newPosition.Z += displacement; // Move in Z-axis
                                                }

                                                displacedPoints.Add(newPosition); // Add the displaced point

                                            }

                                            midPoint = new Point3d(
                                                        (nodePosition0.X + nodePosition100.X) / 2,
                                                        (nodePosition0.Y + nodePosition100.Y) / 2,
                                                        (nodePosition0.Z + nodePosition100.Z) / 2);


                                            Point3d displacedForce0 = new Point3d(midPoint);
                                            Point3d displacedForce100 = new Point3d(midPoint);

                                            if (resultType == "member_bending_moment_y")
                                            {
                                                displacedForce0.Y += force0 * displacementFactor; // Move in Y-axis at the start
                                                displacedForce100.Y += force100 * displacementFactor; // Move in Y-axis at the end
                                            }
                                            else if (resultType == "member_bending_moment_z")
                                            {
                                                displacedForce0.Z += force0 * displacementFactor; // Move in Z-axis at the start
                                                displacedForce100.Z += force100 * displacementFactor; // Move in Z-axis at the end
                                            }

                                            // The callback adds the diagram, its fill and the
                                            // extreme-value labels. LabelExtremeMomentValues
                                            // receives the raw member results and the same
                                            // ScalarFactor used for the diagram offsets.
                                            RhinoApp.InvokeOnUiThread(new Action(() =>
                                            {

                                                Polyline polyline = new Polyline(displacedPoints);
                                                RhinoDoc.ActiveDoc.Objects.AddPolyline(polyline, LayerAttributes(resultType, Color.Blue));

                                                // Close the polyline properly
                                                displacedPoints.Add(nodePosition100);
                                                displacedPoints.Add(nodePosition0);
                                                displacedPoints.Add(displacedPoints[0]); // Close the loop

                                                // The outline is closed exactly as for shear: along
                                                // the member back to the start node, then to the
                                                // first diagram point.
                                                var momentBrep = Brep.CreatePlanarBreps(new PolylineCurve(displacedPoints));
                                                
                                                if (momentBrep != null)
                                                {
                                                    RhinoDoc.ActiveDoc.Objects.AddBrep(momentBrep[0], LayerAttributes(resultType, Color.Blue));
                                                }

                                                // Add value label at maximum/minimum points
                                                LabelExtremeMomentValues(resultType, force, nodePosition0, nodePosition100, scalarFactor);

                                            }));
                                        }
                                        else if (resultType == "member_torsion")
                                        {
                                            // Compute scale factor from the end values
                                            var maxTorsion = Math.Max(Math.Abs(force0), Math.Abs(force100));
                                            var displacementFactor = maxTorsion == 0 ? 0 : 0.1 * memberLength / maxTorsion;

                                            midPoint = new Point3d(
                                                        (nodePosition0.X + nodePosition100.X) / 2,
                                                        (nodePosition0.Y + nodePosition100.Y) / 2,
                                                        (nodePosition0.Z + nodePosition100.Z) / 2);

                                            // Torsion is shown as a blue member line with a label
                                            // of the start value only, e.g. "Torsion: 3.00 kNm".
                                            RhinoApp.InvokeOnUiThread(new Action(() =>
                                            {
                                                // Add value label
                                                AddTextAtPoint(midPoint, $"Torsion: {force0:F2} kNm", Color.Blue, 1.0, resultType);

                                                RhinoDoc.ActiveDoc.Objects.AddLine(nodePosition0, nodePosition100, LayerAttributes(resultType, Color.Blue));
                                            }));

                                        }
                                    }
                                }
                            }
                            break;
                        // Any other result type draws nothing and raises no message, and both
                        // outputs are then set as empty lists.
                        default:
                            break;
                    }

                }

                // Set outputs
                DA.SetDataList(0, positions);
                // Outputs are set on every solve that passes the input checks and the model file
                // read without an exception.
                DA.SetDataList(1, vectors);
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the component. An exception thrown before the
                // outputs are set leaves them unset for this solve.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }
    }
}
