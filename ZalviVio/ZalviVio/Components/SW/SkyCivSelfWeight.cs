/*
 * Reads three gravity multipliers and a load group name, each with a default, and packs them into
 * one SelfWeight object on the single output. The multipliers are in g, so the defaults (0, 0, -1)
 * describe one g acting along negative Z. Nothing is checked or scaled here, and whatever numbers
 * arrive are copied as they are.
 */
using Grasshopper.Kernel;
using CalvaDor.Models;
using System;

namespace ZalviVio.Components.SW
{
    public class SkyCivSelfWeight : GH_Component
    {
        public SkyCivSelfWeight() : base("SkyCivSelfWeight", "Self Weight/SW", "Self Weight for the model.", "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME) { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Defaults apply when nothing is connected, so with all three inputs unwired the
            // result is XMag 0, YMag 0, ZMag -1.
            pManager.AddNumberParameter("X-axis Gravity", "X", "Acceleration due to Gravity in the X-axis measured in g's", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Y-axis Gravity", "Y", "Acceleration due to Gravity in the Y-axis measured in g's", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Z-axis Gravity", "Z", "Acceleration due to Gravity in the Z-axis measured in g's", GH_ParamAccess.item, -1);
            pManager.AddTextParameter("Load Group", "LG", "The load group to which this load belongs.", GH_ParamAccess.item, "SW1");
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Self Weight", "SW", "Self Weight", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // GetData overwrites these initial values whenever the input yields a value, and that
            // includes the registered defaults.
            double xMag = 0;
            double yMag = 0;
            double zMag = 0;
            String loadGroup = "SW1";

            DA.GetData(0, ref xMag);
            DA.GetData(1, ref yMag);
            DA.GetData(2, ref zMag);
            DA.GetData(3, ref loadGroup);

            // The values are copied field by field, so a load group left at its default arrives as
            // "SW1".
            global::CalvaDor.Models.SelfWeight selfWeight = new global::CalvaDor.Models.SelfWeight();
            selfWeight.XMag = xMag;
            selfWeight.YMag = yMag;
            selfWeight.ZMag = zMag;
            selfWeight.LoadGroup = loadGroup;

            DA.SetData(0, selfWeight);
        }

        /// <summary>
        /// Write and Read only delegate to the base, so nothing beyond standard component state is
        /// saved.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.self_weight;

        public override Guid ComponentGuid => new Guid("526253E5-4FE6-4AC8-BE2C-BDBB622012FB");
    }
}
