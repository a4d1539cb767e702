/*
 * Turns line geometry into beam objects on a Grasshopper canvas. SolveInstance reads a
 * cross-section string and any number of Line inputs. It gathers lines from line curves, lines and
 * consecutive point pairs, maps each end to its index in the document's node list, and emits one
 * CalvaDorBeam per line whose ends differ. Member ids come from the shared MemberSettings
 * dictionaries keyed by component instance, so components number their members one after another.
 * CustomLineAttributes draws + Line and - Line buttons that add or remove the last Line input, and
 * Write and Read keep the input count across saves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Rhino.Geometry;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using GH_IO.Serialization;
using Newtonsoft.Json;
using System.Linq;
using ZalviVioUtil;
using CalvaDor;
using CalvaDor.Models;
using ZalviVio.Util;

namespace GhcSkyCivPlugin
{
    /// <summary>
    /// Member and node id bookkeeping goes through the static MemberSettings dictionaries keyed by
    /// this instance's Guid string, so it is shared with every other component in the process.
    /// </summary>
    public class GhcSkyCivLine2Beam_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Only ever holds the key endMember, replaced on each solve with the next free member id.
        /// </summary>
        Dictionary<string, int> startMemberDict = new Dictionary<string, int>();
        public GhcSkyCivLine2Beam_OBSOLETE()
          : base("SkyCivLine2Beam", "Line2Beam", "Component for Converting Line to Beam and Associate Cross Section with it",
                "SkyCiv", Constants.IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Swaps in CustomLineAttributes so the component shows the + Line and - Line buttons.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new CustomLineAttributes(this);
        }

        /// <summary>
        /// Input 0 is the cross-section string and every later input is a Line tree; SolveInstance
        /// and the buttons rely on this order.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("CrossSection", "CS", "CrossSection", GH_ParamAccess.item);
            pManager.AddGenericParameter("Line1", "Line1", "Line1", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Beam", "Beam", "Beam", GH_ParamAccess.list);
        }

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while files that already contain it
        /// still load it.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                int startNodeId = 1;
                int endMemberId = 0;
                int startMemberId = 1;
                // A component that has run before reuses its recorded start id, so solving again
                // gives the same numbering. A new one starts at the largest end id any component
                // has recorded; for example, a first component with three beams records end 4, so
                // the next one starts at 4.
                if (MemberSettings.memberStartIdDict.ContainsKey(this.InstanceGuid.ToString()))
                {

                    MemberSettings.memberStartIdDict.TryGetValue(this.InstanceGuid.ToString(), out startMemberId);
                    MemberSettings.memberEndIdDict.TryGetValue(this.InstanceGuid.ToString(), out endMemberId);
                }
                else
                {
                    // With no end ids recorded yet, the start stays at 1.
                    if (MemberSettings.memberEndIdDict.Values.Count > 0)
                    {
                        startMemberId = MemberSettings.memberEndIdDict.Values.Max();
                    }


                    MemberSettings.memberStartIdDict.Add(this.InstanceGuid.ToString(), startMemberId);


                }

                
                List<Line> lines = new List<Line>();
                // Node ids below are positions in this list, found by equality on Node.
                List<Node> allNodes = NodeUtil.GetAllNodes(OnPingDocument(), null);

                List<CalvaDorBeam> beamList = new List<CalvaDorBeam>();

                string crossSectionArr = null;
                DA.GetData<string>("CrossSection", ref crossSectionArr);

                // Retrieving Lines from User Input
                List<Line> lineList = new List<Line>();
                // Starts at 1 to skip the cross-section input and reads inputs by the names Line1,
                // Line2 and on; adding and removing only at the end keeps those names contiguous.
                for (int i = 1; i <= Params.Input.Count - 1; i++)
                {
                    string pName = "Line" + i.ToString();

                    GH_Structure<IGH_Goo> geometryTree = new GH_Structure<IGH_Goo>();
                    DA.GetDataTree(pName, out geometryTree);

                    int tempCount = geometryTree.Branches.Count;
                    for (int k = 0; k < tempCount; k++)
                    {
                        var subList = geometryTree.Branches[k];
                       GH_Path tempPath = geometryTree.Paths[k];
                        for (int j = 0; j <= subList.Count - 1; j++)
                        {
                            // A curve counts only when it is a LineCurve; other curves, such as
                            // arcs or polylines, are skipped without a warning.
                            if (subList[j].TypeName == "Curve")
                            {
                                GH_Curve tempGeometry = (GH_Curve)subList[j];
                                if (tempGeometry.Value is LineCurve)
                                {
                                    lineList.Add(((LineCurve)tempGeometry.Value).Line);
                                }
                            }
                            if (subList[j].TypeName == "Line")
                            {
                                GH_Line tempGeometry = (GH_Line)subList[j];
                                Point3d startNode = new Point3d(tempGeometry.Value.FromX, tempGeometry.Value.FromY, tempGeometry.Value.FromZ);
                                Point3d endNode = new Point3d(tempGeometry.Value.ToX, tempGeometry.Value.ToY, tempGeometry.Value.ToZ);
                                Line line = new Line(startNode, endNode);
                                lineList.Add(line);
                            }

                            // for line command in grasshopper - the point structure
                            if (subList[j].TypeName == "Point")
                            {
                                // Each point pairs with the next one in its branch while j still
                                // steps by one, so points form a chain: p0, p1, p2 give lines
                                // p0-p1 and p1-p2, and a lone last point gives nothing.
                                if (j + 1 <= subList.Count - 1)
                                {
                                    GH_Point ptOne = (GH_Point)subList[j];
                                    GH_Point ptTwo = (GH_Point)subList[j + 1];
                                    Point3d ptOneActual = new Point3d(ptOne.Value.X, ptOne.Value.Y, ptOne.Value.Z);
                                    Point3d pTwoActual = new Point3d(ptTwo.Value.X, ptTwo.Value.Y, ptTwo.Value.Z);
                                    Line line = new Line(ptOneActual, pTwoActual);
                                    lineList.Add(line);
                                }
                            }
                        }
                    }
                }
                CalvaDorBeam obj = null;
                foreach (Line line in lineList)
                {
                    int tempStartNodeId = 1;
                    int tempEndNodeId = 1;
                    // On first use the node start id is taken from the largest node end id any
                    // component has stored, or 1, and recorded in NodeStartIdDict for this
                    // instance.
                    if (MemberSettings.NodeEndIdDict.ContainsKey(this.InstanceGuid.ToString()))
                    {
                        MemberSettings.NodeEndIdDict.TryGetValue(this.InstanceGuid.ToString(), out startNodeId);
                    }
                    else
                    {
                        if (MemberSettings.NodeEndIdDict.Values.Count > 0)
                        {
                            startNodeId = MemberSettings.NodeEndIdDict.Values.Max();
                        }
                        if (!MemberSettings.NodeStartIdDict.ContainsKey(this.InstanceGuid.ToString()))
                        {
                            MemberSettings.NodeStartIdDict.Add(this.InstanceGuid.ToString(), startNodeId);
                        }
                    }

                    // Each line gets its own beam and its own node dictionary, so no node objects
                    // are shared between beams.
                    obj = new CalvaDorBeam();

                    Dictionary<String, Node> nodeIndices = new Dictionary<string, Node>();

                    CalvaDorNodes nodeObjectDefinition = new CalvaDorNodes();

                    Node startNodeCoordinates = new Node(line.FromX, line.FromY, line.FromZ);
                    Node endNodeCoordinates = new Node(line.ToX, line.ToY, line.ToZ);

                    // FindIndex gives -1 when the point is not in allNodes, and -1 is then used as
                    // the node id.
                    tempStartNodeId = allNodes.FindIndex(x => x != null && x.Equals(startNodeCoordinates));
                    
                    // ContainsKey matters when both ends map to the same index; such a line is
                    // dropped just below.
                    if(!nodeIndices.ContainsKey(tempStartNodeId.ToString()))
                    {
                        nodeIndices.Add(tempStartNodeId.ToString(), startNodeCoordinates);
                    }
                    tempEndNodeId = allNodes.FindIndex(x => x != null && x.Equals(endNodeCoordinates));

                    if (!nodeIndices.ContainsKey(tempEndNodeId.ToString()))
                    {
                        nodeIndices.Add(tempEndNodeId.ToString(), endNodeCoordinates);
                    }

                    // Zero-length lines, and lines whose ends both match no node (both -1), are
                    // skipped without using a member id.
                    if(tempStartNodeId!=tempEndNodeId)
                    { 
                    nodeObjectDefinition.nodes = nodeIndices;


                    obj.MemberId = startMemberId;
                    obj.calvaDorNodes = nodeObjectDefinition;

                    Dictionary<String, Member> memberDict = new Dictionary<string, Member>();
                    List<string> keySet = new List<string>(nodeObjectDefinition.nodes.Keys);
                    Member member = new Member();
                    member.NodeA = tempStartNodeId;
                    member.NodeB = tempEndNodeId;
                    
                    // Needs at least five parts split on ::, with the material in part 0 and the
                    // section in part 4, each carrying its id in parentheses. Example:
                    // Steel(1)::a::b::c::W8x10(42) gives material id 1, section id 42 and name
                    // W8x10. A null CrossSection input makes Split throw here, and the catch below
                    // rethrows.
                    string[] crossSectionDataArray =  crossSectionArr.Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                    string materialArr = crossSectionDataArray[0];
                    int startIndex = materialArr.IndexOf("(") + 1;
                    int endIndex = materialArr.IndexOf(")");
                    // Takes the text between the first ( and the first ); with no parentheses the
                    // length is -1 and Substring throws.
                    string materialId = materialArr.Substring(materialArr.IndexOf("(") + 1, endIndex - startIndex);
                    string sectionArr = crossSectionDataArray[4];
                    startIndex = sectionArr.IndexOf("(") + 1;
                    endIndex = sectionArr.IndexOf(")");
                    string sectionId = sectionArr.Substring(sectionArr.IndexOf("(") + 1, endIndex - startIndex);
                    string sectionNomenclature = sectionArr.Substring(0, startIndex - 1);
                    // Parts 1 to 4 go to the beam's CrossSection, and part 0, the material text,
                    // to MaterialSection.
                    string[] sectionOverrideArr = new string[] { crossSectionDataArray[1], crossSectionDataArray[2], crossSectionDataArray[3], crossSectionDataArray[4] };

                        // int.Parse throws on a non-numeric id, which ends the solve through the
                        // catch.
                        member.SectionId = int.Parse(sectionId);

                        // Each beam holds one member keyed by its own member id, so keys stay
                        // unique across this component's beams.
                        memberDict.Add(startMemberId.ToString(), member);
                        obj.Members = memberDict;
                        obj.CrossSection = sectionOverrideArr;
                        obj.MaterialSection = materialArr;
                        
                        beamList.Add(obj);
                        // Advances only for kept lines, so dropped lines leave no gaps in the
                        // numbering.
                        startMemberId++;
                    }
                }
                endMemberId = startMemberId;

                // The end id is recorded on every run, so it follows the line count and new
                // components start after the ids this one gives out.
                MemberSettings.memberEndIdDict[this.InstanceGuid.ToString()] = startMemberId;

                // Remove before Add keeps the key unique; Remove on a missing key just returns
                // false.
                startMemberDict.Remove("endMember");

                startMemberDict.Add("endMember", startMemberId);

                string temp = Newtonsoft.Json.JsonConvert.SerializeObject(beamList);
                DA.SetDataList("Beam", beamList);
            
        }
            catch (Exception e)
            {
                // Wraps any failure in a new exception whose message carries the original message
                // and stack trace.
                throw (new Exception(string.Format("Exception: {0} Trace: {1}", e.Message, e.StackTrace)));
            }
        }

        /// <summary>
        /// Saves the total input count, cross-section included, for Read.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            GH_LooseChunk gH_LooseChunk = new GH_LooseChunk("Line2BeamData");
            gH_LooseChunk.SetGuid("OriginId", this.InstanceGuid);
            gH_LooseChunk.SetInt32("Count", this.Params.Input.Count);
            writer.SetInt32("Count", this.Params.Input.Count);
            return base.Write(writer);

        }

        /// <summary>
        /// Adds Count minus 2 inputs, because CrossSection and Line1 are already registered.
        /// Example: a saved Count of 4 runs i=4 and i=3 and adds Line2 then Line3, each name taken
        /// from the growing input count.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            int countLocation = 0;
            if (reader.ItemExists("Count"))
            {
                countLocation = reader.GetInt32("Count");
                for (int i = countLocation; i > 2; i--)
                {
                    var newPar = new Param_GenericObject();
                    newPar.Optional = true;
                    newPar.Name = string.Format("Line{0}", this.Params.Input.Count);
                    newPar.NickName = string.Format("Line{0}", this.Params.Input.Count);
                    newPar.Access = GH_ParamAccess.tree;

                    this.Params.RegisterInputParam(newPar);
                }
            }
            return base.Read(reader);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return ZalviVio.Properties.Resources.line_2_beam;
            }
        }
        /// <summary>
        /// This Guid identifies the component in saved files, so it must not change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("ffa19825-b328-4eed-9d08-7d75ba922bdf"); }
        }
    }

    public class CustomLineAttributes : GH_ComponentAttributes
    {
        public CustomLineAttributes(GH_Component owner) : base(owner)
        { }

        private Rectangle LineAddBounds { get; set; }

        private Rectangle LineMinusBounds { get; set; }

        /// <summary>
        /// Grows the component by 42 px and places two buttons side by side in the top 22 px of
        /// that strip, each a third of the width plus 18, then shrunk by 2 px on every side.
        /// Example: a width of 120 gives buttons 58 px wide before shrinking, 54 px after, and 18
        /// px high.
        /// </summary>
        protected override void Layout()
        {
            base.Layout();

            Rectangle bounds = GH_Convert.ToRectangle(Bounds);
            bounds.Height += 42;
            Rectangle inputBounds = bounds;

            inputBounds.X = bounds.Left +2 ;
            inputBounds.Y = bounds.Bottom - 42;
            inputBounds.Width = bounds.Width / 3 + 18;
            inputBounds.Height = 22;

            inputBounds.Inflate(-2, -2);

            Rectangle remainingBounds = bounds;
            // Starts at the plus button's already shrunk right edge, so after its own shrink the
            // two buttons sit 2 px apart.
            remainingBounds.X = inputBounds.Right;
            remainingBounds.Y = bounds.Bottom - 42;
            remainingBounds.Width = bounds.Width / 3 + 18;
            remainingBounds.Height = 22;
            remainingBounds.Inflate(-2, -2);

            Bounds = bounds;
            LineAddBounds = inputBounds;
            LineMinusBounds = remainingBounds;

        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            // Buttons are drawn only on the Objects channel, and each capsule is disposed right
            // after rendering.
            if(channel ==  GH_CanvasChannel.Objects)
            {
                GH_Capsule incrementCapsule = GH_Capsule.CreateTextCapsule(LineAddBounds, LineAddBounds, GH_Palette.Black, "+ Line", 2, 0);
                incrementCapsule.Render(graphics, Selected, Owner.Locked, false);
                incrementCapsule.Dispose();
            }


            if (channel == GH_CanvasChannel.Objects)
            {
                GH_Capsule decrementCapsule = GH_Capsule.CreateTextCapsule(LineMinusBounds, LineMinusBounds, GH_Palette.Pink, "- Line", 2, 0);
                decrementCapsule.Render(graphics, Selected, Owner.Locked, false);
                decrementCapsule.Dispose();
            }
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
          // A left click on + Line appends an optional tree input named Line{N}, where N is the
          // current input count; with CrossSection and Line1 present that gives Line2.
          if (e.Button == System.Windows.Forms.MouseButtons.Left && ((RectangleF)LineAddBounds).Contains(e.CanvasLocation))
            {
                var par = new Param_GenericObject();
                par.Optional = true;
                par.Name = string.Format("Line{0}", this.Owner.Params.Input.Count);
                par.NickName = string.Format("Line{0}", this.Owner.Params.Input.Count);
                par.Access = GH_ParamAccess.tree;

                this.Owner.Params.RegisterInputParam(par);
                // OnParametersChanged updates the component's inputs on the canvas, and
                // ExpireSolution(true) solves again with the new input.
                this.Owner.Params.OnParametersChanged();
                this.Owner.ExpireSolution(true);
                return GH_ObjectResponse.Handled;
            }
          if (e.Button == System.Windows.Forms.MouseButtons.Left && ((RectangleF)LineMinusBounds).Contains(e.CanvasLocation))
            {
                // Finds the last input whose name contains "Line"; on a component with no line
                // inputs there is nothing to remove and the click is only marked handled.
                IGH_Param removeParam = this.Owner.Params.Input.FindLast( x => x.Name.Contains("Line"));
                if (removeParam == null)
                    return GH_ObjectResponse.Handled;
                // Removal happens only after the user confirms; Line1 itself can be removed, which
                // leaves only the cross-section input.
                DialogResult dialogResult = MessageBox.Show(string.Format("Do you really want to Remove the {0}?", removeParam.Name), "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dialogResult == DialogResult.Yes)
                {
                    this.Owner.Params.UnregisterInputParameter(removeParam);
                    this.Owner.Params.OnParametersChanged();
                    this.Owner.ExpireSolution(true);
                }

                return GH_ObjectResponse.Handled;
                
            }
            // Clicks outside both buttons, and clicks with other mouse buttons, keep the default
            // behaviour.
            return base.RespondToMouseDown(sender, e);

        }
    }
}
