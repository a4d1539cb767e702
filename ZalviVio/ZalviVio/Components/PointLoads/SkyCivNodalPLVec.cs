/*
 * Turns a list of nodes and a matching list of force vectors into nodal point-load definitions for
 * the Grasshopper canvas. SolveInstance reads the node, vector and load-group inputs. It decides
 * from the first node item whether the nodes come as integer ids or as coordinates, then builds
 * one load per index. Loads are numbered from 1 in input order. When a node, matched by id or by
 * exact coordinates, already has a load, the later load is dropped, so the first one wins. The
 * resulting list goes to the single output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZalviVio.CalvaDor;
using ZalviVio.Util;
using Rhino.Geometry;
using ZalviVio.Components.Loads;
using CalvaDor.Models;

namespace ZalviVio.Components.PointLoads
{
    /// <summary>
    /// A Grasshopper load component whose load-group defaults and item count come from
    /// BaseLoadComponent through ProcessListForDefaults and IdCount.
    /// </summary>
    public class SkyCivNodalPLVec : BaseLoadComponent
    {
        public SkyCivNodalPLVec()
            : base("SkyCivNodalPLVec", "NodalPointLoads_Vec", 
                  "Component for creating nodal point loads by specifying x,y,z magnitudes via vector.",
                "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Node Id/List", "N", "List of Node Ids", GH_ParamAccess.list);
            pManager.AddVectorParameter("Force Vector", "Fv", "Force Vector Magnitude", GH_ParamAccess.list);
            pManager.AddGenericParameter(ZalviVio.Constants.ParamNameConstants.LOAD_GROUPS, "LG", "The load group(s) to which this load belongs.", GH_ParamAccess.list);
            // Only the load groups may be left unconnected; the node and vector inputs stay
            // required.
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(ZalviVio.Constants.ParamNameConstants.POINT_LOAD, "NPL", "Nodal Point Load object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<object> nodes = new List<object>();
            List<Vector3d> forceVector = new List<Vector3d>();
            string pointType = "";

            if (!DA.GetDataList(0, nodes)) return;
            // Grasshopper hands the items over as goo; their values decide the kind of input.
            nodes = nodes.Select(goo => ((dynamic)goo).Value).ToList<object>();
            // The return value is ignored, and the loop below builds loads only when forceVector
            // is non-empty after ProcessVecListForDefaults.
            DA.GetDataList(1, forceVector);
            var loadGroup = new List<string>();
            DA.GetDataList(2, loadGroup);

            // Handle Input List, NodeIDs or Node Coords
            List<int> nodeIds = null;
            List<Node> nodeCoords = null;

            // The exact runtime type of the first item alone picks the branch, and each loop casts
            // every item to that type, so the list must be uniform. If the first item matches none
            // of these types, both lists stay null, IdCount becomes 0 and the output is empty.
            if (nodes[0].GetType() == typeof(int))
            {
                pointType = "NodeId";
                nodeIds = new List<int>();
                foreach (var node in nodes)
                {
                    nodeIds.Add((int)node);
                }
            }
            else if (nodes[0].GetType() == typeof(Point3d))
            {
                pointType = "NodeCoord";
                nodeCoords = new List<Node>();
                foreach (Point3d pt in nodes)
                {
                    var nodeCoord = new Node(pt.X, pt.Y, pt.Z);
                    nodeCoords.Add(nodeCoord);
                }
            }
            else if (nodes[0].GetType() == typeof(Node))
            {
                pointType = "Node";
                nodeCoords = new List<Node>();
                foreach (Node pt in nodes)
                {
                    nodeCoords.Add(pt);
                }
            }
            else if (nodes[0].GetType() == typeof(GH_Point))
            {
                pointType = "NodeCoord";
                nodeCoords = new List<Node>();
                foreach (GH_Point pt in nodes)
                {
                    var nodeCoord = new Node(pt.Value.X, pt.Value.Y, pt.Value.Z);
                    nodeCoords.Add(nodeCoord);
                }
            }

            // IdCount bounds the loop below, which indexes forceVector and loadGroup with the same
            // i, so those lists need at least as many entries as there are nodes.
            IdCount = nodeIds != null ? nodeIds.Count :
                nodeCoords != null ? nodeCoords.Count : 0;

            // Process list for defaults
            ProcessListForDefaults(loadGroup, "LG");
            forceVector = ProcessVecListForDefaults(forceVector);

            List<CalvaDorPointLoadDefinition> pointLoads = new List<CalvaDorPointLoadDefinition>();
            // This starts at 0 because the list is still empty, and the pre-increment makes the
            // first id 1. Dropped duplicates still use up an id: node ids 3, 5, 3 give loads 1 and
            // 2, and id 3 is never output.
            int pointLoadId = pointLoads.Count; // Initial index

            List<Node> modelNodes = NodeUtil.GetAllNodes(this.OnPingDocument(), this.InstanceGuid.ToString());

            for (int i = 0; i < IdCount; i++)
            {
                if (forceVector.Count > 0)
                {
                    if (pointType == "NodeId")
                    {
                        var pointLoad = new CalvaDorPointLoadDefinition(
                            ++pointLoadId,
                            "n",
                            nodeIds[i],
                            forceVector[i].X,
                            forceVector[i].Y,
                            forceVector[i].Z,
                            loadGroup[i]
                        );
                        pointLoad.SubType = pointType;

                        // Keeps the first load for each node id; a later load on the same node is
                        // discarded rather than merged with it or replacing it.
                        var pointLoadsInList = pointLoads.Where(pl => pl.Node == pointLoad.Node).ToList();
                        if (pointLoadsInList.Count == 0)
                        {
                            pointLoads.Add(pointLoad);
                        }
                    }
                    else if (pointType == "NodeCoord" || pointType == "Node")
                    {
                        // uses localized Node not necessarily in the model
                        var pointLoad = new CalvaDorPointLoadDefinition(
                            ++pointLoadId,
                            "n",
                            nodeCoords[i].X,
                            nodeCoords[i].Y,
                            nodeCoords[i].Z,
                            forceVector[i].X,
                            forceVector[i].Y,
                            forceVector[i].Z,
                            loadGroup[i]

                        );
                        pointLoad.SubType = pointType;

                        // For coordinate input, the duplicate check compares the coordinates.
                        var pointLoadsInList = pointLoads.Where(pl => pl.XPos == pointLoad.XPos && pl.YPos == pointLoad.YPos && pl.ZPos == pointLoad.ZPos).ToList();
                        // Coordinates are compared with exact double equality, so nodes at (1, 0,
                        // 0) and (1.0000001, 0, 0) get two separate loads.
                        if (pointLoadsInList.Count == 0)
                        {
                            pointLoads.Add(pointLoad);
                        }

                    }
                }
            }

            DA.SetDataList(0, pointLoads);
        }

        protected override System.Drawing.Bitmap Icon => ZalviVio.Properties.Resources.nodal_load;

        /// <summary>
        /// Write, Read and ExpireSolution only delegate to the base class, so the component adds no
        /// stored state of its own.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so changing
            // it stops existing files from finding the component.
            get { return new Guid("2E803195-0398-42A5-9B3E-74D681E470E6"); }
        }

        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }
    }
}
