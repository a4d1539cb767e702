/*
 * Builds a single linear plate pressure from a plate reference and three node and magnitude pairs.
 * SolveInstance reads the inputs by index and resolves the plate to an id through
 * SkyCivUniformPlatePressures.PlateId, against the plates found for this document and component.
 * It packs the node ids, magnitudes and direction into the pressure's attributes with the type
 * "Linear".
 */
using System;
using GH_IO.Serialization;
using ZalviVio.Constants;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZalviVio.Properties;
using ZalviVio.Util;
using CalvaDor.Models;
using ParamNameConstants = ZalviVio.Constants.ParamNameConstants;

namespace ZalviVio.Components.Pressures
{
    public class SkyCivLinearPlatePressures : BaseComponent
    {

        public SkyCivLinearPlatePressures() : base("SkyCivLinearPlatePressures", "LinearPlatePressures/LPP",
          "Component for plate pressures with Linear Load Distribution.",
            "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Count tracks the index of the parameter just added, so Optional can be set without
            // fixed numbers. After the plate (0) and P1 node (1) it reaches 1, and ++Count then
            // marks P1 magnitude at 2. The plate and the node ids at 1, 3 and 5 stay required,
            // while magnitudes, axes, direction and load group at 2, 4, 6, 7, 8 and 9 are
            // optional.
            int Count = 0;
            pManager.AddGenericParameter("Plate ID/Plate/Surface", "PID/Plates/Surface",
            "Plate id in a string/number form or plate object  or surface .", GH_ParamAccess.item);
            pManager.AddNumberParameter("P1 Node ID", "P1 Node", "The node ID of the P1 Point for the linear pressure.",
                GH_ParamAccess.item);
            Count++;
            pManager.AddNumberParameter("P1 Magnitude", "P1 Mag",
                "Magnitude at P1 Point for the linear pressure.", GH_ParamAccess.item);
            pManager[++Count].Optional = true;
            pManager.AddNumberParameter("P2 Node ID", "P2 Node", "The node ID of the P2 Point for the linear pressure.",
                GH_ParamAccess.item);
            Count++;
            pManager.AddNumberParameter("P2 Magnitude", "P2 Mag",
                "Magnitude at P2 Point for the linear pressure.", GH_ParamAccess.item);
            pManager[++Count].Optional = true;
            pManager.AddNumberParameter("P3 Node ID", "P3 Node", "The node ID of the P3 Point for the linear pressure.",
                GH_ParamAccess.item);
            Count++;
            pManager.AddNumberParameter("P3 Magnitude", "P3 Mag",
                "Magnitude at P3 Point for the linear pressure.", GH_ParamAccess.item);
            pManager[++Count].Optional = true;
            // Axes and direction carry registered defaults "Global" and "X", matching the locals
            // in SolveInstance.
            pManager.AddTextParameter("Axes", "Axes",
                "Apply the load along the structure's global axes or the plate's local axes.", GH_ParamAccess.item, "Global");
            pManager[++Count].Optional = true;
            pManager.AddTextParameter("Load Direction", "Direction",
                "Direction of the linear pressure.Possible values are X,Y,Z.", GH_ParamAccess.item, "X");
            pManager[++Count].Optional = true;
            pManager.AddGenericParameter(ParamNameConstants.LOAD_GROUPS, "LG", "Load Groups", GH_ParamAccess.item);
            pManager[++Count].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Plate Pressure", "PP", "Plate pressure object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            IGH_Goo plate = null;
            // Magnitudes stay 0 when their optional inputs are unwired.
            double node1 = 0, mag1 = 0, node2 = 0, mag2 = 0, node3 = 0, mag3 = 0;
            string axes = "Global";
            string direction = "X";
            string loadGroup = "LG";

            // Only the plate read stops the solve; the results of the node reads are not checked.
            if (!DA.GetData(0, ref plate)) return;
            DA.GetData(1, ref node1);
            DA.GetData(2, ref mag1);
            DA.GetData(3, ref node2);
            DA.GetData(4, ref mag2);
            // Node ids arrive as numbers and are cast to int when packed into the attributes,
            // which drops any fraction: 12.9 becomes node 12.
            DA.GetData(5, ref node3);
            DA.GetData(6, ref mag3);
            DA.GetData(7, ref axes);
            DA.GetData(8, ref direction);
            // The load group input is generic but is read into a string here, and "LG" is kept
            // when it is unwired.
            DA.GetData(9, ref loadGroup);

            // The pressure varies linearly over the plate through the three node magnitudes, along
            // the one direction.
            DA.SetData(0, new PlatePressure
            {
                PlateId = SkyCivUniformPlatePressures.PlateId(plate, PlateUtil.GetAllPlates(OnPingDocument(), InstanceGuid)),
                LoadGroup = loadGroup,
                Axes = axes.ToLower(),
                Type = "Linear",
                Attributes = new PlatePressureAttributes { Nodes = new[] { (int)node1, (int)node2, (int)node3 }, Mags = new[] { mag1, mag2, mag3 }, Direction = direction }
            });
        }

        protected override System.Drawing.Bitmap Icon => Resources.plate_pressure;

        public override Guid ComponentGuid => new Guid("EC58FFC7-52F5-41BA-86A0-31ACF9520E6F");

    }
}
