using Grasshopper.Kernel;
using System;
using GH_IO.Serialization;
using ZalviVio.Constants;
using ZalviVio.Properties;
using CalvaDor.Models;

namespace ZalviVio.Components.Pressures
{
    /// <summary>
    /// Uniform plate pressure built from per-direction magnitude lists over a list of plates,
    /// surfaces or IDs.
    /// </summary>
    public class SkyCivUniformPlatePressures : BaseComponent
    {
        private bool UniformClicked = false;
        private bool LinearClicked = false;

        public SkyCivUniformPlatePressures() : base("SkyCivUniformPlatePressures", "UniformPlatePressures/UPP",
          "Component for applying pressures for Plate with Uniform Load Distribution.",
            "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Input order is fixed; the Optional flags refer to positions 1 to 5, so reordering inputs
        /// requires updating them too.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Plate ID/Plates/Surfaces", "PID/Plates/Surfaces",
            "Plate id list in a string/number form or plate object list or surface list.", GH_ParamAccess.list);
            pManager.AddNumberParameter("X Magnitude", "XMag",
                "Magnitudde of Pressure in X direction", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Y Magnitude", "YMag",
                "Magnitudde of Pressure in Y direction", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("Z Magnitude", "ZMag",
                "Magnitudde of Pressure in Z direction", GH_ParamAccess.list);
            pManager[3].Optional = true;
            pManager.AddGenericParameter(ParamNameConstants.LOAD_GROUPS, "LG", "Load Groups", GH_ParamAccess.list);
            pManager[4].Optional = true;
            // Axes is a single item applied to every plate, while magnitudes and load groups are
            // per-plate lists.
            pManager.AddTextParameter("Axes", "Axes",
                "Apply the load along the structure's global axes or the plate's local axes.Possible values are Global,Global Projected,Local.", GH_ParamAccess.item, "Global");
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Plate Pressures", "PP", "Plate pressure objects", GH_ParamAccess.list);
        }

        protected override System.Drawing.Bitmap Icon => Resources.plate_pressure;

        public override Guid ComponentGuid => new Guid("A08F9EC8-803A-4AAA-BAC8-2DB0EB1B5490");
    }
}
