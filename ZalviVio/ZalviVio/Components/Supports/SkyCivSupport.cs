/*
 * Turns a type choice, a list of node references and a restraint into a list of Support objects.
 * Node references may be comma-separated id text, numbers, points, nodes or lines. Geometric
 * references are matched to the model's nodes by exact coordinates, and unmatched coordinates get
 * new node ids added to the same node list so later inputs reuse them. The restraint may be a code
 * string or a CalvaDorRestraintObject from SkyCivRestraints, whose stiffness value is spread onto
 * the code's 'S' positions. Each wrapped input then yields either one support per node id or one
 * line support listing all its ids.
 */
using Constants;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZalviVio.CalvaDor;
using ZalviVio.Util;

namespace ZalviVio.Components.Supports
{
    public class SkyCivSupport : BaseComponent
    {

        /// <summary>
        /// Pairs each type option with the lowercase string that the switch in SolveInstance
        /// assigns to supportType.
        /// </summary>
        public static readonly Dictionary<string, string> SupportTypeDict = new Dictionary<string, string>
        {
            { "Node", "node" },
            { "Line", "line" }
        };

        public SkyCivSupport()
          : base("SkyCivSupport", "Support6/BoundaryConditions", "Component for creating Support/Boundary Conditions.", "SkyCiv", IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Type", "T", "Support to be applied on Node/Line.", GH_ParamAccess.item);
            pManager.AddGenericParameter("List Node Ids/Point/Node/Line", "N", "List of Node Ids/Points/Nodes to which the support needs to be added.For Line type of supports, Line input is needed. For Node type of supports, you can provide list of Node Ids/Points/Nodes.", GH_ParamAccess.list);
            pManager.AddGenericParameter("Restraint", "R", "Restraint object or Restraint code in string form.", GH_ParamAccess.item);
            // The registered default is BBBBBB, and the value is passed unchecked into each
            // support's DirectionCode.
            pManager.AddTextParameter("Direction", "D", "Support can restrain movement in both axes or one axes.This is 6 character code i.e. BBBNPP. B=Both Axes,P = Positive Axis,N=Negative Axis.", GH_ParamAccess.item, "BBBBBB");
            // Only the restraint input is optional. When it is unwired the code stays empty and
            // all stiffness values stay 0.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "S", "Support Object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_ObjectWrapper type = new GH_ObjectWrapper();
            // The type input is required, and without it the solve stops before any output is set.
            if (!DA.GetData(0, ref type)) return;

            // Supplies the Node and Line options to CustomValueLists for input 0 on every solve.
            string[] typeList = { "Node", "Line" };
            CustomValueLists("Type", "T", 0, typeList);

            List<GH_ObjectWrapper> allNodeObject = new List<GH_ObjectWrapper>();
            DA.GetDataList(1, allNodeObject);

            GH_ObjectWrapper restraint = new GH_ObjectWrapper();
            String restraintCode = "";
            // Holds six entries, one per DOF in code order, and stays all zeros unless a
            // CalvaDorRestraintObject supplies stiffness.
            double[] stiffness = new double[6];
            DA.GetData(2, ref restraint);

            String direction = null;
            DA.GetData(3, ref direction);

            //By default it is set to node load type i.e. Load on Node.
            String supportType = "node";
            if (type != null)
            {
                Type loadType = type.Value.GetType();

                // Only a GH_String value can switch the type. Its text must be exactly Node or
                // Line, otherwise the node default is kept.
                if (loadType == typeof(GH_String))
                {
                    String typeName = ((GH_String)type.Value).ToString();
                    if (typeName != null && typeName != "")
                    {
                        switch (typeName)
                        {
                            case "Node":
                                supportType = "node";
                                break;
                            case "Line":
                                supportType = "line";
                                break;
                        }
                    }
                }

            }

            // This is the node list that points, nodes and line ends are matched against, and new
            // nodes created during this solve are added to it.
            List<Node> allNodes = NodeUtil.GetAllNodes(OnPingDocument());

            List<Support> allSupports = new List<Support>();
            if ((restraint != null) && (restraint.Value != null))
            {
                Type restraintType = restraint.Value.GetType();
                if (restraintType == typeof(GH_String))
                {
                    // A text restraint is used directly as the code and carries no stiffness.
                    restraintCode = ((GH_String)restraint.Value).ToString();
                }
                else if (restraintType == typeof(CalvaDorRestraintObject))
                {
                    // PadRight(6) makes a code shorter than six characters still give six entries.
                    // For example, code FFSRRR with StiffnessVal 250 gives stiffness [0, 0, 250,
                    // 0, 0, 0]. Only the first six entries are read when supports are built.
                    CalvaDorRestraintObject skyCivRestraintObject = (CalvaDorRestraintObject)restraint.Value;
                    restraintCode = skyCivRestraintObject.RestraintCode;
                    // Each spring ('S') position carries the stiffness in its own tx..rz field.
                    stiffness = restraintCode.PadRight(6).Select(c => c == 'S' ? skyCivRestraintObject.StiffnessVal : 0).ToArray();
                }
            }

            if (allNodeObject != null)
            {
                foreach (GH_ObjectWrapper wNode in allNodeObject)
                {
                    // Ids are collected separately for each wrapped input, so each input item
                    // produces its own supports and duplicates across items are not merged.
                    List<int> allNodeIds = new List<int>();

                    Type tNode = wNode.Value.GetType();
                    if (tNode == typeof(GH_String))
                    {
                        String sNode = ((GH_String)wNode.Value).ToString();
                        if (sNode != null)
                        {
                            // Text like "3,7,3" gives ids 3 and 7. Empty pieces, such as one left
                            // by a trailing comma, are skipped, and each remaining piece must
                            // parse as an integer.
                            String[] sNodeArr = sNode.Split(',');
                            foreach (string s in sNodeArr)
                            {
                                if ((s != null) && (s != ""))
                                {
                                    if (!allNodeIds.Contains(Int32.Parse(s)))
                                    {
                                        allNodeIds.Add(Int32.Parse(s));
                                    }
                                }
                            }
                        }
                    }
                    else if (tNode == typeof(GH_Number))
                    {
                        // The cast truncates toward zero, so 4.9 becomes node 4.
                        int node = (int)((GH_Number)wNode.Value).Value;
                        if (!allNodeIds.Contains(node))
                        {
                            allNodeIds.Add(node);
                        }
                    }
                    else if (tNode == typeof(GH_Point))
                    {
                        GH_Point gNode = (GH_Point)wNode.Value;
                        Point3d point = gNode.Value;

                        // Matching uses exact double equality, so a point that differs by any
                        // rounding amount gets a new node instead of the existing one. All nodes
                        // at the same coordinates are collected.
                        List<Node> node = allNodes.Where(n => n.X == point.X && n.Y == point.Y && n.Z == point.Z).ToList();
                        if (node != null && node.Count > 0)
                        {
                            allNodeIds.AddRange(node.Select(en => en.Index).ToList());
                        }
                        else
                        {
                            // The new id is the list count plus one. With 12 known nodes the new
                            // node gets id 13, and adding it to allNodes lets a later input at the
                            // same spot reuse id 13.
                            var newId = allNodes.Count;
                            Node newNode = new Node(newId + 1, point.X, point.Y, point.Z);
                            allNodes.Add(newNode);
                            allNodeIds.Add(newNode.Index);
                        }

                        // Removes repeats when several existing nodes share the coordinates.
                        allNodeIds = allNodeIds.Distinct().ToList<int>();
                    }
                    else if (tNode == typeof(Point3d))
                    {
                        Point3d node = (Point3d)wNode.Value;
                        List<Node> nodes = allNodes.Where(n => n.X == node.X && n.Y == node.Y && n.Z == node.Z).ToList();
                        if (nodes != null && nodes.Count > 0)
                        {
                            allNodeIds.AddRange(nodes.Select(en => en.Index).ToList());
                        }
                        else
                        {
                            var newId = allNodes.Count;
                            Node newNode = new Node(newId + 1, node.X, node.Y, node.Z);
                            allNodes.Add(newNode);
                            allNodeIds.Add(newNode.Index);
                        }

                        allNodeIds = allNodeIds.Distinct().ToList<int>();
                    }
                    else if (tNode == typeof(Node))
                    {
                        // A Node input is matched by its coordinates rather than its own index, so
                        // the ids used come from allNodes.
                        Node node = (Node)wNode.Value;
                        List<Node> nodes = allNodes.Where(n => n.X == node.X && n.Y == node.Y && n.Z == node.Z).ToList();
                        if (nodes != null && nodes.Count > 0)
                        {
                            allNodeIds.AddRange(nodes.Select(en => en.Index).ToList());
                        }
                        else
                        {
                            var newId = allNodes.Count;
                            Node newNode = new Node(newId + 1, node.X, node.Y, node.Z);
                            allNodes.Add(newNode);
                            allNodeIds.Add(newNode.Index);
                        }

                        allNodeIds = allNodeIds.Distinct().ToList<int>();
                    }
                    else if (tNode == typeof(GH_Line))
                    {
                        // Both ends are resolved the same way as points, start first. With 12
                        // known nodes, a line from existing node 2 to a new point yields ids 2 and
                        // 13.
                        GH_Line gNode = (GH_Line)wNode.Value;
                        Line line = gNode.Value;
                        Point3d startingPoint = line.From;
                        Point3d endPoint = line.To;

                        List<Node> nodes;

                        nodes = allNodes.Where(n => n.X == startingPoint.X && n.Y == startingPoint.Y && n.Z == startingPoint.Z).ToList();
                        if (nodes != null && nodes.Count > 0)
                        {
                            allNodeIds.AddRange(nodes.Select(en => en.Index).ToList());
                        }
                        else
                        {
                            var newId = allNodes.Count;
                            Node newNode = new Node(newId + 1, startingPoint.X, startingPoint.Y, startingPoint.Z);
                            allNodes.Add(newNode);
                            allNodeIds.Add(newNode.Index);
                        }

                        // This runs after the start point may have been added, so a zero-length
                        // line resolves both ends to the same node, which Distinct then collapses.
                        nodes = allNodes.Where(n => n.X == endPoint.X && n.Y == endPoint.Y && n.Z == endPoint.Z).ToList();
                        if (nodes != null && nodes.Count > 0)
                        {
                            allNodeIds.AddRange(nodes.Select(en => en.Index).ToList());
                        }
                        else
                        {
                            var newId = allNodes.Count;
                            Node newNode = new Node(newId + 1, endPoint.X, endPoint.Y, endPoint.Z);
                            allNodes.Add(newNode);
                            allNodeIds.Add(newNode.Index);
                        }
                        allNodeIds = allNodeIds.Distinct().ToList<int>();
                    }

                    // supportType stays "node" for any type value other than the text "Line",
                    // including non-text inputs.
                    if (supportType == "node")
                    {
                        foreach (int nodeId in allNodeIds)
                        {
                            // Creates one support per resolved id, each sharing the same code,
                            // stiffness and direction. The id goes to both the constructor and the
                            // Node property.
                            Support support = new Support(0, nodeId, restraintCode, stiffness[0], stiffness[1], stiffness[2], stiffness[3], stiffness[4], stiffness[5]);
                            support.Node = nodeId;
                            support.Type = "node";
                            support.RestraintCode = restraintCode;
                            support.DirectionCode = direction;

                            allSupports.Add(support);
                        }
                    }
                    else if (supportType == "line")
                    {
                        // Creates a single support for the whole input with no Node set, and its
                        // ids are joined into the Nodes text, e.g. "2,13". For a Line input this
                        // holds the two end nodes, and for other inputs all their ids.
                        Support support = new Support(0, 0, restraintCode, stiffness[0], stiffness[1], stiffness[2], stiffness[3], stiffness[4], stiffness[5]);
                            support.Type = "line";
                            support.RestraintCode = restraintCode;
                            support.DirectionCode = direction;
                            support.Nodes = String.Join(",", allNodeIds);

                            allSupports.Add(support);
                    }
                }
            }

            // Supports from all inputs are emitted in input order, and an empty node list gives an
            // empty output.
            DA.SetDataList(0, allSupports);

        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.fixed_supp;

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("FB8813BF-6A31-4375-91A1-A79CB7F97834"); }
        }
        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }
    }
}
