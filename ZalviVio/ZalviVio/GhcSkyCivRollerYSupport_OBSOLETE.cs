/*
 * Turns a list of points into one support object that applies the fixed six-letter support code in
 * SolveInstance to every point, with no per-point settings and no state kept between runs. The
 * component is hidden from the toolbar, but its fixed id lets saved documents still load it.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using CalvaDor;

namespace ZalviVio
{
    public class GhcSkyCivRollerYSupport_OBSOLETE : GH_Component
    {
        public GhcSkyCivRollerYSupport_OBSOLETE()
        : base("SkyCivRollerYSupport", "RollerY Support", "Support Component for offering RollerY Support", "SkyCiv", global::Constants.IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Point", "Point", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "Support", "Support", GH_ParamAccess.item);
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Same flow as the RollerX component; only this code differs, with its first two
            // letters swapped relative to that one.
            string supportCode = "FRFRRR";
            List<Point3d> points = new List<Point3d>();
            // The call's result is not checked, so the support object is built from whatever
            // points were collected, possibly none.
            DA.GetDataList("Point", points);
            CalvaDorSupportObj supportObj = new CalvaDorSupportObj(points, supportCode);
            DA.SetData("Support", supportObj);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.roller_supp;

        public override Guid ComponentGuid => new Guid("cdac1c9a-8e4d-4063-a590-878969d5e7ac");
    }
}
