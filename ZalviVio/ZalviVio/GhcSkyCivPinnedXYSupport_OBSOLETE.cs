using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;


using System.Drawing;
using CalvaDor;
using Constants;

namespace ZalviVio
{
    /// <summary>
    /// Builds one support whose first four restraints are F and last two R for every input point.
    /// </summary>
    public class GhcSkyCivPinnedXYSupport_OBSOLETE : GH_Component
    {
       

        /// <summary>
        /// Initializes a new instance of the GhcSkyCivPinnedXYSupport_OBSOLETE class.
        /// </summary>
        public GhcSkyCivPinnedXYSupport_OBSOLETE()
          : base("SkyCivPinnedXYSupport", "Pinned XY Support",
              "Support Component for offering Pinned XY Support",
              "SkyCiv", IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access, so a tree input is handled per branch by Grasshopper rather than
            // flattened into one support.
            pManager.AddPointParameter("Point", "Point", "Point", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "Support", "Support", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string restraints = "FFFFRR";
            List<Point3d> ptList = new List<Point3d>();
            DA.GetDataList("Point", ptList);

            CalvaDorSupportObj calvaDorSupport = new CalvaDorSupportObj(ptList, restraints);
            DA.SetData("Support", calvaDorSupport);
        }

        protected override System.Drawing.Bitmap Icon => ZalviVio.Properties.Resources.pinned_supp;
        public override Guid ComponentGuid => new Guid("3c360c2a-a3a2-4fa7-a1de-d3fd5d234387");
    }
}
