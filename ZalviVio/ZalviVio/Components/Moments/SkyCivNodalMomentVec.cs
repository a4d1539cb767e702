/*
 * Turns a list of nodes, given as integer ids, points or Node objects, plus moment vectors and
 * optional load groups, into CalvaDorMomentDefinition objects for the Grasshopper output.
 * SolveInstance reads the three inputs and picks one input kind from the first node item. It fills
 * either nodeIds or nodeList and sets IdCount from whichever list was built. The vector and group
 * lists go through the default-processing helpers, then a loop pairs them index by index with the
 * nodes. Only the first moment per node id or per exact coordinate triple is kept.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviVio.CalvaDor;
using ZalviVio.Properties;
using CalvaDor.Models;
using ZalviVio.Components.Moments;
using Constants;

namespace ZalviVio.Components.Moments
{
    public class SkyCivNodalMomentVec : BaseComponent
    {

        public SkyCivNodalMomentVec()
          : base("SkyCivNodalMomentVec", "NodalMoment_Vec",
              "Component for creating nodal moments by specifying x,y,z magnitudes via vector.",
              "SkyCiv", global::Constants.IconConstants.MOMENTS_SUBCATEGORY_NAME)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(ParameterConstants.NodeParam.NAME, ParameterConstants.NodeParam.NICKNAME, ParameterConstants.NodeParam.DESCRIPTION, GH_ParamAccess.list);
            pManager.AddVectorParameter(ParameterConstants.MomentVectorParam.NAME, ParameterConstants.MomentVectorParam.NICKNAME, ParameterConstants.MomentVectorParam.DESCRIPTION, GH_ParamAccess.list);
            pManager.AddGenericParameter(ParameterConstants.LoadGroupParam.NAME, ParameterConstants.LoadGroupParam.NICKNAME, ParameterConstants.LoadGroupParam.DESCRIPTION, GH_ParamAccess.list);

            // The load group input may be left unconnected; an empty list then goes to
            // ProcessListForDefaults with "LG".
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Nodal Moment", "NM", "Nodal moment object.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<dynamic> nodalIds = new List<dynamic>();
            List<Vector3d> nodalMoments = new List<Vector3d>();
            string subType = "";

            // Without node data the method returns here and sets no output.
            if (!DA.GetDataList(0, nodalIds))
                return;
            // Grasshopper hands the items over as goo; their values decide the kind of input.
            nodalIds = nodalIds.Select(goo => goo.Value).ToList();

            DA.GetDataList(1, nodalMoments);

            List<string> loadGroup = new List<string>();
            DA.GetDataList(2, loadGroup);

            List<int> nodeIds = null;
            List<Node> nodeList = null;

            // The input kind is decided from the first item only, and later items go through the
            // same branch by dynamic dispatch, so a list is expected to hold one kind. An int
            // first item then falls through the following if/else chain, since none of its type
            // tests match.
            if (nodalIds[0].GetType() == typeof(int))
            {
                subType = "NodeId";
                nodeIds = new List<int>();
                foreach (var id in nodalIds)
                {
                    nodeIds.Add(id);
                }
            }
            if (nodalIds[0].GetType() == typeof(Point3d))
            {
                subType = "NodeCoord";
                nodeList = new List<Node>();
                foreach (var nd in nodalIds)
                {
                    nodeList.Add(new Node(nd.X, nd.Y, nd.Z));
                }
            }
            else if (nodalIds[0].GetType() == typeof(GH_Point))
            {
                subType = "NodeCoord";
                nodeList = new List<Node>();
                foreach (var nd in nodalIds)
                {
                    nodeList.Add(new Node(nd.Value.X, nd.Value.Y, nd.Value.Z));
                }
            }
            else if (nodalIds[0].GetType() == typeof(Node))
            {
                subType = "Node";
                nodeList = new List<Node>();
                foreach (var node in nodalIds)
                {
                    nodeList.Add(node);
                }
            }

            // IdCount is the length of whichever list was filled, or 0 when the first item matched
            // no known type; the loop below then runs zero times and an empty list is output.
            IdCount = nodeIds != null ? nodeIds.Count : nodeList != null ? nodeList.Count : 0;

            // The loop indexes these lists with the node index i, so after processing each needs
            // at least IdCount entries.
            nodalMoments = ProcessVecListForDefaults(nodalMoments);
            loadGroup = ProcessListForDefaults(loadGroup, "LG");

            List<CalvaDorMomentDefinition> moments = new List<CalvaDorMomentDefinition>();
            // Ids start from 0 and are pre-incremented, so they are 1-based, and an id is used up
            // even when its moment is dropped as a duplicate. Example: node ids 3, 5, 3 give
            // moments with ids 1 and 2, and the third, with id 3, is discarded.
            var momentId = moments.Count;


            for (int i = 0; i < IdCount; i++)
            {
                // With no moment vectors left after processing, every pass is skipped and no
                // moments are created.
                if (nodalMoments.Count > 0)
                {
                    if (subType == "NodeId")
                    {
                        CalvaDorMomentDefinition moment = new CalvaDorMomentDefinition(++momentId, "n", nodeIds[i], nodalMoments[i].X, nodalMoments[i].Y, nodalMoments[i].Z, loadGroup[i]);
                        moment.SubType = subType;
                        moment.Type = "n";
                        // Duplicates are matched by node id; the first moment for a node wins.
                        var mom = moments.Where(ml => ml.Node == moment.Node).ToList();
                        if (mom.Count == 0)
                        {
                            moments.Add(moment);
                        }
                    }
                    else if (subType == "NodeCoord")
                    {
                        CalvaDorMomentDefinition moment = new CalvaDorMomentDefinition(++momentId, "n", nodeList[i].X, nodeList[i].Y, nodeList[i].Z, nodalMoments[i].X, nodalMoments[i].Y, nodalMoments[i].Z, loadGroup[i]);
                        moment.SubType = subType;
                        moment.Type = "n";
                        // Coordinates are compared with exact double equality, so points that
                        // differ by any rounding count as distinct nodes.
                        var mom = moments.Where(ml => ml.XPos == moment.XPos && ml.YPos == moment.YPos && ml.ZPos == moment.ZPos).ToList();
                        if (mom.Count == 0)
                        {
                            moments.Add(moment);
                        }
                    }
                    else if (subType == "Node")
                    {
                        // Node inputs are stored by their coordinates, like points, but keep the
                        // "Node" subtype.
                        CalvaDorMomentDefinition moment = new CalvaDorMomentDefinition(++momentId, "n", nodeList[i].X, nodeList[i].Y, nodeList[i].Z, nodalMoments[i].X, nodalMoments[i].Y, nodalMoments[i].Z, loadGroup[i]);
                        moment.Type = "n";
                        moment.SubType = subType;
                        var mom = moments.Where(ml => ml.XPos == moment.XPos && ml.YPos == moment.YPos && ml.ZPos == moment.ZPos).ToList();
                        if (mom.Count == 0)
                        {
                            moments.Add(moment);
                        }
                    }
                }

            }


            DA.SetDataList(0, moments);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Resources.point_moment;
            }
        }

        /// <summary>
        /// Serialization adds no state of its own; the base class does all writing and reading.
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
            // Grasshopper uses this fixed id to match saved definitions to this component, so it
            // must not change.
            get { return new Guid("215F1915-173D-438B-AB9E-D0B9DF0C1C7A"); }
        }

        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);

        }
    }
}
