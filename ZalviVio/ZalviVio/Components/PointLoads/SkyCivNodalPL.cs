/*
 * Builds nodal point loads from a list of nodes and separate X, Y and Z magnitudes, for use as the
 * output of a Grasshopper component. The nodes may be integer ids, Rhino points, Grasshopper
 * points or model Node objects. The runtime type of the first node item picks one reading for the
 * whole list. IdCount, an inherited member, is set from the node count before the magnitude and
 * group lists go through the inherited ProcessListForDefaults. Loads are numbered from one, and a
 * later load on a node id or coordinate that already has a load is dropped.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Rhino.Geometry;
using ZalviVio.Constants;
using GH_IO;
using ZalviVio.CalvaDor;
using CalvaDor.Models;
using ZalviVio.Components.Loads;

namespace ZalviVio.Components.PointLoads
{
    /// <summary>
    /// Relies on BaseLoadComponent for IdCount and ProcessListForDefaults.
    /// </summary>
    public class SkyCivNodalPL : BaseLoadComponent
    {
        public SkyCivNodalPL()
            : base("SkyCivNodalPL", "NodalPL/NodalPointLoad",
                "Component for creating nodal point loads by specifying x,y,z magnitudes separately.",
                "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Items of several kinds are accepted, but only the type of item 0 is checked when the
            // list is read.
            pManager.AddGenericParameter("Node Id/List", "N", "List of Node Ids or List of Node(s), GH_Point, Point3d.", GH_ParamAccess.list); //0
            pManager.AddNumberParameter("X", "X", "X Magnitude", GH_ParamAccess.list); //1
            // Each axis is optional on its own; the solve reports an error only when X, Y and Z
            // are all empty.
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Y", "Y", "Y Magnitude", GH_ParamAccess.list); //2
            pManager[2].Optional = true;
            pManager.AddNumberParameter("Z", "Z", "Z Magnitude", GH_ParamAccess.list); //3
            pManager[3].Optional = true;
            pManager.AddGenericParameter(ParamNameConstants.LOAD_GROUPS, "LG", "The load group(s) to which this load belongs.", GH_ParamAccess.list); //4
            pManager[4].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(ParamNameConstants.POINT_LOAD, "PL", "Point Load object", GH_ParamAccess.list); //0
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            //Input
            List<dynamic> nodeObject = new List<dynamic>();
            List<double> x = new List<double>();
            List<double> y = new List<double>();
            List<double> z = new List<double>();
            List<string> loadGroup = new List<string>();

            string nodeInputType = "";

            // With no node data the solve stops before any output is set.
            if (!DA.GetDataList(0, nodeObject)) { return; }
            // Grasshopper hands the items over as goo; their values decide the kind of input.
            nodeObject = nodeObject.Select(goo => goo.Value).ToList();
            DA.GetDataList(1, x);
            DA.GetDataList(2, y);
            DA.GetDataList(3, z);
            DA.GetDataList(4, loadGroup);


            // If this error is raised, the output is not set for this solve.
            if (x.Count == 0 && y.Count == 0 && z.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one of the magnitude needs to be specified.");
            }
            else
            { 
                List<int> nodeIds = null;
                List<global::CalvaDor.Models.Node> nodeCoordinates = null;

                // A type that matches no branch leaves both lists null, so IdCount becomes 0 and
                // an empty load list is output.
                Type nodeType = nodeObject[0].GetType();

                if (nodeType == typeof(int))
                { //Write list of nodeIds
                    nodeInputType = "NodeId";
                    nodeIds = new List<int>();
                    foreach (dynamic nodeId in nodeObject)
                    {
                        nodeIds.Add(nodeId);
                    }
                }
                else if (nodeType == typeof(Rhino.Geometry.Point3d))
                {
                    nodeInputType = "NodeCoord";
                    nodeCoordinates = new List<global::CalvaDor.Models.Node>();

                    foreach (dynamic node in nodeObject)
                    {
                        // The point's coordinates are copied into a new Node, so coordinate and
                        // Node inputs share one constructor below.
                        nodeCoordinates.Add(new Node(node.X, node.Y, node.Z));
                    }
                }
                else if (nodeType == typeof(Grasshopper.Kernel.Types.GH_Point))
                {
                    nodeInputType = "NodeCoord";
                    nodeCoordinates = new List<global::CalvaDor.Models.Node>();

                    foreach (dynamic node in nodeObject)
                    {
                        // Grasshopper points are read through Value; they get the same "NodeCoord"
                        // subtype as Rhino points.
                        nodeCoordinates.Add(new Node(node.Value.X, node.Value.Y, node.Value.Z));
                    }
                }
                else if (nodeType == typeof(global::CalvaDor.Models.Node))
                {
                    nodeInputType = "Node";
                    nodeCoordinates = new List<global::CalvaDor.Models.Node>();

                    foreach (dynamic node in nodeObject)
                    {
                        // Node objects are used as given and are tagged "Node" rather than
                        // "NodeCoord".
                        nodeCoordinates.Add(node);
                    }
                }


                // This is the number of loads the loop below tries to build.
                IdCount = nodeIds != null ? nodeIds.Count : (nodeCoordinates != null ? nodeCoordinates.Count : 0);

                // Default handling
                x = ProcessListForDefaults(x, 0d);
                y = ProcessListForDefaults(y, 0d);
                z = ProcessListForDefaults(z, 0d);

                // An empty string is the group value used when no load group is supplied.
                loadGroup = ProcessListForDefaults(loadGroup, "");

                List<CalvaDorPointLoadDefinition> pointLoads = new List<CalvaDorPointLoadDefinition>();
                // The list is empty here, so loadId is 0 and the first load gets id 1.
                int loadId = pointLoads.Count;
                
                for (int i = 0; i < IdCount; i++)
                {
                    if (nodeInputType == "NodeId")
                    {
                        // The id increments even when the load is then discarded, so nodes 5, 5, 7
                        // give loads with ids 1 and 3.
                        CalvaDorPointLoadDefinition pointLoad = new CalvaDorPointLoadDefinition(++loadId, "n", nodeIds[i], x[i], y[i], z[i], loadGroup[i]);
                        pointLoad.SubType = nodeInputType;
                        // Only the first load for a node id is kept, together with its magnitudes.
                        var containFilter = pointLoads.Where(pl => pl.Node == pointLoad.Node).ToList();
                        if (containFilter.Count == 0)
                        {
                            pointLoads.Add(pointLoad);
                        }
                    }
                    else if (nodeInputType == "NodeCoord")
                    {
                        CalvaDorPointLoadDefinition pointLoad = new CalvaDorPointLoadDefinition(++loadId, "n", nodeCoordinates[i].X, nodeCoordinates[i].Y, nodeCoordinates[i].Z, x[i], y[i], z[i], loadGroup[i]);
                        pointLoad.SubType = nodeInputType;
                        // Coordinates are compared with exact double equality, so points that
                        // differ by any tiny amount both get a load.
                        var containFilter = pointLoads.Where(pl => pl.XPos == pointLoad.XPos && pl.YPos == pointLoad.YPos && pl.ZPos == pointLoad.ZPos).ToList();
                        if (containFilter.Count == 0)
                        {
                            pointLoads.Add(pointLoad);
                        }
                    }
                    else if (nodeInputType == "Node")
                    {
                        CalvaDorPointLoadDefinition pointLoad = new CalvaDorPointLoadDefinition(++loadId, "n", nodeCoordinates[i].X, nodeCoordinates[i].Y, nodeCoordinates[i].Z, x[i], y[i], z[i], loadGroup[i]);
                        pointLoad.SubType = nodeInputType;
                        // Node inputs are deduplicated by position, not by the Node object itself.
                        var containFilter = pointLoads.Where(pl => pl.XPos == pointLoad.XPos && pl.YPos == pointLoad.YPos && pl.ZPos == pointLoad.ZPos).ToList();
                        if (containFilter.Count == 0)
                        {
                            pointLoads.Add(pointLoad);
                        }
                    }
                }

                // The output holds only the loads that survived deduplication, in input order.
                DA.SetDataList(0, pointLoads);
            }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.nodal_load;

        public override bool Write(GH_IWriter writer)
        {
            
            // Nothing beyond the base component's state is written.
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // Nothing beyond the base component's state is read.
            return base.Read(reader);
        }

        public override void ExpireSolution(bool recompute)
        {
            // Adds nothing to the base expiry.
            base.ExpireSolution(recompute);
        }


        public override Guid ComponentGuid
        {
            // Grasshopper uses this GUID to identify the component in saved definitions, so it
            // must stay fixed.
            get { return new Guid("D7D4AB95-03DC-411B-AE3E-8968F607F607"); }
        }
    }
}
