/*
 * Builds a structural model for SkyCiv from Grasshopper inputs and returns it as an indented JSON
 * string. SolveInstance flattens each input tree, gives each object a 1-based integer key, and
 * adds document-wide sections, materials, load combinations, unit and vertical-axis settings. It
 * also gives each member end and plate corner a node ID. Nodes come first from the document, then
 * from member ends, then from plate corners, and point loads and moments look their nodes up in
 * the resulting map. Write and Read save input counts by name pattern and re-create the extra
 * inputs on load, and further helpers match points to node lists within a tolerance.
 */
using Constants;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using ZalviVio.Util;
using GhcSkyCivPlugin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Geometry;
using CalvaDor.Models;
using CalvaDor;
using ZalviVio.CalvaDor;
using ZalviVio.Constants;
using ZalviVio.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace ZalviVio.Components
{
    public class SkyCivAssemble : GH_Component
    {
        /// <summary>
        /// Passes name, nickname, description, the "SkyCiv" tab and a subcategory constant to the
        /// Grasshopper base component.
        /// </summary>
        public SkyCivAssemble()
          : base("SkyCivAssemble", "Assemble ", "Component to assemble the various components of the model including Beam,Plate,Support, Load, Pressures and others.", "SkyCiv", IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Input order fixes the indices 0 to 8 that SolveInstance reads, so adding or reordering
        /// inputs shifts every DA.GetDataTree and DA.GetData index.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // idx follows the parameter just added, so each input is marked Optional and the
            // component still solves with any subset left unconnected.
            int idx = 0;
            pManager.AddGenericParameter("Members", "Members", "Members", GH_ParamAccess.tree);
            pManager[idx++].Optional = true;
            pManager.AddGenericParameter("Plates", "Plates", "Plates", GH_ParamAccess.tree);
            pManager[idx++].Optional = true;
            pManager.AddGenericParameter("Supports", "Supports", "Supports", GH_ParamAccess.tree);
            pManager[idx++].Optional = true;
            pManager.AddGenericParameter("PointLoads", "PointLoads", "PointLoads", GH_ParamAccess.tree);
            pManager[idx++].Optional = true;
            pManager.AddGenericParameter("DistLoads", "DistLoads", "DistLoads", GH_ParamAccess.tree);
            pManager[idx++].Optional = true;
            pManager.AddGenericParameter("Moments", "Moments", "Moments", GH_ParamAccess.tree);
            pManager[idx++].Optional = true;
            pManager.AddGenericParameter("AreaLoads", "AreaLoads", "AreaLoads", GH_ParamAccess.tree);
            pManager[idx++].Optional = true;
            pManager.AddGenericParameter("PlatePressures", "PlatePressures", "PlatePressures", GH_ParamAccess.tree);
            pManager[idx++].Optional = true;
            // Unlike the eight tree inputs, SelfWeights is read as a single item, so at most one
            // self weight reaches the model.
            pManager.AddGenericParameter("SelfWeights", "SelfWeights", "SelfWeights", GH_ParamAccess.item);
            pManager[idx++].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The model leaves as one JSON string, and SolveInstance sets it by the name "Model",
            // so renaming this output breaks that call.
            pManager.AddGenericParameter("Model", "Model", "Model", GH_ParamAccess.item);
        }

        /// <summary>
        /// Every collection in the model is a dictionary with 1-based keys in input order, except
        /// members, which keep their own Index. Nodes use the map built here. Any exception,
        /// including a bad cast of an input item, is rethrown with its message and stack trace in
        /// the text.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                // Each input kind gets its tree, a flat list, and the keyed dictionary stored on
                // the model.
                GH_Structure<IGH_Goo> members_tree = new GH_Structure<IGH_Goo>();
                List<Member> members_rhino = new List<Member>();
                Dictionary<int, Member> members = new Dictionary<int, Member>();
                GH_Structure<IGH_Goo> plate_tree = new GH_Structure<IGH_Goo>();
                List<Plate> plates_rhino = new List<Plate>();
                Dictionary<int, Plate> plates = new Dictionary<int, Plate>();
                GH_Structure<IGH_Goo> moment_tree = new GH_Structure<IGH_Goo>();
                List<CalvaDorMomentDefinition> skyMoments = new List<CalvaDorMomentDefinition>();
                Dictionary<int, Moment> moments = new Dictionary<int, Moment>();
                GH_Structure<IGH_Goo> dist_load_tree = new GH_Structure<IGH_Goo>();
                List<DL> distLoads_rhino = new List<DL>();
                Dictionary<int, DL> distLoads = new Dictionary<int, DL>();
                GH_Structure<IGH_Goo> point_load_tree = new GH_Structure<IGH_Goo>();
                List<CalvaDorPointLoadDefinition> skyPointLoads = new List<CalvaDorPointLoadDefinition>();
                Dictionary<int, PL> pointLoads = new Dictionary<int, PL>();
                GH_Structure<IGH_Goo> area_load_tree = new GH_Structure<IGH_Goo>();
                List<AreaLoad> areaLoads_rhino = new List<AreaLoad>();
                Dictionary<int, dynamic> areaLoads = new Dictionary<int, dynamic>();
                List<Node> nodes = new List<Node>();
                Dictionary<Node, int> nodeIndexMap = new Dictionary<Node, int>();
                GH_Structure<IGH_Goo> platePress_tree = new GH_Structure<IGH_Goo>();
                List<PlatePressure> platePress_rhino = new List<PlatePressure>();
                Dictionary<int, PlatePressure> platePress = new Dictionary<int, PlatePressure>();
                List<SelfWeight> selfweight_rhino = new List<SelfWeight>();
                Dictionary<int, SelfWeight> selfweight = new Dictionary<int, SelfWeight>();
                // startPointIndex ends up one past the count of distinct document nodes. For
                // example, three distinct document nodes make it 4, and the first node created for
                // a member end or plate corner then gets ID 4.
                int startPointIndex = 1;
                // Nodes already in the Grasshopper document are collected first, so member ends
                // and plate corners that match them reuse their IDs.
                nodes = NodeUtil.GetAllNodes(this.OnPingDocument(), null);
                foreach (Node node in nodes)
                {
                    // A repeated node keeps the ID it was first mapped to. Only distinct nodes
                    // advance startPointIndex, each keeping its own Index rather than a new
                    // number.
                    if (!nodeIndexMap.ContainsKey(node))
                    {
                        nodeIndexMap.Add(node, node.Index);
                        ++startPointIndex;
                    }
                }
                // Sections come from the whole document, not from an input, and are keyed 1, 2, 3…
                // in the order the utility returns them.
                List<Section> allSections = SectionUtil.GetAllSections(this.OnPingDocument(), this.InstanceGuid);
                Dictionary<int, Section> sections = new Dictionary<int, Section>();
                int sectionIndex = 1;
                foreach (Section section in allSections)
                {
                    sections.Add(sectionIndex, section);
                    ++sectionIndex;
                }
                int count1 = 1;
                GH_Structure<IGH_Goo> support_tree = new GH_Structure<IGH_Goo>();
                List<Support> supports_rhino = new List<Support>();
                Dictionary<int, Support> supports = new Dictionary<int, Support>();
                // Indices here must match the registration order in RegisterInputParams.
                DA.GetDataTree<IGH_Goo>(0, out members_tree);
                DA.GetDataTree<IGH_Goo>(1, out plate_tree);
                DA.GetDataTree<IGH_Goo>(2, out support_tree);
                DA.GetDataTree<IGH_Goo>(3, out point_load_tree);
                DA.GetDataTree<IGH_Goo>(4, out dist_load_tree);
                DA.GetDataTree<IGH_Goo>(5, out moment_tree);
                DA.GetDataTree<IGH_Goo>(6, out area_load_tree);
                DA.GetDataTree<IGH_Goo>(7, out platePress_tree);
                SelfWeight selfWeightInput = null;
                // GetData returns false when nothing is connected, leaving the self-weight list
                // empty and the model's SelfWeight dictionary empty.
                if (DA.GetData(8, ref selfWeightInput)) selfweight_rhino.Add(selfWeightInput);
                // AllData(true) skips null items across all branches. Each item is cast to the
                // wrapped definition type, and an item of another type throws, which the outer
                // catch rewraps.
                skyPointLoads.AddRange(point_load_tree.AllData(true).Select(goo => (CalvaDorPointLoadDefinition)((GH_ObjectWrapper)goo).Value));


                SkyCivModelObject model = new SkyCivModelObject();
                model.Sections = sections;

                // Branches are flattened in branch order then item order, and that order sets
                // which member is processed first when new node IDs are handed out.
                if (members_tree != null && !members_tree.IsEmpty)
                {
                    for (int i = 0; i < members_tree.Branches.Count; ++i)
                    {
                        List<IGH_Goo> branch = members_tree.Branches[i];
                        for (int j = 0; j < branch.Count; ++j)
                        {
                            IGH_Goo goo = branch[j];
                            Member member = (Member)((GH_ObjectWrapper)goo).Value;
                            members_rhino.Add(member);
                        }
                    }
                }
                count1 = 1;
                int nodeId1 = 0;
                int nodeId2 = 0;
                // Node IDs must exist before plates and loads are resolved, because plates add
                // further nodes after these and point loads and moments look up coordinates in
                // this map.
                foreach (Member member in members_rhino)
                {
                    // A known end reuses its mapped ID. An unknown end is mapped to
                    // startPointIndex, which is also written to the end's Index and to NodeA. For
                    // example, with startPointIndex 4 and both ends new, NodeA = 4, NodeB = 5 and
                    // startPointIndex becomes 6.
                    if (!nodeIndexMap.TryGetValue(member.CoordA, out nodeId1))
                    {
                        if (!nodeIndexMap.ContainsKey(member.CoordA))
                        {
                            nodeIndexMap.Add(member.CoordA, startPointIndex);
                            member.CoordA.Index = startPointIndex;
                            nodes.Add(member.CoordA);
                            member.NodeA = startPointIndex;
                            ++startPointIndex;
                        }
                    }
                    else
                        member.NodeA = nodeId1;
                    // Same rule for the second end. A member whose ends are one shared Node object
                    // gets the same ID for both, since the first end is already mapped by then.
                    if (!nodeIndexMap.TryGetValue(member.CoordB, out nodeId2))
                    {
                        if (!nodeIndexMap.ContainsKey(member.CoordB))
                        {
                            nodeIndexMap.Add(member.CoordB, startPointIndex);
                            member.NodeB = startPointIndex;
                            member.CoordB.Index = startPointIndex;
                            nodes.Add(member.CoordB);
                            ++startPointIndex;
                        }
                    }
                    else
                        member.NodeB = nodeId2;
                    // Members are keyed by their own Index, not a running count. A second member
                    // with the same Index is dropped, though its ends have already been given node
                    // IDs above.
                    if (!members.ContainsKey(member.Index))
                    {
                        ++count1;
                        members.Add(member.Index, member);
                    }
                }
                model.Members = members;
                // Supports, like distributed and area loads below, are stored as given, keyed 1,
                // 2, 3… across all branches in flattened order.
                int supportIndex = 1;
                if (support_tree != null && !support_tree.IsEmpty)
                {
                    for (int i = 0; i < support_tree.Branches.Count; ++i)
                    {
                        List<IGH_Goo> branch = support_tree.Branches[i];
                        for (int j = 0; j < branch.Count; ++j)
                        {
                            IGH_Goo goo = branch[j];
                            Support support = (Support)((GH_ObjectWrapper)goo).Value;
                            supports_rhino.Add(support);
                        }
                    }
                }
                foreach (Support support in supports_rhino)
                {
                    supports.Add(supportIndex, support);
                    ++supportIndex;
                }
                model.Supports = supports;
                // Plates are flattened the same way before their corners are resolved.
                if (plate_tree != null && !plate_tree.IsEmpty)
                {
                    for (int i = 0; i < plate_tree.Branches.Count; ++i)
                    {
                        List<IGH_Goo> branch = plate_tree.Branches[i];
                        for (int j = 0; j < branch.Count; ++j)
                        {
                            IGH_Goo goo = branch[j];
                            Plate plate = (Plate)((GH_ObjectWrapper)goo).Value;
                            plates_rhino.Add(plate);
                        }
                    }
                }
                count1 = 1;
                int nodeS1 = 0;
                int nodeS2 = 0;
                int nodeS3 = 0;
                int nodeS4 = 0;
                StringBuilder stringBuilder = new StringBuilder("");
                // Each plate's corner IDs are resolved against the node list, which by now holds
                // document nodes, member ends and any corners added by earlier plates.
                foreach (Plate plate in plates_rhino)
                {
                    // The builder is reused across plates, so it is cleared so one plate's ID
                    // string does not carry the previous plate's IDs.
                    stringBuilder.Clear();
                    Node[] nodeCoordArr = plate.NodeCoordArr;
                    // A corner no node is known at gets the next startPointIndex, as a member end
                    // does, and a node of that Index is added to the list.
                    foreach (Node corner in nodeCoordArr.Where(c => !nodeIndexMap.ContainsKey(c)))
                    {
                        nodeIndexMap.Add(corner, startPointIndex);
                        nodes.Add(new Node(startPointIndex++, corner.X, corner.Y, corner.Z));
                    }
                    // The first three corners are always read, so a plate with fewer than three
                    // corners throws an index error that the outer catch rewraps.
                    nodeS1 = NodeUtil.GetNodeId(nodes, nodeCoordArr[0]);
                    nodeS2 = NodeUtil.GetNodeId(nodes, nodeCoordArr[1]);
                    nodeS3 = NodeUtil.GetNodeId(nodes, nodeCoordArr[2]);
                    // nodesStr is the IDs joined by commas, for example corners with IDs 4, 5, 6,
                    // 7 give "4,5,6,7".
                    stringBuilder = stringBuilder.Append(nodeS1.ToString()).Append(",").Append(nodeS2.ToString()).Append(",").Append(nodeS3.ToString());
                    // Exactly four corners make a quad plate. Any other length gives a three-node
                    // plate built from the first three corners only.
                    if (nodeCoordArr.Length == 4)
                    {
                        nodeS4 = NodeUtil.GetNodeId(nodes, nodeCoordArr[3]);
                        stringBuilder = stringBuilder.Append(",").Append(nodeS4.ToString());
                        plate.nodes = new int[4]
                        {
              nodeS1,
              nodeS2,
              nodeS3,
              nodeS4
                        };
                    }
                    else
                        plate.nodes = new int[3]
                        {
              nodeS1,
              nodeS2,
              nodeS3
                        };
                    plate.nodesStr = stringBuilder.ToString();
                    // Plates get fresh keys 1, 2, 3… in flattened order, regardless of any index
                    // they carry.
                    plates.Add(count1, plate);
                    ++count1;
                }
                model.Plates = plates;
                int pointLoadIndex = 1;
                int nid = 0;
                // Point loads are rebuilt field by field into PL objects and keyed 1, 2, 3… in
                // order, while the definition's own Index is copied into the PL.
                foreach (CalvaDorPointLoadDefinition loadDefinition in skyPointLoads)
                {
                    PL pointLoad = new PL();
                    pointLoad.Index = loadDefinition.Index;
                    pointLoad.type = loadDefinition.Type;
                    // For "Node" and "NodeCoord" subtypes, the node is found by building a Node
                    // from the load's coordinates and looking it up in the map. A match needs Node
                    // equality to compare coordinates, and with no match TryGetValue leaves 0,
                    // which is stored as the node. Other subtypes copy the definition's Node
                    // number unchanged.
                    if (loadDefinition.SubType == "Node" || loadDefinition.SubType == "NodeCoord")
                    {
                        Node key = new Node(loadDefinition.XPos, loadDefinition.YPos, loadDefinition.ZPos);
                        nodeIndexMap.TryGetValue(key, out nid);
                        pointLoad.Node = nid;
                    }
                    else
                        pointLoad.Node = loadDefinition.Node;
                    pointLoad.Member = loadDefinition.Member;
                    pointLoad.position = loadDefinition.Position;
                    pointLoad.X_mag = loadDefinition.XMag;
                    pointLoad.Y_mag = loadDefinition.YMag;
                    pointLoad.Z_mag = loadDefinition.ZMag;
                    pointLoad.load_group = loadDefinition.LoadGroup;
                    pointLoads.Add(pointLoadIndex, pointLoad);
                    ++pointLoadIndex;
                }
                model.PointLoads = pointLoads;
                // Moments use the same flattening and the same coordinate-to-node lookup as point
                // loads.
                if (moment_tree != null && !moment_tree.IsEmpty)
                {
                    for (int i = 0; i < moment_tree.Branches.Count; ++i)
                    {
                        List<IGH_Goo> branch = moment_tree.Branches[i];
                        for (int j = 0; j < branch.Count; ++j)
                        {
                            IGH_Goo goo = branch[j];
                            CalvaDorMomentDefinition momentDefinition = (CalvaDorMomentDefinition)((GH_ObjectWrapper)goo).Value;
                            skyMoments.Add(momentDefinition);
                        }
                    }
                }
                int momentIndex = 1;
                int nodeId = 0;
                foreach (CalvaDorMomentDefinition momentDefinition in skyMoments)
                {
                    Moment moment = new Moment() { Type = momentDefinition.Type, Index = momentDefinition.Index };
                    // As with point loads, an unmatched coordinate leaves nodeId at 0 and that is
                    // stored, and other subtypes keep the given Node number.
                    if (momentDefinition.SubType == "Node" || momentDefinition.SubType == "NodeCoord")
                    {
                        Node key = new Node(momentDefinition.XPos, momentDefinition.YPos, momentDefinition.ZPos);
                        nodeIndexMap.TryGetValue(key, out nodeId);
                        moment.Node = nodeId;
                    }
                    else
                        moment.Node = momentDefinition.Node;
                    moment.Member = momentDefinition.Member;
                    moment.position = momentDefinition.Position;

                    moment.XMag = momentDefinition.XMag;
                    moment.YMag = momentDefinition.YMag;
                    moment.ZMag = momentDefinition.ZMag;
                    moment.LoadGroup = momentDefinition.LoadGroup;
                    moments.Add(momentIndex, moment);
                    ++momentIndex;
                }
                model.Moments = moments;
                // Distributed loads are taken as given and only keyed 1, 2, 3…; no node resolution
                // is done for them.
                if (dist_load_tree != null && !dist_load_tree.IsEmpty)
                {
                    for (int i = 0; i < dist_load_tree.Branches.Count; ++i)
                    {
                        List<IGH_Goo> branch = dist_load_tree.Branches[i];
                        for (int j = 0; j < branch.Count; ++j)
                        {
                            IGH_Goo goo = branch[j];
                            DL dl = (DL)((GH_ObjectWrapper)goo).Value;
                            distLoads_rhino.Add(dl);
                        }
                    }
                }
                int distLoadIndex = 1;
                foreach (DL dl in distLoads_rhino)
                {
                    distLoads.Add(distLoadIndex, dl);
                    ++distLoadIndex;
                }
                model.DistributedLoads = distLoads;
                int areaLoadIndex = 1;
                // Area loads are stored in a dictionary of dynamic values but are filled only with
                // AreaLoad objects.
                if (area_load_tree != null && !area_load_tree.IsEmpty)
                {
                    for (int i = 0; i < area_load_tree.Branches.Count; ++i)
                    {
                        List<IGH_Goo> branch = area_load_tree.Branches[i];
                        for (int j = 0; j < branch.Count; ++j)
                        {
                            IGH_Goo goo = branch[j];
                            AreaLoad areaLoad = (AreaLoad)((GH_ObjectWrapper)goo).Value;
                            areaLoads_rhino.Add(areaLoad);
                        }
                    }
                }
                foreach (AreaLoad areaLoad in areaLoads_rhino)
                {
                    areaLoads.Add(areaLoadIndex, areaLoad);
                    ++areaLoadIndex;
                }
                model.AreaLoads = areaLoads;
                int platePressureIndex = 1;
                // Plate pressures are keyed while flattening, without a separate list, with keys
                // 1, 2, 3… across branches.
                if (platePress_tree != null && !platePress_tree.IsEmpty)
                {
                    for (int i = 0; i < platePress_tree.Branches.Count; ++i)
                    {
                        List<IGH_Goo> branch = platePress_tree.Branches[i];
                        for (int j = 0; j < branch.Count; ++j)
                        {
                            IGH_Goo goo = branch[j];
                            PlatePressure platePressure = (PlatePressure)((GH_ObjectWrapper)goo).Value;
                            platePress.Add(platePressureIndex, platePressure);
                            ++platePressureIndex;
                        }
                    }
                }
                model.PlatePressures = platePress;
                // With no self weight connected, the loop does nothing and an empty dictionary is
                // set.
                int selfWeightIndex = 1;
                foreach (SelfWeight selfWeight in selfweight_rhino)
                {
                    selfweight.Add(selfWeightIndex, selfWeight);
                    ++selfWeightIndex;
                }
                model.SelfWeight = selfweight;
                // Materials, like sections, come from the whole document and are keyed 1, 2, 3… in
                // returned order.
                List<Material> allMaterials = MaterialUtil.GetAllMaterials(this.OnPingDocument());
                Dictionary<int, Material> materials = new Dictionary<int, Material>();
                int materialIndex = 1;
                foreach (Material material in allMaterials)
                {
                    materials.Add(materialIndex, material);
                    ++materialIndex;
                }
                model.Materials = materials;
                // Load combinations are taken as the utility builds them, with no re-keying here.
                model.LoadCombinations = LCUtil.GetAllLoadCombinations(this.OnPingDocument());
                Dictionary<int, Node> nodesByIndex = new Dictionary<int, Node>();
                // Nodes are keyed by their Index. If two nodes share an Index, the first in list
                // order is kept and later ones are dropped from the model.
                foreach (var item in nodes.Select((value, i) => new { i, value }))
                {
                    var node = item.value;
                    var index = node.Index;
                    if (!nodesByIndex.ContainsKey(index))
                    {
                        nodesByIndex.Add(index, node);
                    }
                }
                model.Nodes = nodesByIndex;
                Settings setting = new Settings();
                // The vertical axis applied in the settings form is used; without applied settings
                // it follows the active view's construction plane. A plane normal
                // of (0,0,1) gives "Z", (0,1,0) gives "Y", and an exact tie in magnitude also
                // gives "Y". This needs an active document with an active view; without one the
                // call throws and the outer catch wraps the error.
                Vector3d zAxis = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane().ZAxis;
                // Compares only the Z and Y parts of the plane normal, so the X part never affects
                // the choice.
                String checkAxis = Math.Abs(zAxis.Z) > Math.Abs(zAxis.Y) ? "Z" : "Y";
                // A stored form whose VerticalAxis is null also falls back to the
                // construction-plane choice through the null-coalescing operator.
                setting.VerticalAxis = ((SettingsFormData)DataStorage.Retrieve("settingsFormData"))?.VerticalAxis ?? checkAxis;
                // Units follow the name of the unit system that SettingsUtil reports for this
                // Grasshopper document.
                setting.Units = new APIUnits(new SettingsUtil().GetUnitSystemObject(this.OnPingDocument()).Name);
                model.Settings = setting;

                // The whole model goes to indented JSON through Newtonsoft's default settings, so
                // property names and nesting follow the model classes' members and attributes.
                string skyCivModelData = Newtonsoft.Json.JsonConvert.SerializeObject(model, Newtonsoft.Json.Formatting.Indented);


                DA.SetData("Model", skyCivModelData);
            }
            catch (Exception ex)
            {
                // Only the message and stack trace are kept, as text, because the original
                // exception is not passed as the inner exception.
                throw new Exception(string.Format("Exception: {0} Trace: {1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// The icon is read from the project's embedded resources each time Grasshopper asks for
        /// it.
        /// </summary>
        protected override Bitmap Icon
        {
            get
            {
                return ZalviVio.Properties.Resources.assemble;
            }
        }

        /// <summary>
        /// Grasshopper identifies the component in saved files by this GUID, so changing it stops
        /// existing definitions from finding the component.
        /// </summary>
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("40302865-4850-4896-8ACC-786F99283DA8");
            }
        }

        /// <summary>
        /// Returns the zero-based position of the first entry equal to the given coordinates, as a
        /// string, or "NotFound". Equality is whatever NodeCoordinates.Equals defines, with no
        /// tolerance applied.
        /// </summary>
        public string getNodeKeyByValue(
          List<NodeCoordinates> nodeList,
          NodeCoordinates nodeCoordValue)
        {
            foreach (var item in nodeList.Select((value, i) => new { i, value }))
            {
                var nodeCoordinates = item.value;
                var key = item.i;
                if (nodeCoordinates.Equals((object)nodeCoordValue))
                    return key.ToString();
            }
            return "NotFound";
        }

        /// <summary>
        /// Returns true on the first point that lies within MathConstants.Tol of the coordinates on
        /// every axis, and false for an empty list or no match.
        /// </summary>
        public bool checkPointForEquality(List<Point3d> list, NodeCoordinates coordinates)
        {
            bool found = false;
            foreach (Point3d point3d in list)
            {
                // Each axis is checked on its own, so this is a box test, not a distance test. For
                // example, with a tolerance of 0.01, offsets of 0.009 on all three axes still
                // match.
                if (Math.Abs(coordinates.x - point3d.X) < MathConstants.Tol && Math.Abs(coordinates.y - point3d.Y) < MathConstants.Tol && Math.Abs(coordinates.z - point3d.Z) < MathConstants.Tol)
                {
                    found = true;
                    return found;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns the zero-based position, as a string, of the first node within MathConstants.Tol
        /// on every axis, or "-1" when none matches or the list is empty.
        /// </summary>
        public string CheckPointForEquality(Point3d point, List<Node> nodeList)
        {
            string str = "-1";
            foreach (var item in nodeList.Select((value, i) => new { i, value }))
            {
                var node = item.value;
                var key = item.i;
                if (Math.Abs(node.X - point.X) < MathConstants.Tol && Math.Abs(node.Y - point.Y) < MathConstants.Tol && Math.Abs(node.Z - point.Z) < MathConstants.Tol)
                {
                    str = key.ToString();
                    break;
                }
            }
            return str;
        }



        /// <summary>
        /// Builds materials from the JSON array returned by MaterialUtil.GetMaterialJson, and shows
        /// a message box and returns an empty list when that call returns null.
        /// </summary>
        public List<Material> GetMaterials()
        {
            string materialFile = MaterialUtil.GetMaterialJson();
            if (materialFile == null)
            {
                MessageBox.Show("materials_metric.json is not found. ");
                return new List<Material>();
            }
            // Null or empty entries are skipped. Each numeric field that is missing or blank
            // becomes 0, and other values are cast to double, which throws on text that is not a
            // number. Name and class become null when missing.
            return JArray.Parse(materialFile)
                .Where(y => y != null && y.HasValues)
                .Select(x => new Material
                {
                    Name = (string)x["name"],
                    Density = (double)(((x["density"] == null ||
                            String.IsNullOrWhiteSpace(x["density"].ToString()))
                            ? 0
                            : x["density"])),
                    Elasticity_modulus =
                        (double)(((x["elasticity_modulus"] == null ||
                            String.IsNullOrWhiteSpace(x["elasticity_modulus"].ToString()))
                            ? 0
                            : x["elasticity_modulus"])),
                    Poissons_ratio =
                        (double)(((x["poissons_ratio"] == null ||
                            String.IsNullOrWhiteSpace(x["poissons_ratio"].ToString()))
                            ? 0
                            : x["poissons_ratio"])),
                    YieldStrength =
                        (double)(((x["yield_strength"] == null ||
                            String.IsNullOrWhiteSpace(x["yield_strength"].ToString()))
                            ? 0
                            : x["yield_strength"])),
                    UltimateStrength =
                        (double)(((x["ultimate_strength"] == null ||
                            String.IsNullOrWhiteSpace(x["ultimate_strength"].ToString()))
                            ? 0
                            : x["ultimate_strength"])),
                    Class =
                        (string)x["class"]
                }).ToList();
        }

        /// <summary>
        /// Saves, per input kind, how many inputs have names containing that kind's pattern, so
        /// Read can re-create the extra inputs before the base class restores the rest.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            GH_IO.Serialization.GH_LooseChunk chunk = new GH_IO.Serialization.GH_LooseChunk(nameof(SkyCivAssemble));
            chunk.SetGuid("OriginId", InstanceGuid);

            // Counts work by substring, so the fixed inputs count too. With only the nine default
            // inputs, beamCount is 0, since the first input is named "Members", and each of the
            // other six counts is 1.
            int beamCount = Params.Input.Count(param => param.Name.Contains("Beam"));
            int supportCount = Params.Input.Count(param => param.Name.Contains("Support"));
            int pointLoadsCount = Params.Input.Count(param => param.Name.Contains("PointLoads"));
            int distLoadsCount = Params.Input.Count(param => param.Name.Contains("DistLoads"));
            // "Plates" and "PlatePressures" both contain "Plate", so pressure inputs are excluded
            // here to keep them out of the plate count.
            int plateCount = Params.Input.Count(param => param.Name.Contains("Plate") && !param.Name.Contains("PlatePressure"));
            int platePressureCount = Params.Input.Count(param => param.Name.Contains("PlatePressure"));
            int selfWeightCount = Params.Input.Count(param => param.Name.Contains("SelfWeight"));

            chunk.SetInt32("beamCount", beamCount);
            chunk.SetInt32("supportCount", supportCount);
            chunk.SetInt32("pointLoadsCount", pointLoadsCount);        
            chunk.SetInt32("distLoadsCount", distLoadsCount);
            chunk.SetInt32("plateCount", plateCount);
            chunk.SetInt32("platePressureCount", platePressureCount);
            chunk.SetInt32("selfWeightCount", selfWeightCount);


            // The same counts go straight onto the writer, and these are the keys Read looks for.
            writer.SetInt32("beamCount", beamCount);
            writer.SetInt32("supportCount", supportCount);
            writer.SetInt32("pointLoadsCount", pointLoadsCount);
            writer.SetInt32("distLoadsCount", distLoadsCount);
            writer.SetInt32("plateCount", plateCount);
            writer.SetInt32("platePressureCount", platePressureCount);
            writer.SetInt32("selfWeightCount", selfWeightCount);


            // The base call then saves the component and its parameters as usual.
            return base.Write(writer);
        }

        /// <summary>
        /// Adds inputs named with the kind and a number before base.Read runs, so they are in place
        /// when the base restores the component's parameters. Missing keys leave a kind unchanged.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            int beamCount = 0;
            int supportCount = 0;
            int pointLoadsCount = 0;
            int distLoadsCount = 0;
            int plateCount = 0;
            int selfWeightCount = 0;
            int  platePressureCount = 0;

            if (reader.ItemExists("beamCount"))
            {
                beamCount = reader.GetInt32("beamCount");
                // Numbering starts at 2 because the count includes the first input of that kind. A
                // saved supportCount of 3 adds Support2 and Support3, and a count of 0 or 1 adds
                // nothing.
                for (int i = 2; i <= beamCount; ++i)
                {
                    // Each added input is optional, so an unconnected one does not stop the solve.
                    // Access is list for Beam, PlatePressure and SelfWeight inputs and item for
                    // the others.
                    var param = new Grasshopper.Kernel.Parameters.Param_GenericObject() { Optional = true };
                    param.Name = $"Beam{i}";
                    param.NickName = $"Beam{i}";
                    param.Access = GH_ParamAccess.list;
                    Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("supportCount"))
            {
                supportCount = reader.GetInt32("supportCount");
                for (int i = 2; i <= supportCount; ++i)
                {
                    var param = new Grasshopper.Kernel.Parameters.Param_GenericObject() { Optional = true };
                    param.Name = $"Support{i}";
                    param.NickName = $"Support{i}";
                    param.Access = GH_ParamAccess.item;
                    Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("pointLoadsCount"))
            {
                pointLoadsCount = reader.GetInt32("pointLoadsCount");
                for (int i = 2; i <= pointLoadsCount; ++i)
                {
                    var param = new Grasshopper.Kernel.Parameters.Param_GenericObject() { Optional = true };
                    param.Name = $"PointLoads{i}";
                    param.NickName = $"PointLoads{i}";
                    param.Access = GH_ParamAccess.item;
                    Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("distLoadsCount"))
            {
                distLoadsCount = reader.GetInt32("distLoadsCount");
                for (int i = 2; i <= distLoadsCount; ++i)
                {
                    var param = new Grasshopper.Kernel.Parameters.Param_GenericObject() { Optional = true };
                    param.Name = $"DistLoads{i}";
                    param.NickName = $"DistLoads{i}";
                    param.Access = GH_ParamAccess.item;
                    Params.RegisterInputParam(param);
                }
            }


            if (reader.ItemExists("plateCount"))
            {
                plateCount = reader.GetInt32("plateCount");
                for (int i = 2; i <= plateCount; ++i)
                {
                    var param = new Grasshopper.Kernel.Parameters.Param_GenericObject() { Optional = true };
                    param.Name = $"Plate{i}";
                    param.NickName = $"Plate{i}";
                    param.Access = GH_ParamAccess.item;
                    Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("platePressureCount"))
            {
                platePressureCount = reader.GetInt32("platePressureCount");
                for (int i = 2; i <= platePressureCount; ++i)
                {
                    var param = new Grasshopper.Kernel.Parameters.Param_GenericObject() { Optional = true };
                    param.Name = $"PlatePressure{i}";
                    param.NickName = $"PlatePressure{i}";
                    param.Access = GH_ParamAccess.list;
                    Params.RegisterInputParam(param);
                }
            }

            if (reader.ItemExists("selfWeightCount"))
            {
                selfWeightCount = reader.GetInt32("selfWeightCount");
                for (int i = 2; i <= selfWeightCount; ++i)
                {
                    var param = new Grasshopper.Kernel.Parameters.Param_GenericObject() { Optional = true };
                    param.Name = $"SelfWeight{i}";
                    param.NickName = $"SelfWeight{i}";
                    param.Access = GH_ParamAccess.list;
                    Params.RegisterInputParam(param);
                }
            }
            // Added inputs follow the nine fixed ones in the order beams, supports, point loads,
            // distributed loads, plates, plate pressures, self weights, and the saved file's
            // parameter order has to match this.
            return base.Read(reader);
        }
    }
}
