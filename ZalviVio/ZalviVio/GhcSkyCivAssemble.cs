/*
 * Builds one structural model from the geometry, support and load objects wired into a Grasshopper
 * component, and outputs that model as indented JSON text on its single "Model" output.
 * SolveInstance makes two passes over the input parameters. The first pass gathers supports, beam
 * nodes, plates, the plate pressure and self weights, and grows one shared node list (allNodes).
 * Supports are then resolved against that list, possibly adding nodes. The second pass copies
 * beams and resolves point and distributed loads against the same list, after which sections,
 * materials, pressures and renumbered dictionaries are placed into a CalvaDorModel. Write and Read
 * save and restore how many inputs of each kind exist, so extra numbered inputs come back when a
 * saved document is opened.
 */
using Constants;
using ZalviVio.Constants;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using GhcSkyCivPlugin;
using ZalviVio.CalvaDor;
using ZalviVio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Geometry;
using CalvaDor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalviVio
{
    /// <summary>
    /// Grasshopper component whose inputs are numbered by kind (Support1, Beam1, …); SolveInstance
    /// finds each input by building that name from a running counter.
    /// </summary>
    public class GhcSkyCivAssemble : GH_Component
    {

        /// <summary>
        /// Registers the display name, nickname, description, the "SkyCiv" category and the
        /// subcategory taken from IconConstants.
        /// </summary>
        public GhcSkyCivAssemble()
         : base("SkyCivAssemble", "Assemble ", "Component to Assemble Beam,Plate,Support, Load, Pressures ", "SkyCiv", IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }
        /// <summary>
        /// Replaces the default attributes with CustomAssembleAttributes built around this
        /// component, so its canvas look and behaviour come from that class.
        /// </summary>
        public override void CreateAttributes()
        {
            m_attributes = new CustomAssembleAttributes(this);
        }

        /// <summary>
        /// Input indexes follow the order of the Add calls, so pManager[1] through pManager[6] are
        /// Plate1 through SelfWeight. Only Support1 stays required, and Beam1 is the only list
        /// input.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Support1", "Support1", "Support1", GH_ParamAccess.item);
            pManager.AddGenericParameter("Plate1", "Plate1", "Plate1",GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddGenericParameter("Beam1", "Beam1", "Beam1", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddGenericParameter("PointLoads1", "PointLoads1", "PointLoads1", GH_ParamAccess.item);
            pManager[3].Optional = true;
            pManager.AddGenericParameter("DistLoads1", "DistLoads1", "DistLoads1", GH_ParamAccess.item);
            pManager[4].Optional = true;
            pManager.AddGenericParameter("PlatePressures", "PlatePressures", "PlatePressures", GH_ParamAccess.item);
            pManager[5].Optional = true;
            pManager.AddGenericParameter("SelfWeight", "SelfWeight", "SelfWeight", GH_ParamAccess.item);
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Model", "Model", "Model", GH_ParamAccess.item);
        }

        /// <summary>
        /// Reads every input, merges all node positions into one indexed list, resolves supports,
        /// plates and point loads to indexes in that list, and outputs the serialized model. The
        /// order of the steps matters: supports are matched only after plate nodes are added, and
        /// point loads only after support nodes are added.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                List<CalvaDorBeam> beamList = new List<CalvaDorBeam>();
                // The shared node list starts with the nodes NodeUtil returns for this document. A
                // node's position in this list becomes its id in the output, so ids are zero-based
                // list indexes.
                List<NodeCoordinates> allNodes = NodeUtil.GetAllNodes(OnPingDocument(), null);

                // Maps each distinct position to a running number as beam, plate and support nodes
                // are seen. The "Nodes" output is built from allNodes, not from this map.
                Dictionary<NodeCoordinates, string> preProcessNode = new Dictionary<NodeCoordinates, string>();
                Dictionary<string, string> beamMemberPropertyDict = new Dictionary<string, string>();
                CalvaDorModel calvaDorModel = null;
                CalvaDorPressureDefinition pressureDef = null;
                Dictionary<string, CalvaDorPressureDefinition> platePressureDict = null;
                Dictionary<string, CalvaDorSelfWeight> selfWeightDict = new Dictionary<string, CalvaDorSelfWeight>();
                List<CalvaDorMaterialDefinition> calvaDorMaterialDefinition = null;

                // Per-kind counters rebuild input names such as "Beam2"; each one advances as an
                // input of that kind is handled.
                int beamIndex = 1;
                int plateIndex = 1;
                int pressureIndex = 1;
                int pointLoadIndex = 1;
                int distLoadIndex = 1;
                int supportIndex = 1;
                int memberIndex = 1;


                List<CalvaDorSupportObj> supportObjsList = new List<CalvaDorSupportObj>();
                Dictionary<string, CalvaDorPlateDefinition> plateList = new Dictionary<string, CalvaDorPlateDefinition>();
                Dictionary<string, CalvaDorPointLoadDefinition> pointLoadDictionary = new Dictionary<string, CalvaDorPointLoadDefinition>();
                Dictionary<string, CalvaDorDistLoadDefinition> distLoadDictionary = new Dictionary<string, CalvaDorDistLoadDefinition>();


                List<NodeCoordinates> pointLoadNodeCoordinates = null;

                // Running keys for the merged plate and point-load and distributed-load
                // dictionaries, so entries from several inputs get keys "1", "2", … without
                // clashes.
                int plateKeyIndex = 1;
                int pointLoadKeyIndex = 1;
                int distLoadKeyIndex = 1;

                // Collects material ids from plates here and from beams later; duplicates are
                // dropped when the material dictionary is built.
                List<int> usedMaterialIds = new List<int>();
                int nodeIndex = 1;

                Dictionary<string, int> beamMemberCount = new Dictionary<string, int>();
                int memberCount = 1;

                // First pass. The branches test with Contains, so any input whose name holds the
                // word is handled by that branch, whatever its number.
                foreach (var param in Params.Input)
                {
                    if (param.Name.Contains("Support"))
                    {
                        string supportParameter = "Support" + supportIndex.ToString();
                        CalvaDorSupportObj supportObj = new CalvaDorSupportObj();
                        if (DA.GetData(supportParameter, ref supportObj))
                        {
                            DA.GetData(supportParameter, ref supportObj);
                            supportObjsList.Add(supportObj);
                        }
                        supportIndex++;

                    }
                    // Adds each beam node position to preProcessNode. Beam nodes are not added to
                    // allNodes here.
                    if (param.Name.Contains("Beam"))
                    {
                        string beamParameter = "Beam" + beamIndex.ToString();
                        var beamDataAccessSpecifiedList = new List<CalvaDorBeam>();
                        if (DA.GetDataList(beamParameter, beamDataAccessSpecifiedList))
                        {
                            DA.GetDataList(beamParameter, beamDataAccessSpecifiedList);
                            foreach (var beam in beamDataAccessSpecifiedList)
                            {
                                foreach (var item in beam.calvaDorNodes.nodes)
                                {
                                    // Node entries keyed "-1" are skipped and get no number.
                                    if (item.Key == "-1")
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        int nodeKey;
                                        try
                                        {
                                            nodeKey = int.Parse(beamIndex.ToString() + item.Key);
                                        }
                                        catch (Exception)
                                        {

                                        }
                                        // Nodes are merged by NodeCoordinates equality. The first
                                        // beam to reach a point keeps its number, although
                                        // nodeIndex still advances for each repeat.
                                        NodeCoordinates nodeCoordinates = new NodeCoordinates(item.Value.x, item.Value.y, item.Value.z);
                                        if (!preProcessNode.ContainsKey(nodeCoordinates))
                                        {
                                            preProcessNode.Add(nodeCoordinates, nodeIndex.ToString());
                                        }
                                        memberCount++;
                                        nodeIndex++;
                                    }
                                }
                            }

                            // Stores a per-input member tally keyed by the input name, then resets
                            // the tally for the next beam input.
                            beamMemberCount.Add(beamParameter, memberCount);
                            memberCount = 0;
                            beamIndex += 1;
                        }
                    }
                    // The stored pressure dictionary is replaced each time, so the last input read
                    // wins. Only its first entry is used later, and that entry is applied to every
                    // plate.
                    if (param.Name.Contains("PlatePressures"))
                    {
                        var pressureParameter = "PlatePressures";
                        if (DA.GetData(pressureParameter, ref platePressureDict))
                        {
                            DA.GetData(pressureParameter, ref platePressureDict);
                            pressureIndex++;
                        }

                    }
                    // "Plate" also matches "PlatePressures", so that input is excluded here and
                    // handled only by the branch above.
                    if (param.Name.Contains("Plate") && !param.Name.Contains("PlatePressures"))
                    {
                        var plateParameter = "Plate" + plateIndex.ToString();
                        var plates = new CalvaDorPlates();
                        if (DA.GetData(plateParameter, ref plates))
                        {
                            DA.GetData(plateParameter, ref plates);
                            foreach (var plateItem in plates.PlateDict)
                            {
                                // Plate materials are recorded once each; beam materials are added
                                // in the section loop further down.
                                if (!usedMaterialIds.Contains(plateItem.Value.MaterialId))
                                {
                                    usedMaterialIds.Add(plateItem.Value.MaterialId);
                                }
                                foreach (var node in plateItem.Value.NodeDict)
                                {
                                    // A plate node is added only when it is not already known.
                                    if (!allNodes.Contains(node.Value))
                                    {
                                        if (!preProcessNode.ContainsKey(node.Value))
                                        {
                                            preProcessNode.Add(node.Value, nodeIndex.ToString());
                                        }
                                        allNodes.Add(node.Value);
                                        nodeIndex++;
                                    }
                                }
                                // Plates from every Plate input are flattened into one dictionary
                                // keyed "1", "2", … in input order; the original plate keys are
                                // not kept.
                                plateList.Add(plateKeyIndex.ToString(), plateItem.Value);
                                plateKeyIndex++;
                            }
                        }
                        plateIndex++;
                    }
                    if (param.Name.Contains("SelfWeight"))
                    {
                        var swParameter = param.Name;
                        CalvaDorSelfWeight sw = null;
                        if (DA.GetData(swParameter, ref sw))
                        {
                            DA.GetData(swParameter, ref sw);
                            // Each SelfWeight input is read by its own name and gets the next key
                            // "1", "2", …, so a second input adds its own entry.
                            selfWeightDict.Add((selfWeightDict.Count + 1).ToString(), sw);
                        }

                    }



                }



                // supportIndex is reused from here on as the key of each support entry. Each point
                // of a support object becomes its own entry, e.g. one object with 3 points and
                // restraint "FFFFFF" yields keys "1" to "3", all sharing that code.
                supportIndex = 1;
                Dictionary<string, CalvaDorSupportObj> dictSupport = new Dictionary<string, CalvaDorSupportObj>();
                foreach (var support in supportObjsList)
                {
                    List<Point3d> lstPointSuport = support.pointList;
                    foreach (var point in lstPointSuport)
                    {
                        CalvaDorSupportObj calvaDorSupportObj = new CalvaDorSupportObj();
                        // Returns the index of the first node in allNodes within MathConstants.Tol
                        // on every axis, or "-1" when none is close enough.
                        string checkPoint = CheckPointForEquality(point, allNodes);
                        if (checkPoint != "-1")
                        {
                            calvaDorSupportObj.node = int.Parse(checkPoint);
                            calvaDorSupportObj.restraint_code = support.restraint_code;
                            dictSupport.Add(supportIndex.ToString(), calvaDorSupportObj);
                            supportIndex += 1;
                        }
                        else
                        {
                            NodeCoordinates node = new NodeCoordinates(point.X, point.Y, point.Z);
                            // The count is read before any append, so it equals the index an
                            // appended node will take. For example, with 5 nodes the new support
                            // point is given node 5.
                            string nodeIndexVar = allNodes.Count.ToString();

                            if (allNodes.BinarySearch(node) < 0)
                            {
                                allNodes.Add(node);
                            }





                            if (!preProcessNode.ContainsKey(node))
                            {
                                preProcessNode.Add(node, nodeIndexVar);
                            }

                            // The support refers to the node by its zero-based allNodes index, the
                            // same numbering used for the "Nodes" output keys.
                            calvaDorSupportObj.node = int.Parse(nodeIndexVar);
                            calvaDorSupportObj.restraint_code = support.restraint_code;

                            dictSupport.Add(supportIndex.ToString(), calvaDorSupportObj);
                            supportIndex += 1;

                        }

                    }

                }

                // Second pass. allNodes now holds document, plate and support nodes, which point
                // loads are matched against below.
                beamIndex = 1;
                List<NodeCoordinates> nodesList = preProcessNode.Keys.ToList();
                foreach (var param in Params.Input)
                {
                    if (param.Name.Contains("Beam"))
                    {
                        string beamParameter = "Beam" + beamIndex.ToString();
                        var beamDataAccessSpecifiedList = new List<CalvaDorBeam>();
                        if (DA.GetDataList(beamParameter, beamDataAccessSpecifiedList))
                        {
                            DA.GetDataList(beamParameter, beamDataAccessSpecifiedList);
                            foreach (var beam in beamDataAccessSpecifiedList)
                            {
                                // Each beam is rebuilt as a new object with a running MemberId
                                // (one per beam object, not per member) and a filtered member
                                // dictionary. The node dictionary is the same object as the input
                                // beam's.
                                CalvaDorBeam beamnew = new CalvaDorBeam();
                                beamnew.CrossSection = beam.CrossSection; ;
                                beamnew.MemberId = memberIndex;
                                CalvaDorNodes nodesNew = new CalvaDorNodes();
                                nodesNew.nodes = beam.calvaDorNodes.nodes;
                                Dictionary<string, MemberDefinition> dictMemberNew = new Dictionary<string, MemberDefinition>();
                                int memberNodeCount = 1;
                                foreach (var itemmembers in beam.Members)
                                {
                                    // A member whose start and end node ids are equal has zero
                                    // length and is left out.
                                    if (itemmembers.Value.startNodeId == itemmembers.Value.endNodeId)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        MemberDefinition memberDefinition = new MemberDefinition();
                                        memberDefinition.startNodeId = itemmembers.Value.startNodeId;
                                        memberDefinition.endNodeId = itemmembers.Value.endNodeId;
                                        memberDefinition.sectionId = itemmembers.Value.sectionId;
                                        memberDefinition.startNodeCoordinates = itemmembers.Value.startNodeCoordinates;
                                        memberDefinition.endNodeCoordinates = itemmembers.Value.endNodeCoordinates;
                                        // The member key is start id text, a comma, then end id text.
                                        // A later member with the same key is ignored, keeping the
                                        // first.
                                        if (!dictMemberNew.ContainsKey(memberDefinition.startNodeId.ToString() + "," + memberDefinition.endNodeId.ToString()))
                                        {
                                            dictMemberNew.Add(memberDefinition.startNodeId.ToString() + "," + memberDefinition.endNodeId.ToString(), memberDefinition);
                                        }
                                        memberNodeCount++;
                                    }

                                }
                                beamnew.Members = dictMemberNew;
                                beamnew.calvaDorNodes = nodesNew;
                                beamnew.MaterialSection = beam.MaterialSection;
                                beamList.Add(beamnew);
                                memberIndex += 1;
                            }


                        }
                        beamIndex += 1;
                    }
                    // Each point-load input must carry a Dictionary<string,
                    // CalvaDorPointLoadDefinition>. The cast throws for any other wrapped type,
                    // and the catch at the end of the method turns that into a component error.
                    if (param.Name.Contains("PointLoads"))
                    {
                        string pntLoadParameter = "PointLoads" + pointLoadIndex.ToString();

                        Dictionary<string, CalvaDorPointLoadDefinition> calvaDorPointLoadDefinitionDictionary = null;
                        GH_ObjectWrapper ghObject = null;
                        if (DA.GetData(pntLoadParameter, ref ghObject))
                        {
                            DA.GetData(pntLoadParameter, ref ghObject);
                            if (ghObject != null)
                            {
                                NodeCoordinates nodeCoordinates = new NodeCoordinates(0, 0, 0);
                                calvaDorPointLoadDefinitionDictionary = (Dictionary<string, CalvaDorPointLoadDefinition>)ghObject.Value;
                                foreach (var item in calvaDorPointLoadDefinitionDictionary)
                                {
                                    // Load positions are rounded to two decimals, away from zero,
                                    // as NodeCoordinates rounds; a node within 0.12 on every axis
                                    // matches.
                                    nodeCoordinates.x = Math.Round(item.Value.XPos, 2, MidpointRounding.AwayFromZero);
                                    nodeCoordinates.y = Math.Round(item.Value.YPos, 2, MidpointRounding.AwayFromZero);
                                    nodeCoordinates.z = Math.Round(item.Value.ZPos, 2, MidpointRounding.AwayFromZero);
                                    CalvaDorPointLoadDefinition definition = item.Value;
                                    // FindIndex gives the first matching allNodes index, or -1
                                    // when no node matches, in which case the load's Node becomes
                                    // -1. The definition object from the input is modified in
                                    // place, not copied.
                                    string nodeIndexVar = allNodes.FindIndex(x => x != null && x.Equals(nodeCoordinates)).ToString();
                                    definition.Node = int.Parse(nodeIndexVar);
                                    pointLoadDictionary.Add(pointLoadKeyIndex.ToString(), definition);
                                    pointLoadKeyIndex += 1;
                                }
                            }
                        }
                        pointLoadIndex += 1;

                    }
                    // Distributed loads are passed through unchanged apart from renumbering; no
                    // node matching happens for them.
                    if (param.Name.Contains("DistLoads"))
                    {
                        string distLoadParameter = "DistLoads" + distLoadIndex.ToString();
                        Dictionary<string, CalvaDorDistLoadDefinition> calvaDorDistLoadDefinitionList = null;
                        GH_ObjectWrapper ghObject = null;
                        if (DA.GetData(distLoadParameter, ref ghObject))
                        {
                            DA.GetData(distLoadParameter, ref ghObject);
                            if (ghObject != null)
                            {
                                calvaDorDistLoadDefinitionList = (Dictionary<string, CalvaDorDistLoadDefinition>)ghObject.Value;
                                foreach (var item in calvaDorDistLoadDefinitionList)
                                {
                                    distLoadDictionary.Add(distLoadKeyIndex.ToString(), item.Value);
                                    distLoadKeyIndex += 1;
                                }
                            }
                        }
                        distLoadIndex += 1;
                    }
                }
                calvaDorModel = new CalvaDorModel();
                Dictionary<string, MemberDefinition> dictMember = new Dictionary<string, MemberDefinition>();
                Dictionary<string, CalvaDorMaterialDefinition> materialDictionary = new Dictionary<string, CalvaDorMaterialDefinition>();
                // calvaDorMaterialDefinition is still null at this point, so the material catalog
                // is loaded from MaterialUtil on every solve.
                if (calvaDorMaterialDefinition == null)
                {
                    calvaDorMaterialDefinition = GetMaterials();
                }
                if (pointLoadNodeCoordinates == null)
                {
                    pointLoadNodeCoordinates = new List<NodeCoordinates>();
                }

                Dictionary<string, CalvaDorLoadSection> sections = new Dictionary<string, CalvaDorLoadSection>();
                // Collects every beam's members into one dictionary, where the first beam with a
                // given "start,end" key wins. It also turns each beam's section and material text
                // into ids and section entries.
                foreach (CalvaDorBeam beam in beamList)
                {
                    string[] crossSection = beam.CrossSection;
                    string materialSection = beam.MaterialSection;

                    foreach (var itemdict in beam.Members)
                    {
                        if (!dictMember.ContainsKey(itemdict.Key))
                            dictMember.Add(itemdict.Key, itemdict.Value);

                    }

                    // crossSection[3] and MaterialSection are expected as "Name(id)". For
                    // "IPE200(12)", "(" is at 6, so start is 7, ")" is at 9, the length is 2, the
                    // id is 12 and the name is "IPE200". Text without both brackets, or an id
                    // outside the Int16 range, throws here.
                    int sectionStartIndex = crossSection[3].IndexOf("(") + 1;
                    int sectionEndIndex = crossSection[3].IndexOf(")");
                    int sectionId = Int16.Parse(crossSection[3].Substring(crossSection[3].IndexOf("(") + 1, sectionEndIndex - sectionStartIndex));

                    int materialSectionStartIndex = materialSection.IndexOf("(") + 1;
                    int materialSectionEndIndex = materialSection.IndexOf(")");
                    int materialId = Int16.Parse(materialSection.Substring(materialSection.IndexOf("(") + 1, materialSectionEndIndex - materialSectionStartIndex));
                    usedMaterialIds.Add(materialId);
                    string name = crossSection[3].Substring(0, sectionStartIndex - 1);




                    // The first beam seen with a section id sets that section's shape values and
                    // material; later beams with the same id do not change it.
                    if (!sections.ContainsKey(sectionId.ToString()))
                    {
                        CalvaDorLoadSection loadSection = new CalvaDorLoadSection();
                        loadSection.sectionArr = new string[] { crossSection[0], crossSection[1], crossSection[2], name };
                        loadSection.MaterialId = materialId;
                        sections.Add(sectionId.ToString(), loadSection);
                    }

                }
                foreach (var materialId in usedMaterialIds)
                {
                    if (!materialDictionary.ContainsKey(materialId.ToString()))
                    {
                        // First() throws when a used material id is missing from the catalog, so
                        // every plate and beam material must exist in the loaded material list.
                        var materialdef = calvaDorMaterialDefinition.Where(i => i.id == materialId).First();
                        materialDictionary.Add(materialId.ToString(),materialdef);
                    }
                }

                Dictionary<string, MemberDefinition> memberDictionaryupd = new Dictionary<string, MemberDefinition>();
                foreach (var member in dictMember)
                {
                    if (!memberDictionaryupd.ContainsKey(member.Key))
                    {
                        memberDictionaryupd.Add(member.Key, member.Value);
                    }
                }
                dictMember = memberDictionaryupd;


                List<string> plateKeyLst = plateList.Keys.ToList();

                Dictionary<string, CalvaDorPressureDefinition> tmpPressureDictFinal = new Dictionary<string, CalvaDorPressureDefinition>();
                int pressureCount = 1;
                // Only the first entry of the pressure dictionary is taken, in the dictionary's
                // enumeration order.
                if (platePressureDict != null && platePressureDict.Count > 0)
                {
                    foreach (var item in platePressureDict)
                    {
                        pressureDef = item.Value;
                        break;
                    }
                }

                

                // Converts each plate's corner coordinates to allNodes indexes and joins them with
                // commas. For example, corners at indexes 3, 7 and 8 give "3,7,8", and a quad adds
                // a fourth index. A corner with no matching node gives -1.
                foreach (var keySetItem in plateKeyLst)
                {
                    var plateDef = plateList[keySetItem];


                    CalvaDorPressureDefinition tmpPressureDef = new CalvaDorPressureDefinition();
                    
                     string node1 = "0", node2 = "0", node3 = "0", node4 = "0";


                    // Searches a copy of allNodes; the list itself is not modified in this loop.
                    List<NodeCoordinates> tempNodeList = allNodes.ToList();

                    node1 = tempNodeList.FindIndex(x => x.Equals(plateDef.NodeCoordinatesA)).ToString();
                    node2 = tempNodeList.FindIndex(x => x.Equals(plateDef.NodeCoordinatesB)).ToString();
                    node3 = tempNodeList.FindIndex(x => x.Equals(plateDef.NodeCoordinatesC)).ToString();
                    if (plateDef.Quad)
                    {
                        node4 = tempNodeList.FindIndex(x => x.Equals(plateDef.NodeCoordinatesD)).ToString();
                        plateDef.Nodes = node1 + "," + node2 + "," + node3 + "," + node4;
                    }
                    else
                    {
                        plateDef.Nodes = node1 + "," + node2 + "," + node3;
                    }



                    plateList[keySetItem] = plateDef;

                    // Every plate gets its own pressure entry copied from the single chosen
                    // definition, with PlateId set to the plate's key. Keys count up from "1", so
                    // with 3 plates there are 3 entries.
                    if (pressureDef != null)
                    {
                        tmpPressureDef.XMag = pressureDef.XMag;
                        tmpPressureDef.YMag = pressureDef.YMag;
                        tmpPressureDef.ZMag = pressureDef.ZMag;

                        tmpPressureDef.Axes = pressureDef.Axes;
                        tmpPressureDef.LoadGroup = pressureDef.LoadGroup;
                        tmpPressureDef.PlateId = int.Parse(keySetItem);
                        tmpPressureDictFinal.Add(pressureCount.ToString(), tmpPressureDef);
                        pressureCount++;
                    }
                }

                // The unit system is applied only when SettingsUtil returns one; otherwise the
                // settings keep their default units.
                var unitSystem = new SettingsUtil().GetUnitSystemObject(OnPingDocument());

                calvaDorModel.Sections = sections;
                calvaDorModel.Materials = materialDictionary;
                Dictionary<string, string> restrainCodes = new Dictionary<string, string>();


                // Members are rekeyed "1", "2", … in dictionary order, so the "start,end" keys
                // used for de-duplication do not appear in the output.
                Dictionary<string, MemberDefinition> memberDictionary = new Dictionary<string, MemberDefinition>();
                int tempIndex = 1;
                foreach(var item in dictMember)
                {
                    memberDictionary.Add(tempIndex.ToString(), item.Value);
                    tempIndex++;
                }

                // Each distributed load is deep-copied so the model holds its own objects rather
                // than the definitions owned by the upstream components.
                Dictionary<string, CalvaDorDistLoadDefinition> distLoadUpdDictionary = new Dictionary<string, CalvaDorDistLoadDefinition>();
                foreach (var item in distLoadDictionary)
                {
                    CalvaDorDistLoadDefinition cpyDef = item.Value.DeepCopy();
                    distLoadUpdDictionary.Add(item.Key,cpyDef);
                }
                calvaDorModel.Members = memberDictionary;
                Dictionary<string, NodeCoordinates> nodes = new Dictionary<string, NodeCoordinates>();
                // Node keys are the zero-based list positions as text, matching the ids given to
                // supports, plates and point loads.
                foreach (var (value, i) in allNodes.Select((value, i) => (value, i)))
                {
                    NodeCoordinates nodeCoordinates = value;
                    int indexi = i;
                    if (!nodes.ContainsKey(indexi.ToString()))
                    {
                        nodes.Add(indexi.ToString(), nodeCoordinates);
                    }
                }
                calvaDorModel.Nodes = nodes;
                calvaDorModel.Supports = dictSupport;
                calvaDorModel.Pointloads = pointLoadDictionary;
                calvaDorModel.DistLoads = distLoadUpdDictionary;
                calvaDorModel.PlateDict = plateList;
                calvaDorModel.PlatePressures = tmpPressureDictFinal;
                calvaDorModel.SelfWeights = selfWeightDict;


                var settings = new CalvaDorSettings();
                if (unitSystem != null)
                {
                    settings.Units = unitSystem;
                }
                calvaDorModel.Settings = settings;

                // The JSON text, not the model object, is what downstream components receive on
                // "Model".
                string json = JsonConvert.SerializeObject(calvaDorModel, Formatting.Indented);
                CalvaDorClient client = new CalvaDorClient();
                DA.SetData("Model", json);
            }
            catch (Exception ex)
            {
                // Every failure is rethrown as a plain Exception whose message carries the
                // original message and stack trace text; the original exception type is not kept.
                throw new Exception(String.Format("Exception: {0} Trace: {1}", ex.Message, ex.StackTrace));
            }
        }


        /// <summary>
        /// Icon comes from the project resource named "assemble".
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.assemble;
            }
        }



        /// <summary>
        /// Fixed identity Grasshopper uses to recognize this component in saved documents; a new
        /// value would stop existing files from finding it.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("39f7efe6-b1fb-4216-95e4-22daa09636f8"); }
        }
        /// <summary>
        /// Returns the zero-based index of the first node equal to the given coordinates, using
        /// NodeCoordinates.Equals, or "NotFound" when there is none.
        /// </summary>
        public string getNodeKeyByValue(List<NodeCoordinates> nodeList, NodeCoordinates nodeCoordValue)
        {
            
            foreach (var (value, i) in nodeList.Select((value, i) => (value, i)))
            {
                NodeCoordinates node = value;
                int currentIndex = i;
                if (node.Equals(nodeCoordValue))
                    return currentIndex.ToString();
            }
            return "NotFound";
        }
        /// <summary>
        /// True when any point lies within MathConstants.Tol of the coordinates on all three axes
        /// (strictly less than the tolerance), false for an empty list or no match.
        /// </summary>
        public bool checkPointForEquality(List<Point3d> list, NodeCoordinates coordinates)
        {
            bool isequal = false;
            foreach (var item in list)
            {
                if (Math.Abs(coordinates.x - item.X) < MathConstants.Tol && Math.Abs(coordinates.y - item.Y) < MathConstants.Tol && Math.Abs(coordinates.z - item.Z) < MathConstants.Tol)
                {
                    isequal = true;
                    return isequal;
                }
            }
            return isequal;
        }
        /// <summary>
        /// Linear scan that returns the first index within tolerance, so when two nodes are both
        /// close the earlier one wins.
        /// </summary>
        public string CheckPointForEquality(Point3d point, List<NodeCoordinates> nodeList)
        {
            string nodeNoNotFound = "-1";

            foreach (var (value, i) in nodeList.Select((value, i) => (value, i)))
            {
                NodeCoordinates nodeCoordToCheck = value;
                int currentIndex = i;
                if (Math.Abs(nodeCoordToCheck.x - point.X) < MathConstants.Tol
                    && Math.Abs(nodeCoordToCheck.y - point.Y) < MathConstants.Tol
                    && Math.Abs(nodeCoordToCheck.z - point.Z) < MathConstants.Tol)
                {
                    return currentIndex.ToString();
                }
            }
            return nodeNoNotFound;
        }
        /// <summary>
        /// Parses the material catalog JSON array into definitions. Null or empty entries are
        /// skipped, and missing or blank numeric fields become 0. "id" is cast directly, so an
        /// entry that lacks it throws.
        /// </summary>
        public List<CalvaDorMaterialDefinition> GetMaterials()
        {
            string materialsJson = null;
            materialsJson = MaterialUtil.GetMaterialJson();
            if (materialsJson == null)
            {
                // The message only informs the user; the method then goes on to parse the returned
                // value.
                MessageBox.Show("materials_metric.json is not found. ");
            }
            var materialObject = JArray.Parse(materialsJson);
            var materialAllList = materialObject.Where(y => y != null && y.HasValues).Select(x => new CalvaDorMaterialDefinition()
            {
                id = (int)x["id"],
                Name = (string)x["name"],
                Density = (!(x["density"] == null || string.IsNullOrWhiteSpace(x["density"].ToString())) ? x["density"].Value<double>() : 0),
                ElasticityModulus = (!(x["elasticity_modulus"] == null || string.IsNullOrWhiteSpace(x["elasticity_modulus"].ToString())) ? x["elasticity_modulus"].Value<double>() : 0),
                PoissonsRatio = (!(x["poissons_ratio"] == null || string.IsNullOrWhiteSpace(x["poissons_ratio"].ToString())) ? x["poissons_ratio"].Value<double>() : 0),
                YieldStrength = (!(x["yield_strength"] == null || string.IsNullOrWhiteSpace(x["yield_strength"].ToString())) ? x["yield_strength"].Value<double>() : 0),
                UltimateStrength = (!(x["ultimate_strength"] == null || string.IsNullOrWhiteSpace(x["ultimate_strength"].ToString())) ? x["ultimate_strength"].Value<double>() : 0),
                Class = (string)x["class"],
            }).ToList();

            return materialAllList;
        }

        /// <summary>
        /// Saves how many inputs of each kind the component has, so Read can recreate them.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            var chunk = new GH_LooseChunk("GhcSkyCivAssemble");
            chunk.SetGuid("OriginId", InstanceGuid);

            // Counts use the same Contains tests as SolveInstance. "Plate" is counted without
            // names that contain "PlatePressure", so pressure inputs are not also counted as
            // plates.
            int beamCount = Params.Input.Count(param => param.Name.Contains("Beam"));
            int supportCount = Params.Input.Count(param => param.Name.Contains("Support"));
            int pointLoadsCount = Params.Input.Count(param => param.Name.Contains("PointLoads"));
            int distLoadsCount = Params.Input.Count(param => param.Name.Contains("DistLoads"));
            int plateCount = Params.Input.Count(param => param.Name.Contains("Plate") && !param.Name.Contains("PlatePressure"));
            int platePressureCount = Params.Input.Count(param => param.Name.Contains("PlatePressure"));
            int selfWeightCount = Params.Input.Count(param => param.Name.Contains("SelfWeight"));


            chunk.SetInt32("beamCount", beamCount);
            chunk.SetInt32("supportCount", supportCount);
            chunk.SetInt32("pointLoadsCount", pointLoadsCount);
            chunk.SetInt32("distLoadsCount", distLoadsCount);
            chunk.SetInt32("plateCount", plateCount);
            chunk.SetInt32("platePressureCount", platePressureCount);
            chunk.SetInt32("selfWeightCount",selfWeightCount);
            // These writer values are the ones Read looks up by the same keys.
            writer.SetInt32("beamCount", beamCount);
            writer.SetInt32("supportCount", supportCount);
            writer.SetInt32("pointLoadsCount", pointLoadsCount);
            writer.SetInt32("distLoadsCount", distLoadsCount);
            writer.SetInt32("plateCount", plateCount);
            writer.SetInt32("platePressureCount", platePressureCount);
            writer.SetInt32("selfWeightCount", selfWeightCount);

            // base.Write then stores the component's usual data after the counts.
            return base.Write(writer);
        }


        /// <summary>
        /// Recreates the extra numbered inputs from the saved counts before the base class restores
        /// the rest of the component.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            int beamCount = 0;
            int supportCount = 0;
            int pointLoadsCount = 0;
            int distLoadsCount = 0;
            int plateCount = 0;
            int platePressureCount = 0;
            int selfWeightCount = 0;

            if (reader.ItemExists("beamCount"))
            {
                beamCount = reader.GetInt32("beamCount");
                // Numbering starts at 2 because input 1 of each kind already exists from
                // RegisterInputParams. For example, a saved beamCount of 3 adds Beam2 and Beam3 as
                // optional list inputs.
                for (int i = 2; i <= beamCount; i++)
                {
                    Param_GenericObject param = new Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("Beam{0}", i);
                    param.NickName = string.Format("Beam{0}", i);
                    param.Access = GH_ParamAccess.list;

                    Params.RegisterInputParam(param);
                }
            }
            if (reader.ItemExists("supportCount"))
            {
                supportCount = reader.GetInt32("supportCount");
                for (int i = 2; i <= supportCount; i++)
                {
                    Param_GenericObject param = new Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("Support{0}", i);
                    param.NickName = string.Format("Support{0}", i);
                    param.Access = GH_ParamAccess.item;

                    Params.RegisterInputParam(param);
                }
            }
            if (reader.ItemExists("pointLoadsCount"))
            {
                pointLoadsCount = reader.GetInt32("pointLoadsCount");
                for (int i = 2; i <= pointLoadsCount; i++)
                {
                    Param_GenericObject param = new Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("PointLoads{0}", i);
                    param.NickName = string.Format("PointLoads{0}", i);
                    param.Access = GH_ParamAccess.item;

                    Params.RegisterInputParam(param);
                }
            }
            if (reader.ItemExists("distLoadsCount"))
            {
                distLoadsCount = reader.GetInt32("distLoadsCount");
                for (int i = 2; i <= distLoadsCount; i++)
                {
                    Param_GenericObject param = new Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("DistLoads{0}", i);
                    param.NickName = string.Format("DistLoads{0}", i);
                    param.Access = GH_ParamAccess.item;

                    Params.RegisterInputParam(param);
                }
            }
            if (reader.ItemExists("plateCount"))
            {
                plateCount = reader.GetInt32("plateCount");
                for (int i = 2; i <= plateCount; i++)
                {
                    Param_GenericObject param = new Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("Plate{0}", i);
                    param.NickName = string.Format("Plate{0}", i);
                    param.Access = GH_ParamAccess.item;

                    Params.RegisterInputParam(param);
                }
            }
            if (reader.ItemExists("platePressureCount"))
            {
                platePressureCount = reader.GetInt32("platePressureCount");
                for (int i = 2; i <= platePressureCount; i++)
                {
                    Param_GenericObject param = new Param_GenericObject();
                    param.Optional = true;
                    // Extra pressure inputs are named "PlatePressure{n}" with list access.
                    // SolveInstance matches pressure inputs by Contains("PlatePressures") and
                    // reads only the input named "PlatePressures".
                    param.Name = string.Format("PlatePressure{0}", i);
                    param.NickName = string.Format("PlatePressure{0}", i);
                    param.Access = GH_ParamAccess.list;

                    Params.RegisterInputParam(param);
                }
            }
            if (reader.ItemExists("selfWeightCount"))
            {
                selfWeightCount = reader.GetInt32("selfWeightCount");
                for (int i = 2; i <= selfWeightCount; i++)
                {
                    Param_GenericObject param = new Param_GenericObject();
                    param.Optional = true;
                    param.Name = string.Format("SelfWeight{0}", i);
                    param.NickName = string.Format("SelfWeight{0}", i);
                    param.Access = GH_ParamAccess.item;

                    Params.RegisterInputParam(param);
                }
            }
            // Runs after the extra inputs are registered, so the component's input list matches
            // the counts that Write saved.
            return base.Read(reader);
        }
    }
}
