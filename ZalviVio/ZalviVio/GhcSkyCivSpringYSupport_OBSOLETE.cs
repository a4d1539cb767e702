/*
 * Hidden Grasshopper component that packs a list of points and the fixed six-character code
 * "FSFRRR" into one CalvaDorSupportObj output. Each solution builds a new object, and nothing is
 * stored between runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino.Geometry;
using Grasshopper.Kernel;

using CalvaDor;

namespace ZalviVio
{
    public class GhcSkyCivSpringYSupport_OBSOLETE : GH_Component
    {
        public GhcSkyCivSpringYSupport_OBSOLETE()
            : base("SkyCivSpringYSupport", "Spring-Y Support", "Support Component for offering Spring-Y Support", "SkyCiv", global::Constants.IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        { }

       

        //------MAIN GH COMPONENT FUNCTIONALITY------

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Point", "Point", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "Support", "Support", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden; // Hide in release version

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The code is passed unchanged to CalvaDorSupportObj. It is the only thing that sets
            // this component apart from the other support components.
            string SpringValues = "FSFRRR";

            List<Point3d> pointList = new List<Point3d>();
            // An empty or missing input leaves the list empty, and a support object is still built
            // from it.
            DA.GetDataList("Point", pointList);


            CalvaDorSupportObj supportObj = new CalvaDorSupportObj(pointList, SpringValues);
            DA.SetData("Support", supportObj);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.spring_supp;
            }
        }

        public override Guid ComponentGuid => new Guid("dd848059-0bad-45d5-8ad1-640128516157");
    }
}
