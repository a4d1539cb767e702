/*
 * A Grasshopper component that turns every point in its input tree into a single support object
 * with one restraint string shared by all points. It reads the whole tree in one call, flattens
 * the branches in order into one point list and outputs that list as one item.
 */
using ZalviVio.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using CalvaDor;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ZalviVio
{
    public class GhcSeldeZaFixedSupport : GH_Component
    {
        public GhcSeldeZaFixedSupport() : base("SeldeZaFixedSupport", "Fixed Support", 
                                              "Support Component for offering Fixed Support", 
                                              "SeldeZa", global::Constants.IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        { }

        /// <summary>
        /// Tree access lets one solve read every branch at once instead of running per item.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddPointParameter("Point", "Point", "Point", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Support", "Support", "Support", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The same restraint string is passed with every point; CalvaDorSupportObj interprets
            // it.
            string fixedRestraint = "FFFFFF";

            List<Rhino.Geometry.Point3d> point3DList = new List<Rhino.Geometry.Point3d>();

            GH_Structure<GH_Point> tree = new GH_Structure<GH_Point>();
            DA.GetDataTree("Point", out tree);
            int branchCount = tree.Branches.Count;

            for (int i = 0; i < branchCount; i++)
            {
                List<GH_Point> branchList = tree.Branches[i];
                for (int j = 0; j < branchList.Count; j++)
                {
                    GH_Point point = branchList[j];
                    // Copies the coordinates into a new Point3d rather than keeping the goo
                    // wrapper.
                    Point3d point3D = new Point3d(point.Value.X, point.Value.Y, point.Value.Z);
                    point3DList.Add(point3D);
                }
            }

            // One support covers all points; an empty tree gives a support with an empty point
            // list.
            CalvaDorSupportObj fixedItem = new CalvaDorSupportObj(point3DList, fixedRestraint);
            DA.SetData("Support", fixedItem);
        }

        /// <summary>
        /// Icon shown on the component in the Grasshopper toolbar.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Resources.fixed_supp;

        public override Guid ComponentGuid
        {
            // Fixed GUID that identifies this component in saved documents.
            get { return new Guid("240931d5-4407-48d1-9464-82436f479076"); }
        }
    }
}
