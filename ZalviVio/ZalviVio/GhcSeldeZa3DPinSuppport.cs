using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper;
using Newtonsoft.Json;
using System.Collections.Generic;
using ZalviVio.Forms;
using ZalviVio.SettingsUI;
using CalvaDor;

namespace ZalviVio
{
    public class GhcSeldeZa3DPinSuppport : GH_Component
    {
        public GhcSeldeZa3DPinSuppport()
          : base("SeldeZa3DPinSupport", "3DPin Support", "Support Component for offering 3DPin Support", "SeldeZa", Constants.IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        {

        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "Point", "Point", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "Support", "Support", GH_ParamAccess.item);
        }

        /// <summary>
        /// Wraps all input points into one support object that uses the fixed restraint code "FFFRRR".
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // This code is passed unchanged for every point, so all points get identical
            // restraints.
            string restraintCode = "FFFRRR";
            List<Point3d> listPoints = new List<Point3d>();
            // When no points are supplied the list stays empty, and a support with no points is
            // still output.
            DA.GetDataList("Point", listPoints);

            CalvaDorSupportObj supportGh = new CalvaDorSupportObj(listPoints, restraintCode);
            DA.SetData("Support", supportGh);
        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.pinned_supp;
            }
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("7b56cf73-f9e7-461e-9145-086a003d8e12"); }
        }
    }
}
