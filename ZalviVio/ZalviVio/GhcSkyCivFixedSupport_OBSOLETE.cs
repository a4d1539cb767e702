using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;


using System.Drawing;
using CalvaDor;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Constants;

namespace ZalviVio
{
    /// <summary>
    /// Builds one support object with all six restraint letters set to F for every input point.
    /// </summary>
    public class GhcSkyCivFixedSupport_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Initializes a new instance of the GhcSkyCivFixedSupport_OBSOLETE class.
        /// </summary>
        public GhcSkyCivFixedSupport_OBSOLETE()
          : base("SkyCivFixedSupport", "Fixed Support",
              "Support Component for offering Fixed Support",
              "SkyCiv", IconConstants.SUPPORTS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access so points from every branch are gathered into one flat list.
            pManager.AddPointParameter("Point", "Point", "Point", GH_ParamAccess.tree);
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
            // One letter per degree of freedom, six in all.
            string restraints = "FFFFFF";
            List<Point3d> ptList = new List<Point3d>();

            GH_Structure<GH_Point> ghPointTree = new GH_Structure<GH_Point>();

            DA.GetDataTree<GH_Point>("Point", out ghPointTree);

            var pathsCount = ghPointTree.Branches.Count;

            // Branch order, then item order, fixes the order of points in the support.
            for (int i = 0; i < pathsCount; i++)
            {

                var ghPointList = ghPointTree.Branches[i];

                for (int j = 0; j < ghPointList.Count; j++)
                {
                    var ghPoint = ghPointList[j];
                    // Copies the coordinates into a fresh Point3d rather than holding on to the
                    // wrapped value.
                    Point3d pt = new Point3d(ghPoint.Value.X, ghPoint.Value.Y, ghPoint.Value.Z);
                    ptList.Add(pt);
                }
            }

            CalvaDorSupportObj calvaDorSupport = new CalvaDorSupportObj(ptList, restraints);
            DA.SetData("Support", calvaDorSupport);
        }

        protected override System.Drawing.Bitmap Icon => ZalviVio.Properties.Resources.fixed_supp;
        public override Guid ComponentGuid => new Guid("240931d5-4407-48d1-9464-82436f479076");
    }
}
