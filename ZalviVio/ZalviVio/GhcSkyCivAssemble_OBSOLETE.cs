/*
 * Builds a SkyCiv structural model from the inputs on a Grasshopper canvas and outputs it as one
 * indented JSON string. SolveInstance goes over the input parameters twice. The first pass gathers
 * supports, plate definitions, the plate pressure dictionary, self weights and node positions. The
 * second pass copies beams with cleaned member lists and reads point and distributed loads.
 * Sections and materials are then built from each beam's "Name(id)" texts. Plate corners, supports
 * and point loads become zero-based indexes into one shared node list, which also forms the
 * model's Nodes dictionary. Write and Read save and restore how many numbered inputs of each kind
 * exist, so extra inputs such as Beam2 or Support3 come back when a file is reopened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Constants;
using ZalviVio.Constants;
using Grasshopper.Kernel;
using ZalviVio.CalvaDor;
using GhcSkyCivPlugin;
using Newtonsoft.Json;
using Rhino.Geometry;
using SkyCivModelObject = CalvaDor.Models.SkyCivModelObject;
using Node = CalvaDor.Models.Node;
using ZalviVio.Util;
using CalvaDor;
using Member = CalvaDor.Models.Member;
using Material = CalvaDor.Models.Material;
using Support = CalvaDor.Models.Support;

namespace ZalviVio
{
    /// <summary>
    /// Hidden Grasshopper component that finds most inputs by a kind prefix plus a running number,
    /// so added inputs must keep names like Beam1, Beam2 for SolveInstance to read them.
    /// </summary>
    public class GhcSkyCivAssemble_OBSOLETE : GH_Component
    {
        /// <summary>
        ///   Construct a new instance.
        /// </summary>
        public GhcSkyCivAssemble_OBSOLETE()
            : base("SkyCivAssemble_OBSOLETE", "Assemble ", "Component to Assemble Beam,Plate,Support, Load, Pressures ",
                   "SkyCiv", IconConstants.GEOMETRY_SUBCATEGORY_NAME) {}

        /// <summary>
        ///   Create custom component name and parameters
        /// </summary>
        public override void CreateAttributes() { m_attributes = new CustomAssembleAttributes(this); }

        /// <summary>
        ///   Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            // Index 0 is the one input left required, and Grasshopper does not solve a component
            // while a required input has no data.
            pManager.AddGenericParameter("Support1", "Support1", "Support1", GH_ParamAccess.item);
            pManager.AddGenericParameter("Plate1", "Plate1", "Plate1", GH_ParamAccess.item);
            // The indexes used with pManager follow the order of the Add calls: 1 is Plate1, 2
            // Beam1, 3 PointLoads1, 4 DistLoads1, 5 PlatePressures and 6 SelfWeight.
            pManager[1]
                .Optional = true; // https://www.grasshopper3d.com/forum/topics/finished-component-is-not-working-running-process-on-non-modified
            // Beam inputs take a list, so one wire can bring several beams; SolveInstance reads
            // them with GetDataList in both passes.
            pManager.AddGenericParameter("Beam1", "Beam1", "Beam1", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddGenericParameter("PointLoads1", "PointLoads1", "PointLoads1", GH_ParamAccess.item);
            pManager[3].Optional = true;
            pManager.AddGenericParameter("DistLoads1", "DistLoads1", "DistLoads1", GH_ParamAccess.item);
            pManager[4].Optional = true;
            // This input has a fixed name with no number, and SolveInstance reads it by exactly
            // this name.
            pManager.AddGenericParameter("PlatePressures", "PlatePressures", "PlatePressures", GH_ParamAccess.item);
            pManager[5].Optional = true;
            // SelfWeight is read through the parameter's own name, so any input whose name
            // contains SelfWeight is picked up.
            pManager.AddGenericParameter("SelfWeight", "SelfWeight", "SelfWeight", GH_ParamAccess.item);
            pManager[6].Optional = true;
        }

        /// <summary>
        ///   Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            // The only output. At the end of SolveInstance it is set by name to the serialized
            // model.
            pManager.AddGenericParameter("Model", "Model", "Model", GH_ParamAccess.item);
        }

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar panels, while instances already
        /// placed on a canvas still load and solve.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        ///   This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">
        ///   The DA object can be used to retrieve data from input parameters and
        ///   to store data in output parameters.
        /// </param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // All assembly runs inside one try block, and any exception ends in the catch at the
            // bottom.
            try
            {
                // Beams rebuilt in the second pass, later scanned for members, sections and
                // materials.
                List<global::CalvaDor.CalvaDorBeam> memberBeams = new List<global::CalvaDor.CalvaDorBeam>();
                // The shared node list. Its zero-based positions become the node numbers in the
                // model, so plates, supports and point loads all look up indexes in it.
                List<Node> nodeList = NodeUtil.GetAllNodes(OnPingDocument(), null);
                // Maps each node position seen to the running node count as text. Keys are
                // compared by Node's own equality, so a repeated position keeps its first number.
                var allNodesBeam = new Dictionary<Node, string>();

                var allSupport = new Dictionary<string, string>();
                SkyCivModelObject modelObject            = null;
                // Taken from the first entry of pressureDict and copied onto every plate.
                CalvaDorPressureDefinition pressureDef  = null;
                Dictionary<string, CalvaDorPressureDefinition> pressureDict = null;

                var selfWeightDict  = new Dictionary<string, CalvaDorSelfWeight>();
                // Nothing assigns this before the material step, so it is filled by GetMaterials
                // there.
                List<Material> materials = null;
                // MemberId given to each rebuilt beam, counting from 1 across all beam inputs.
                var count       = 1;
                // Running numbers that form the names PointLoads1, PointLoads2 and DistLoads1,
                // DistLoads2 in the second pass.
                var pointCounts = 1;
                var distCounts  = 1;
                // Running key for selfWeightDict, starting at 1.
                var weightCount = 1;

                var supportList = new List<CalvaDorSupportObj>();
                // Plate definitions keyed by the running plate number as text.
                var plateDict = new Dictionary<string, CalvaDorPlateDefinition>();
                // Point and distributed loads keyed by their running ids as text, which the model
                // later parses back to integers.
                var pointsLoads  = new Dictionary<string, CalvaDorPointLoadDefinition>();
                var distLoads    = new Dictionary<string, CalvaDorDistLoadDefinition>();

                List<Node> modifiedNodes = null;

                // Running key for plateDict entries, counting single plates rather than plate
                // inputs.
                int pointCounter = 1;
                // Forms the input names Plate1, Plate2; it advances once per plate input.
                int plateCounter = 1;
                int pressCounter = 1;

                //we count the number of beams on the grasshopper for a unique naming
                int supportCounter =  1;
                int beamCounter    =  1;
                // Running ids for point and distributed loads, shared across all load inputs so
                // that keys never repeat.
                int pointId        =  1;
                int distId         =  1;

                //list of materials ids, we need them to sort the materials .json file
                List<int> materialList = new List<int>();
                int uniqueCounter      = 1;

                Dictionary<string, int> modifiedNodeCounts = new Dictionary<string, int>();
                int nodeCounts      = 1;

                //we need the coordinates from the geometry.cs to see which node to connect to what node.
                string node0 = "0";
                // Hold the index text of a plate's corners in nodeList, or "-1" when a corner is
                // not found.
                string node1 = "0";
                string node2 = "0";
                string node3 = "0";

                //Grasshopper is still not working with the optional on the Beams. below are the methods to controll that the parameters are not null

                //iterate all Inputs to register all beams, that are not null (optional)

                //BEAM
                foreach (IGH_Param param in Params.Input)
                {
                    //if it contains support, then it is a support
                    if (param.Name.Contains("Support"))
                    {
                        // Supports are read as Support1, Support2 in the order their parameters
                        // appear. The counter advances for every support input, with or without
                        // data.
                        string nameSupport         = "Support" + supportCounter;
                        CalvaDorSupportObj supportFromGH = new CalvaDorSupportObj();
                        // GetData returns false when the input has no data, and then nothing is
                        // added.
                        if (DA.GetData(nameSupport, ref supportFromGH))
                        {
                            DA.GetData(nameSupport, ref supportFromGH);
                            supportList.Add(supportFromGH);
                        }

                        supportCounter++;
                        continue;
                    }

                    if (param.Name.Contains("Beam"))
                    {
                        // In this pass beamCounter advances only after a beam input has delivered
                        // data.
                        string nameBeam         = "Beam" + beamCounter;
                        List<global::CalvaDor.CalvaDorBeam> beamFromGH = new List<global::CalvaDor.CalvaDorBeam>();
                        // This first pass uses beams only for their node positions; members are
                        // rebuilt in the second pass.
                        if (DA.GetDataList(nameBeam, beamFromGH))
                        {
                            DA.GetDataList(nameBeam, beamFromGH);
                            foreach (global::CalvaDor.CalvaDorBeam currentBeam in beamFromGH)
                            {
                                foreach (var currentNode in currentBeam.calvaDorNodes.nodes)
                                {
                                    //due to similar nodes being removed during process,  id numbers do not correctly correspond
                                    //so we create unique ids based on beam number and node number
                                    int nodeId = Int32.Parse(beamCounter + currentNode.Key);
                                    Node node = new Node(currentNode.Value.X, currentNode.Value.Y, currentNode.Value.Z);

                                    // Only new positions are added, but nodeCounts grows for every
                                    // node read, so the numbers stored can skip values. For
                                    // example, a repeated node makes the next new node get 3
                                    // instead of 2.
                                    if (!allNodesBeam.ContainsKey(node))
                                    {
                                        allNodesBeam.Add(node, nodeCounts.ToString());
                                    }
                                    uniqueCounter++;
                                    nodeCounts++;

                                }
                            }
                            modifiedNodeCounts.Add(nameBeam,uniqueCounter);
                            uniqueCounter = 0;
                            beamCounter++;
                        }
                        continue;
                    }

                    // The whole pressure dictionary is read here. There is no continue, so control
                    // falls through to the plate test, which excludes this name.
                    if (param.Name.Contains("PlatePressures"))
                    {
                        string namePressures                 = "PlatePressures";
                        if (DA.GetData(namePressures, ref pressureDict))
                        {
                            DA.GetData(namePressures, ref pressureDict);
                            pressCounter++;
                        }
                    }

                    //PLATES
                    if (param.Name.Contains("Plate") && !param.Name.Contains("PlatePressures"))
                    {
                        // Plate inputs are names that contain Plate but not PlatePressures, read
                        // as Plate1, Plate2 in order.
                        string namePlate                  = "Plate" + plateCounter;
                        CalvaDorPlates plateFromGH = new CalvaDorPlates();
                        if (DA.GetData(namePlate, ref plateFromGH))
                        {
                            DA.GetData(namePlate, ref plateFromGH);

                            // Each entry of PlateDict is one plate, and each plate adds its own
                            // entry to plateDict.
                            foreach (var pair in plateFromGH.PlateDict)
                            {
                                // Material ids are collected once each here. Beam materials are
                                // appended later, and repeats are dropped when matList is built.
                                if (!materialList.Contains(pair.Value.MaterialId))
                                {
                                    materialList.Add(pair.Value.MaterialId);
                                }

                                foreach (var node in pair.Value.NodeDict)
                                {
                                    // A plate node is appended to nodeList only if an equal node
                                    // is not already present.
                                    if (!nodeList.Contains(node.Value))
                                    {
                                        if (!allNodesBeam.ContainsKey(node.Value))
                                        {
                                            allNodesBeam.Add(node.Value, nodeCounts.ToString());
                                        }

                                        // A node appended here gets its position in nodeList as
                                        // its node number in the model.
                                        nodeList.Add(node.Value);
                                        nodeCounts++;
                                    }
                                }

                                // One entry is added per plate, keyed by a running number
                                // starting at 1; each later receives its node string and pressure.
                                plateDict.Add(pointCounter.ToString(), pair.Value);
                                pointCounter++;

                            }
                        }

                        // Advances for every plate input, whether or not it had data.
                        plateCounter++;
                        continue;
                    }

                    //SelfWeight Checker
                    if (param.Name.Contains("SelfWeight"))
                    {
                        // Unlike the numbered kinds, the name comes straight from the parameter
                        // itself.
                        var textFromGH = param.Name;
                        CalvaDorSelfWeight selfWeight = null;
                        if (DA.GetData(textFromGH, ref selfWeight))
                        {
                            DA.GetData(textFromGH, ref selfWeight);
                            // Each SelfWeight input is read by its own name and keyed by the
                            // running count, so a second input adds its own entry.
                            selfWeightDict.Add(weightCount.ToString(), selfWeight);
                            weightCount++;
                        }

                        continue;
                    }
                }

                int uniquePoints          = 1;
                var allSupportsBeam       = new Dictionary<string, Support>();
                // The second pass restarts the beam numbering so that it reads the same Beam
                // inputs again.
                beamCounter = 1;
                var allNodesPlate = allNodesBeam.Keys.ToList();

                foreach (var param in Params.Input)
                {
                    if (param.Name.Contains("Beam"))
                    {
                        string nameBeam         = "Beam" + beamCounter;
                        List<global::CalvaDor.CalvaDorBeam> beamFromGH = new List<global::CalvaDor.CalvaDorBeam>();
                        if (DA.GetDataList(nameBeam, beamFromGH))
                        {
                            DA.GetDataList(nameBeam, beamFromGH);
                            foreach (global::CalvaDor.CalvaDorBeam currentBeam in beamFromGH)
                            {
                                // Each beam is copied into a new object that keeps the cross
                                // section, node map and material text, and gets MemberId from the
                                // running count.
                                var tempBeam = new global::CalvaDor.CalvaDorBeam();
                                tempBeam.CrossSection = currentBeam.CrossSection;
                                tempBeam.MemberId = count;
                                var tempNode = new global::CalvaDor.CalvaDorNodes();
                                tempNode.nodes = currentBeam.calvaDorNodes.nodes;
                                var tempMembers = new Dictionary<string, Member>();
                                int memberNodeCount = 1;
                                foreach (var currentMember in currentBeam.Members)
                                {
                                    // A member whose two end nodes compare equal is dropped.
                                    if (currentMember.Value.NodeA != currentMember.Value.NodeB)
                                    {
                                        Member tempMember = new Member();
                                        tempMember.NodeA = currentMember.Value.NodeA;
                                        tempMember.NodeB = currentMember.Value.NodeB;

                                        tempMember.SectionId = currentMember.Value.SectionId;

                                        // The key is NodeA text, a comma, then NodeB text, so A→B and
                                        // B→A count as different members. Only an exact repeat in
                                        // the same direction is skipped.
                                        if (!tempMembers.ContainsKey(tempMember.NodeA.ToString() + "," + tempMember.NodeB.ToString()))
                                        {

                                            tempMembers.Add(tempMember.NodeA.ToString() + "," + tempMember.NodeB.ToString(), tempMember);
                                        }

                                        memberNodeCount++;
                                    }

                                }

                                tempBeam.Members  = tempMembers;
                                tempBeam.calvaDorNodes = tempNode;
                                tempBeam.MaterialSection = currentBeam.MaterialSection;
                                memberBeams.Add(tempBeam);

                                count++;
                            }
                        }

                        // In this pass the counter advances for every Beam input, with or without
                        // data.
                        beamCounter++;
                    }

                    if (param.Name.Contains("PointLoads"))
                    {
                        // Point load inputs are read as PointLoads1, PointLoads2. Each delivers a
                        // wrapped dictionary of definitions.
                        string namePointLoads         = "PointLoads" + pointCounts;
                        Grasshopper.Kernel.Types.GH_ObjectWrapper wrapper = null;
                        if (DA.GetData(namePointLoads, ref wrapper))
                        {
                            DA.GetData(namePointLoads, ref wrapper);

                            // An empty wrapper or a wrapper without a value adds no loads.
                            if (wrapper?.Value != null)
                            {
                                NodeCoordinates pointToCheck = new NodeCoordinates(0.0, 0.0, 0.0);
                                // The wrapped value must be exactly this dictionary type;
                                // otherwise the cast throws and the catch block takes over.
                                var             listPoint   = (Dictionary<string, CalvaDorPointLoadDefinition>)wrapper.Value;
                                foreach (var pair in listPoint)
                                {
                                    // Load positions are rounded to two decimals, with halves going
                                    // away from zero, as NodeCoordinates rounds; a node within
                                    // 0.12 on every axis matches.
                                    pointToCheck.x = Math.Round(pair.Value.XPos, 2, MidpointRounding.AwayFromZero);
                                    pointToCheck.y = Math.Round(pair.Value.YPos, 2, MidpointRounding.AwayFromZero);
                                    pointToCheck.z = Math.Round(pair.Value.ZPos, 2, MidpointRounding.AwayFromZero);

                                    //we collect the values of the point Loads
                                    var tempPoint = pair.Value;
                                    // FindIndex gives the zero-based position of the first
                                    // matching node and skips null entries. It returns -1 when no
                                    // node matches, and that -1 becomes the load's node.
                                    int index     = nodeList.FindIndex(x => x != null && pointToCheck.Equals(new NodeCoordinates(x.X, x.Y, x.Z)));
                                    string node  = index.ToString();
                                    // Parsing the index text gives back the same number, so -1
                                    // stays -1.
                                    tempPoint.Node = Int32.Parse(node);
                                    // pointId runs across all point load inputs, so Add never
                                    // meets a duplicate key.
                                    pointsLoads.Add(pointId.ToString(), tempPoint);
                                    pointId++;
                                }
                            }
                        }

                        pointCounts++;
                    }

                    // Distributed loads are not matched to nodes. They are only renumbered with
                    // distId across all DistLoads inputs.
                    if (param.Name.Contains("DistLoads"))
                    {
                        string nameDistLoads         = "DistLoads" + distCounts;
                        Grasshopper.Kernel.Types.GH_ObjectWrapper wrapper = null;
                        if (DA.GetData(nameDistLoads, ref wrapper))
                        {
                            DA.GetData(nameDistLoads, ref wrapper);

                            if (wrapper?.Value != null)
                            {
                                // As with point loads, the wrapped value must be this exact
                                // dictionary type.
                                var listPoint = (Dictionary<string, CalvaDorDistLoadDefinition>)wrapper.Value;
                                foreach (KeyValuePair<string, CalvaDorDistLoadDefinition> keyValue in listPoint)
                                {
                                    distLoads.Add(distId.ToString(), keyValue.Value);

                                    distId++;
                                }
                            }
                        }

                        distCounts++;
                    }


                }


                // Everything below runs after both passes, once all inputs have been read.
                modelObject = new SkyCivModelObject();
                var tempMemberDict  = new Dictionary<string, Member>();
                var matList      = new Dictionary<int, Material>();

                if (materials == null)
                {
                    // The full material list is loaded on every solve, because materials is still
                    // null at this point.
                    materials = GetMaterials();
                }

                if (modifiedNodes == null)
                {
                    modifiedNodes = new List<Node>();
                }
                var sectionDict = new Dictionary<int, global::CalvaDor.Models.Section>();


                // For each rebuilt beam, its members are merged and its section and material are
                // derived from its texts.
                foreach (var currentMemBeams in memberBeams)
                {
                    string[] currentXSec = currentMemBeams.CrossSection;
                    string currentXMat   = currentMemBeams.MaterialSection;


                    foreach (KeyValuePair<string, Member> currentSkyCivMember in currentMemBeams.Members)
                    {
                        // A member key that is already present keeps its first member, so the same
                        // directed member from a later beam is ignored.
                        if (!tempMemberDict.ContainsKey(currentSkyCivMember.Key))
                            tempMemberDict.Add(currentSkyCivMember.Key, currentSkyCivMember.Value);
                    }

                    // CrossSection[3] holds text of the form "Name(id)". For "S1(7)", the start is
                    // 3 and the end is 4, so Substring(3, 1) gives "7".
                    int indexStartXMat = currentXSec[3].IndexOf("(") + 1;
                    int indexEndXMat   = currentXSec[3].IndexOf(")");

                    // The id must be a whole number that fits in a short. Text without parentheses
                    // gives a negative length, and Substring throws.
                    short   currentXsecId      = short.Parse(currentXSec[3].Substring(currentXSec[3].IndexOf("(") + 1, (indexEndXMat - indexStartXMat)));

                    //material

                    int indexStart      = currentXMat.IndexOf("(") + 1;
                    int indexEnd        = currentXMat.IndexOf(")");
                    // MaterialSection uses the same "Name(id)" form, and the number in parentheses
                    // is the material id.
                    short   currentMaterial = short.Parse(currentXMat.Substring(currentXMat.IndexOf("(") + 1, (indexEnd - indexStart)));

                    materialList.Add(currentMaterial);
                    // The section name is the text before "(", so "S1(7)" gives "S1".
                    string xSectionName = currentXSec[3].Substring(0, indexStartXMat - 1);

                    // The first beam with a given section id defines that section. Later beams
                    // with the same id but another name or material leave it unchanged.
                    if (!sectionDict.ContainsKey(currentXsecId))
                    {
                        var sectionObject = new global::CalvaDor.Models.Section
                        {
                            Name = xSectionName,
                            LoadSection = new[] { currentXSec[0], currentXSec[1], currentXSec[2], xSectionName },
                            MaterialId = currentMaterial
                        };
                        sectionDict.Add(currentXsecId, sectionObject);
                    }
                }

                // Each collected material id must exist in the loaded list, because First throws
                // when no material has that Index.
                foreach (var materialId in materialList)
                {
                    if (!matList.ContainsKey(materialId))
                    {
                        var tempMat = materials.Where(i => i.Index == materialId).First();
                        matList.Add(materialId, tempMat);
                    }
                }

                var currentMembers = new Dictionary<string, Member>();
                foreach (var currentMember in tempMemberDict)
                {
                    if (!currentMembers.ContainsKey(currentMember.Key))
                    {
                        currentMembers.Add(currentMember.Key, currentMember.Value);
                    }
                }

                tempMemberDict = currentMembers;

                // Keys are copied to a list first because the loop writes back into plateDict, and
                // writing to a Dictionary while enumerating it can make the enumerator throw.
                var listKeys = plateDict.Keys.ToList();

                var currentPlateDef = new Dictionary<string, CalvaDorPressureDefinition>();
                int counter = 1;
                //just to get the pressure values, in next iteration each plane gets ijts own pressure
                if (pressureDict != null && pressureDict.Count > 0)
                {
                    foreach (KeyValuePair<string, CalvaDorPressureDefinition>  pair in pressureDict)
                    {
                        pressureDef = pair.Value;
                        break;
                    }
                }

                foreach (var item in listKeys)
                {
                    var plateDef = plateDict[item];
                    var tempDef  = new CalvaDorPressureDefinition();

                    var nodesCopy = nodeList.ToList();

                    // Corner positions are matched with Equals against nodeList and give -1 when
                    // not found. For example, corners at 4, 5 and 9 give "4,5,9".
                    node0 = nodesCopy.FindIndex(x => x.Equals(plateDef.NodeCoordinatesA)).ToString();
                    node1 = nodesCopy.FindIndex(x => x.Equals(plateDef.NodeCoordinatesB)).ToString();
                    node2 = nodesCopy.FindIndex(x => x.Equals(plateDef.NodeCoordinatesC)).ToString();

                    // Quad plates have a fourth corner, D; the others are triangles with three
                    // corners.
                    if (plateDef.Quad)
                    {
                        node3      = nodesCopy.FindIndex(x => x.Equals(plateDef.NodeCoordinatesD)).ToString();
                        plateDef.Nodes = node0 + "," + node1 + "," + node2 + "," + node3;
                    }
                    else
                    {
                        plateDef.Nodes = node0 + "," + node1 + "," + node2;
                    }

                    // The definition is stored back under the same key, where the Plates step
                    // later splits its Nodes text.
                    plateDict[item] = plateDef;

                    // Without a pressure input, no plate pressures are produced at all.
                    if (pressureDef != null)
                    {
                        tempDef.XMag     = pressureDef.XMag;
                        tempDef.YMag     = pressureDef.YMag;
                        tempDef.ZMag     = pressureDef.ZMag;
                        tempDef.Axes     = pressureDef.Axes;
                        tempDef.LoadGroup = pressureDef.LoadGroup;
                        // PlateId is the key of the plate entry from plateDict, which counts
                        // whole plates.
                        tempDef.PlateId   = Int32.Parse(item);

                        // Pressure entries are numbered from 1 in the order of plateDict keys.
                        currentPlateDef.Add(counter.ToString(), tempDef);
                        counter++;
                    }
                }


                // Unit settings come from the document and may be null; the Settings step checks
                // for that.
                var units = new SettingsUtil().GetUnitSystemObject(this.OnPingDocument());

                modelObject.Sections = sectionDict;
                modelObject.Materials = matList;



                var uniqueMembers = new Dictionary<string, string>();
                var dicMembers    = new Dictionary<int, Member>();

                // Members are renumbered from 1 in dictionary order, and their "A,B" string keys
                // are dropped.
                int memberNumber = 1;
                foreach (var element in tempMemberDict)
                {
                    dicMembers.Add(memberNumber, element.Value);
                    memberNumber++;
                }

                var distLoadCopies  = new Dictionary<string, CalvaDorDistLoadDefinition>();

                // Each distributed load is deep-copied under its running id before conversion.
                if (distLoads != null)
                {
                    var keysDist = distLoads.Keys.ToList();

                    foreach (var key in keysDist)
                    {
                        var tempDef = distLoads[key].DeepCopy();
                        distLoadCopies.Add(key, tempDef);
                    }
                }

                modelObject.Members = dicMembers;
                // Every point of every support becomes its own support, numbered Count + 1, so ids
                // run 1, 2, 3. The node is the first within Tol on all axes, or -1.
                foreach (var support in supportList)
                    foreach (var point in support.PointList)
                        modelObject.Supports.Add(modelObject.Supports.Count + 1, new Support(modelObject.Supports.Count + 1, int.Parse(CheckPointForEquality(point, nodeList)), support.Restraint_code));
                // Plates keep their running key. The Nodes text is split into integers, so "4,5,9"
                // becomes [4, 5, 9], and "-1" parses as -1.
                foreach (var plate in plateDict)
                    modelObject.Plates.Add(int.Parse(plate.Key), new global::CalvaDor.Models.Plate { nodes = plate.Value.Nodes.Split(',').Select(int.Parse).ToArray(), MaterialId = plate.Value.MaterialId, Thickness = plate.Value.Thickness, is_meshed = plate.Value.Meshed, rotZ = plate.Value.RotZ, Type = plate.Value.Type, Offset = plate.Value.Offset, State = plate.Value.State });
                // Point loads are converted field by field, and their string keys are parsed to
                // integers.
                modelObject.PointLoads = pointsLoads.ToDictionary(p => int.Parse(p.Key), p => new global::CalvaDor.Models.PL { type = p.Value.Type, Node = p.Value.Node, Member = p.Value.Member, position = p.Value.Position, X_mag = p.Value.XMag, Y_mag = p.Value.YMag, Z_mag = p.Value.ZMag, load_group = p.Value.LoadGroup });
                // A JSON round trip turns the string-keyed definitions into the model's int-keyed
                // types. Only properties whose JSON names match the target type carry over.
                modelObject.DistributedLoads = JsonConvert.DeserializeObject<Dictionary<int, global::CalvaDor.Models.DL>>(JsonConvert.SerializeObject(distLoadCopies));
                modelObject.PlatePressures = JsonConvert.DeserializeObject<Dictionary<int, global::CalvaDor.Models.PlatePressure>>(JsonConvert.SerializeObject(currentPlateDef));
                // Self weights use the same JSON round trip, with keys 1, 2 from weightCount.
                modelObject.SelfWeight = JsonConvert.DeserializeObject<Dictionary<int, global::CalvaDor.Models.SelfWeight>>(JsonConvert.SerializeObject(selfWeightDict));


                // Nodes are keyed by zero-based position, the same numbers that FindIndex and
                // CheckPointForEquality returned above.
                modelObject.Nodes = nodeList.Select((value, i) => new {i, value}).ToDictionary(x => x.i, x => x.value);

                var settingsObject = new CalvaDorSettings();

                //add the settings
                if (units != null)
                {
                    // The unit object is kept on the settings object, while the model itself
                    // receives an APIUnits built from the unit system's Name.
                    settingsObject.Units = units;
                    modelObject.Settings.Units = new global::CalvaDor.Models.APIUnits(units.Name);
                }


                // The whole model is serialized with indentation, and this text is the only thing
                // the component outputs.
                string jsonString = JsonConvert.SerializeObject(modelObject, Formatting.Indented);
                var client     = new global::CalvaDor.CalvaDorClient();
                DA.SetData("Model", jsonString);

            }
            catch (Exception e)
            {
                // The new exception carries the original message and stack trace only as text. It
                // is built from a string alone, so it has no inner exception.
                throw new Exception(string.Format("Exception: {0} Trace: {1}", e.Message, e.StackTrace));
            }
        }

        /// <summary>
        ///   Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.assemble;

        /// <summary>
        ///   Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("39f7efe6-b1fb-4216-95e4-22daa09636f8");

        #region ComparerMethods
        /// <summary>
        /// Find key for a value in a list of NodeCoordinates
        /// </summary>
        /// <param name="nodeList">
        /// List to query
        /// </param>
        /// <param name="nodeCoordValue">
        /// Value to find 
        /// </param>
        /// <returns> Index of the value as text, or "NotFound"</returns>
        public string getNodeKeyByValue(List<NodeCoordinates> nodeList, NodeCoordinates nodeCoordValue)
        {
            // Linear scan that returns the position of the first element equal to the value, as
            // text.
            foreach (var c in nodeList.Select((value, i) => new {i, value}))
            {
                var       nodeVal = c.value;
                int       key     = c.i;
                if (nodeVal.Equals(nodeCoordValue)) { return key.ToString(); }
            }
            // Returned when no element is equal, including when the list is empty.
            return "NotFound";
        }
        /// <summary>
        /// Iterate through plate points for equality. A tolerance is used to prevent floating-point error
        /// Adequate resolution is preserved for SkyCiv
        /// </summary>
        /// <param name="list">
        /// points of the plate
        /// </param>
        /// <param name="coordinates">
        /// All others point data
        /// </param>
        /// <returns> Boolean signifying if equal</returns>
        public bool checkPointForEquality(List<Point3d> list, NodeCoordinates coordinates)
        {
            // Returns true at the first point within Tol of the coordinates on all three axes. An
            // empty list gives false.
            var isEqual = false;
            foreach (var point3d in list)
            {
                // The comparison is strict, so a difference of exactly Tol on any axis counts as
                // not equal.
                if (Math.Abs(coordinates.x - point3d.X) < MathConstants.Tol && Math.Abs(coordinates.y - point3d.Y) < MathConstants.Tol &&
                    Math.Abs(coordinates.z - point3d.Z) < MathConstants.Tol)
                {
                    isEqual = true;
                    return isEqual;
                }
            }

            return isEqual;
        }

        /// <summary>
        /// Finds the first node within Tol of the point on every axis and returns its zero-based
        /// index as text, or "-1" when none is close enough; supports use it to pick their node.
        /// </summary>
        public string CheckPointForEquality(Point3d point, List<Node> nodeList)
        {
            string retval = "-1";
            foreach (var i in nodeList.Select((value, i) => new { i, value }))
            {
                Node node = i.value;
                int index = i.i;
                if (Math.Abs(node.X - point.X) < MathConstants.Tol && Math.Abs(node.Y - point.Y) < MathConstants.Tol
                    && Math.Abs(node.Z - point.Z) < MathConstants.Tol)
                {
                    retval = index.ToString();
                    break;
                }
            }
            return retval;
        }
        #endregion

        /// <summary>
        ///     Retrieves materials from the resources folder.
        /// </summary>
        public List<Material> GetMaterials()
        {
            string strJson                      = null;
            strJson                              = MaterialUtil.GetMaterialJson();
            // When no material JSON is returned, a message box is shown before parsing.
            if (strJson                         == null) System.Windows.Forms.MessageBox.Show("materials_metric.json is not found. ");
            Newtonsoft.Json.Linq.JArray jsonObj = Newtonsoft.Json.Linq.JArray.Parse(strJson);

            // Null or empty entries are skipped. A missing or blank numeric field becomes 0, while
            // id, name and class are read as they are.
            var materials = jsonObj.Where(y => y != null && y.HasValues).Select(x => new Material
            {
                Index               = (int) x["id"],
                Name                = (string) x["name"],
                Density             = (double) (x["density"] != null && !String.IsNullOrWhiteSpace(x["density"].ToString()) ? x["density"] : 0),
                Elasticity_modulus  =
                    (double) (x["elasticity_modulus"] != null && !String.IsNullOrWhiteSpace(x["elasticity_modulus"].ToString())
                          ? x["elasticity_modulus"]
                          : 0),
                Poissons_ratio      = (double) (x["poissons_ratio"] != null && !String.IsNullOrWhiteSpace(x["poissons_ratio"].ToString())
                                                 ? x["poissons_ratio"]
                                                 : 0),
                YieldStrength       = (double) (x["yield_strength"] != null && !String.IsNullOrWhiteSpace(x["yield_strength"].ToString())
                                                 ? x["yield_strength"]
                                                 : 0),
                UltimateStrength    =
                    (double) (x["ultimate_strength"] != null && !String.IsNullOrWhiteSpace(x["ultimate_strength"].ToString())
                          ? x["ultimate_strength"]
                          : 0),
                Class               = (string) x["class"]
            }).ToList();
            return materials;
        }

        #region optionalParameters
        /// <summary>
        ///     Method to write the information to the xml file, quantifying the number of beams
        ///     in the GH Canvas we need this to ensure the read-back from ShapeDiver goes smooth
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {

            GH_IO.Serialization.GH_LooseChunk chunk = new GH_IO.Serialization.GH_LooseChunk("GhcSkyCivAssemble");
            chunk.SetGuid("OriginId", this.InstanceGuid);
            // Counts work by substring. For example, PlatePressures also contains Plate, so the
            // plate count excludes names that contain PlatePressure.
            int beamCount      = Params.Input.Count(param => param.Name.Contains("Beam"));
            int supportCount   = Params.Input.Count(param => param.Name.Contains("Support"));
            int pointLoadCount = Params.Input.Count(param => param.Name.Contains("PointLoads"));
            int distLoadCount  = Params.Input.Count(param => param.Name.Contains("DistLoads"));
            int plateCount     = Params.Input.Count(param => param.Name.Contains("Plate") && !param.Name.Contains("PlatePressure"));
            int platePressure  = Params.Input.Count(param => param.Name.Contains("PlatePressure"));
            int selfWeightCount  = Params.Input.Count(param => param.Name.Contains("SelfWeight") );

            chunk.SetInt32("beamCount", beamCount);
            chunk.SetInt32("supportCount", supportCount);
            chunk.SetInt32("pointLoadsCount", pointLoadCount);
            chunk.SetInt32("distLoadsCount", distLoadCount);
            chunk.SetInt32("plateCount", plateCount);
            chunk.SetInt32("platePressureCount", platePressure);
            chunk.SetInt32("selfWeightCount", selfWeightCount);

            // The counts go on the writer itself, under the same keys that Read looks for.
            writer.SetInt32("beamCount", beamCount);
            writer.SetInt32("supportCount", supportCount);
            writer.SetInt32("pointLoadsCount", pointLoadCount);
            writer.SetInt32("distLoadsCount", distLoadCount);
            writer.SetInt32("plateCount", plateCount);
            writer.SetInt32("platePressureCount", platePressure);
            writer.SetInt32("selfWeightCount", selfWeightCount);

            // The base class writes the component's own state after the counts.
            return base.Write(writer);
        }

        /// <summary>
        ///     Read the xml file when the file is opened to verify the number of Beam parameters needed.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            int beamCount = 0;
            int supCount = 0;
            int pointLoadCount = 0;
            int distLoadCount = 0;
            int plateCount = 0;
            int platePressureCount = 0;
            int selfWeightCount = 0;

            // A missing count key leaves that kind with only the inputs that RegisterInputParams
            // created.
            if (reader.ItemExists("beamCount"))
            {
                beamCount = reader.GetInt32("beamCount");

                // Numbering starts at 2 because input 1 of each kind already exists. A beamCount
                // of 3 adds Beam2 and Beam3, and a count of 0 or 1 adds nothing.
                for (int i = 2; i <= beamCount; i++)
                {
                    Grasshopper.Kernel.Parameters.Param_GenericObject param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("Beam{0}", i);
                    param.NickName = string.Format("Beam{0}", i);
                    // List access, the same as Beam1, so SolveInstance can read these inputs with
                    // GetDataList.
                    param.Access = GH_ParamAccess.list;

                    this.Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("supportCount"))
            {
                supCount = reader.GetInt32("supportCount");

                for (int i = 2; i <= supCount; i++)
                {
                    Grasshopper.Kernel.Parameters.Param_GenericObject param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("Support{0}", i);
                    param.NickName = string.Format("Support{0}", i);
                    // Item access, the same as Support1, matching the GetData call in
                    // SolveInstance.
                    param.Access = GH_ParamAccess.item;

                    this.Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("pointLoadsCount"))
            {
                pointLoadCount = reader.GetInt32("pointLoadsCount");

                for (int i = 2; i <= pointLoadCount; i++)
                {
                    Grasshopper.Kernel.Parameters.Param_GenericObject param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("PointLoads{0}", i);
                    param.NickName = string.Format("PointLoads{0}", i);
                    param.Access = GH_ParamAccess.item;

                    this.Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("distLoadsCount"))
            {
                distLoadCount = reader.GetInt32("distLoadsCount");

                for (int i = 2; i <= distLoadCount; i++)
                {
                    Grasshopper.Kernel.Parameters.Param_GenericObject param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("DistLoads{0}", i);
                    param.NickName = string.Format("DistLoads{0}", i);
                    param.Access = GH_ParamAccess.item;

                    this.Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("plateCount"))
            {
                plateCount = reader.GetInt32("plateCount");

                for (int i = 2; i <= plateCount; i++)
                {
                    Grasshopper.Kernel.Parameters.Param_GenericObject param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("Plate{0}", i);
                    param.NickName = string.Format("Plate{0}", i);
                    param.Access = GH_ParamAccess.item;

                    this.Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("platePressureCount"))
            {
                platePressureCount = reader.GetInt32("platePressureCount");

                for (int i = 2; i <= platePressureCount; i++)
                {
                    Grasshopper.Kernel.Parameters.Param_GenericObject param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("PlatePressure{0}", i);
                    param.NickName = string.Format("PlatePressure{0}", i);
                    // These restored pressure inputs are named PlatePressure with a number and use
                    // list access.
                    param.Access = GH_ParamAccess.list;

                    this.Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("selfWeightCount"))
            {
                selfWeightCount = reader.GetInt32("selfWeightCount");

                for (int i = 2; i <= selfWeightCount; i++)
                {
                    Grasshopper.Kernel.Parameters.Param_GenericObject param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("SelfWeight{0}", i);
                    param.NickName = string.Format("SelfWeight{0}", i);
                    param.Access = GH_ParamAccess.item;

                    this.Params.RegisterInputParam(param);
                }
            }

            // Base reading runs after the extra inputs are registered, so they exist when the
            // saved component state is read.
            return base.Read(reader);
        }
        #endregion
    }
}
