using Grasshopper.Kernel;
using CalvaDor;
using System;
using System.Collections.Generic;
using ZalviVio.Properties;

namespace ZalviVio
{
    /// <summary>
    /// Hidden legacy component that turns a list of points into one pinned support object.
    /// </summary>
    public class GhcSkyCiv3DPinSuppport_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public GhcSkyCiv3DPinSuppport_OBSOLETE()
          : base("SkyCiv3DPinSupport", "3DPin Support",
            "Support Component for offering 3DPin Support",
            "SkyCiv", global::Constants.IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Point", "Point", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "Support", "Support", GH_ParamAccess.item);
        }

        /// <summary>
        /// Exposure allows you to specify the default position of this component on the ribbon.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Six flags, three translational then three rotational: F fixes each translation, R
            // releases each rotation, making every point a pin.
            string restraintsString = "FFFRRR";
            List<Rhino.Geometry.Point3d> points = new List<Rhino.Geometry.Point3d>();
            // All points come in as one list so a single support object covers them; with no
            // points connected the list stays empty.
            DA.GetDataList("Point", points);
            // The same restraint string applies to every point in the list.
            var pointSupport = new global::CalvaDor.CalvaDorSupportObj(points, restraintsString);
            DA.SetData("Support", pointSupport);
        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.pinned_supp;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions locate this component by this Guid, so it must stay unchanged even
            // while hidden.
            get { return new Guid("7B56CF73-F9E7-461E-9145-086A003D8E12"); }
        }
    }
}
