/*
 * Packs up to seven optional values into one PlateAttrs object for the plate components to read.
 * Each input left empty keeps its local default: 0 for the three thicknesses, rotation and offset,
 * 1 for the drilling stiffness factor, and "No" for diaphragm. A thickness of 0 is later replaced
 * by the plate thickness when NewPlate builds the plate.
 */
using Grasshopper.Kernel;
using ZalviVio.Models;
using System;
using Constants;
namespace ZalviVio.Components.Plates
{
    public class SkyCivPlateAttrs : BaseComponent
    {
        public SkyCivPlateAttrs()
          : base("SkyCivPlateAttrs", "PlateAttributes/PlateAttrs",
              "Component for Creating Plates Attributes.",
              "SkyCiv",
              IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Grasshopper identifies this component type by this value in saved definitions, so it has
        /// to stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("E4CD7D65-F792-4475-B381-7BC47F310C46");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("MembraneThickness", "MT", "Membrane thickness of the plate used for for the in-plane membrane action stiffness.If not given, it will be changed to plate thickness during analysis.", GH_ParamAccess.item);
            // All inputs are optional, so with nothing connected the component still outputs an
            // attribute object holding only the defaults set in SolveInstance.
            pManager[0].Optional = true;
            pManager.AddNumberParameter("BendingThickness", "BT", "Bending thickness of the plate used for the out-of-plane bending action stiffness.If not given, it will be changed to plate thickness during analysis.", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("ShearThickness", "ST", "Shear thickness of the plate used for the out-of-plane shear action stiffness.If not given, it will be changed to plate thickness during analysis.", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("Rotation Z", "RotZ", "Rotation of the plane about the plate's local Z axis is degrees.", GH_ParamAccess.item);
            pManager[3].Optional = true;
            pManager.AddGenericParameter("Diaphragm", "D", "Choose if the plate is to be used as a rigid diaphragm.", GH_ParamAccess.item);
            pManager[4].Optional = true;
            pManager.AddGenericParameter("Offset", "O", "Offset the plate in its normal direction.", GH_ParamAccess.item);
            pManager[5].Optional = true;
            pManager.AddTextParameter("DrillingStiffnessFactor", "DSF", "Factor applied to the automatic/default drilling stiffness.Use 0 or empty for no drilling stiffness.", GH_ParamAccess.item);
            pManager[6].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Plate Attrs", "PA", "Plate Attributes object", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            PlateAttrs plateAttrs = new PlateAttrs();
            // Here 0 stands for a thickness that was not given, and NewPlate substitutes the plate
            // thickness for it, so a thickness of exactly 0 cannot be passed through.
            double membraneThickness = 0;
            double bendingThickness = 0;
            double shearThickness = 0;
            double rotationZ = 0;
            double offset = 0;
            // Unlike the other numbers, this one stays 1 rather than 0 when its input is empty.
            double drillingStiffnessFactor = 1;

            // The text is stored as given; NewPlate lowercases it, so "Yes" and "yes" end up the
            // same.
            string diaphragm = "No";
            DA.GetData(0, ref membraneThickness);
            DA.GetData(1, ref bendingThickness);
            DA.GetData(2, ref shearThickness);
            DA.GetData(3, ref rotationZ);
            // GetData leaves each local unchanged when its input has no data, which is how the
            // defaults above survive.
            DA.GetData(4, ref diaphragm);
            DA.GetData(5, ref offset);
            DA.GetData(6, ref drillingStiffnessFactor);

            plateAttrs.MembraneThickness = membraneThickness;
            plateAttrs.BendingThickness = bendingThickness;
            plateAttrs.ShearThickness = shearThickness;

            plateAttrs.RotationZ = rotationZ;
            plateAttrs.Offset = offset;
            plateAttrs.Diaphragm = diaphragm;
            plateAttrs.DrillStiffFact = drillingStiffnessFactor;
            DA.SetData(0, plateAttrs);

        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return global::ZalviVio.Properties.Resources.plate_attrs;
            }
        }
    }
}
