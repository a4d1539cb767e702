/*
 * Grasshopper component that turns a list of node ids, points or node objects into nodal moment
 * definitions, with separate magnitudes about X, Y and Z and a load group for each. SolveInstance
 * reads the five inputs and picks the input kind from the type of the first item. It fills the
 * magnitude and load-group lists through ProcessListForDefaults and builds one moment per node
 * index. Nodes repeated after their first occurrence are skipped, and the resulting list goes to
 * the single output.
 */
using Rhino.Geometry;

using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;

using ZalviVio.CalvaDor;
using System.Drawing;
using CalvaDor.Models;
using System.Windows.Forms;
using Constants;

namespace ZalviVio.Components.Moments
{

    public class SkyCivNodalMoment : BaseComponent
    {
        /// <summary>
        /// Initializes a new instance of the SkyCivNodalMoment class.
        /// </summary>
        public SkyCivNodalMoment()
          : base("SkyCivNodalMoment", "NodalMoment",
              @"Component for creating nodal moments by specifying x,y,z magnitudes separately.",
              "SkyCiv", IconConstants.MOMENTS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs 0 to 4 by these indices. Only the node list is required,
            // and each Optional flag applies to the parameter added just before it.
            pManager.AddGenericParameter("NodeId/Node/Point List", "N", "List of Node Ids/Nodes/Points for which the moment is to applied.", GH_ParamAccess.list);
            pManager.AddNumberParameter("X", "X", "Moment Magnitude about X axis.", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Y", "Y", "Moment Magnitude about Y axis.", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("Z", "Z", "Moment Magnitude about Z axis.", GH_ParamAccess.list);
            pManager[3].Optional = true;
            pManager.AddGenericParameter("Load Groups", "LG", "Load Groups", GH_ParamAccess.list);
            pManager[4].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output 0 receives the whole de-duplicated moment list in one SetDataList call.
            pManager.AddGenericParameter("Nodal Moment", "NM", "Nodal moment object.", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Defining variable to be retrieved from component inputs
            List<dynamic> inputNodes = new List<dynamic>();

            // Magnitudes about X, Y and Z, read by the same index as the nodes in the loop below.
            List<double> momI = new List<double>();
            List<double> momJ = new List<double>();
            List<double> momK = new List<double>();
            List<string> loadGroup = new List<string>();

            // Without a node list the solve stops with no output and no message.
            if (!DA.GetDataList(0, inputNodes))
                return;
            // Grasshopper hands the items over as goo; their values decide the kind of input.
            inputNodes = inputNodes.Select(goo => goo.Value).ToList();

            DA.GetDataList(1, momI);
            DA.GetDataList(2, momJ);
            DA.GetDataList(3, momK);

            DA.GetDataList(4, loadGroup);

            // One non-empty magnitude list is enough to go on, since the lists are passed through
            // ProcessListForDefaults with 0 as the default value.
            if (momI.Count == 0 && momJ.Count == 0 && momK.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one of the magnitude needs to be specified.");
                return;
            }

            // Stays empty when the first item matches none of the type checks. IdCount is then 0,
            // the loop never runs and the output is an empty list.
            string nodeType = "";

            // Collect all the node IDs
            List<int> inputNodeIDs = null;
            List<global::CalvaDor.Models.Node> nodeCoordinates = null;

            // The kind is decided from the first item alone and then applied to every item, which
            // is read through dynamic.
            if (inputNodes[0].GetType() == typeof(int))
            {
                nodeType = "NodeId";
                inputNodeIDs = new List<int>();
                foreach (var nodeId in inputNodes)
                    inputNodeIDs.Add(nodeId);
            }

            // This is a separate if rather than an else-if. For an int list none of these branches
            // match, so nodeCoordinates stays null and IdCount falls back to the node-id count.
            if ( inputNodes[0].GetType() == typeof(Point3d) )
            {
                nodeType = "NodeCoord";
                nodeCoordinates = new List<global::CalvaDor.Models.Node>();

                foreach( var node in inputNodes)
                {
                    // Rhino points are copied into CalvaDor nodes so that every coordinate input
                    // ends up in one shape.
                    nodeCoordinates.Add(new global::CalvaDor.Models.Node(node.X, node.Y, node.Z));
                }
            }
            else if ( inputNodes[0].GetType() == typeof(Grasshopper.Kernel.Types.GH_Point))
            {
                nodeType = "NodeCoord";
                nodeCoordinates = new List<global::CalvaDor.Models.Node>();

                foreach (var node in inputNodes)
                {
                    // A GH_Point wraps the point, so its coordinates are read through Value.
                    nodeCoordinates.Add(new global::CalvaDor.Models.Node(node.Value.X, node.Value.Y, node.Value.Z));
                }
            }
            else if (inputNodes[0].GetType() == typeof(global::CalvaDor.Models.Node))
            {
                // Node objects are added as given. They are later matched by coordinates like
                // points, but their SubType records "Node".
                nodeType = "Node";
                nodeCoordinates = new List<global::CalvaDor.Models.Node>();

                foreach (var node in inputNodes)
                {
                    nodeCoordinates.Add(node);
                }
            }

            // Get count of node
            IdCount = inputNodeIDs != null ? inputNodeIDs.Count : nodeCoordinates != null ? nodeCoordinates.Count : 0;     

            // IdCount is assigned before these four calls. The loop indexes each returned list by
            // i up to IdCount, so each must hold at least that many entries; 0 and "LG" are passed
            // as the default values.
            momI = ProcessListForDefaults(momI, 0d);
            momJ = ProcessListForDefaults(momJ, 0d);
            momK = ProcessListForDefaults(momK, 0d);
            loadGroup = ProcessListForDefaults(loadGroup, "LG");

            List<CalvaDorMomentDefinition> outputMomentList = new List<CalvaDorMomentDefinition> { };
            // The list is empty here, so momentId starts at 0 and the first moment gets id 1.
            int momentId = outputMomentList.Count;

            for (int i = 0; i < IdCount; i++)
            {
                if (nodeType == "NodeId")
                {
                    // momentId is pre-incremented on every pass, even when the moment is then
                    // dropped as a duplicate, so ids can skip. For example, node ids [3, 3, 5]
                    // give kept moments with ids 1 and 3.
                    CalvaDorMomentDefinition moment = new CalvaDorMomentDefinition(++momentId, "n", inputNodeIDs[i], momI[i], momJ[i], momK[i], loadGroup[i]);

                    moment.SubType = nodeType;
                    moment.Type = "n";

                    // Only the first moment for a given node id is kept. Later entries for the
                    // same id are discarded along with their magnitudes and load group.
                    List<CalvaDorMomentDefinition> list = outputMomentList.Where(ml => ml.Node == moment.Node).ToList();
                    if ( list.Count == 0 )
                    {
                        outputMomentList.Add(moment);
                    }
                }
                else if (nodeType == "NodeCoord")
                {
                    // Positions are matched by exact equality of X, Y and Z, so points that differ
                    // by any tiny amount count as separate nodes.
                    CalvaDorMomentDefinition moment = new CalvaDorMomentDefinition(++momentId, "n", nodeCoordinates[i].X, nodeCoordinates[i].Y, nodeCoordinates[i].Z, momI[i], momJ[i], momK[i], loadGroup[i]);

                    moment.SubType = nodeType;
                    moment.Type = "n";

                    List<CalvaDorMomentDefinition> list = outputMomentList.Where(ml => ml.XPos == moment.XPos && ml.YPos == moment.YPos && ml.ZPos == moment.ZPos).ToList();
                    if (list.Count == 0)
                    {
                        outputMomentList.Add(moment);
                    }
                }
                else if (nodeType == "Node")
                {
                    // Works like the point branch, except that SubType records "Node".
                    CalvaDorMomentDefinition moment = new CalvaDorMomentDefinition(++momentId, "n", nodeCoordinates[i].X, nodeCoordinates[i].Y, nodeCoordinates[i].Z, momI[i], momJ[i], momK[i], loadGroup[i]);
                    moment.SubType = nodeType;
                    moment.Type = "n";

                    List<CalvaDorMomentDefinition> list = outputMomentList.Where(ml => ml.XPos == moment.XPos && ml.YPos == moment.YPos && ml.ZPos == moment.ZPos).ToList();
                    if (list.Count == 0)
                    {
                        outputMomentList.Add(moment);
                    }
                }
            }

            DA.SetDataList(0, outputMomentList);
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // Bitmap from the project resources that is shown on the component.
                return Properties.Resources.point_moment;
            }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Delegates to the base class; the component adds nothing of its own to the saved
            // file.
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Reads back only what the base class wrote.
            return base.Read(reader);
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved definitions to this component by this id.
            get { return new Guid("32D91CB8-9804-4BE8-81A9-90B3EA7F56AB"); }
        }

        public override void ExpireSolution(bool recompute)
        {
            // Passes straight to the base class with no extra handling.
            base.ExpireSolution(recompute);
        }
    }
}
