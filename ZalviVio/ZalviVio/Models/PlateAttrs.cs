/*
 * Plate attributes whose defaults are zero thicknesses, rotation and offset, a diaphragm flag of
 * "No" and a factor of 1.0.
 */
#nullable disable

namespace ZalviVio.Models
{
    public class PlateAttrs
    {
        public double MembraneThickness = 0.0;
        public double BendingThickness = 0.0;
        public double ShearThickness = 0.0;
        public double RotationZ = 0.0;
        public string Diaphragm = "No";
        public double Offset = 0.0;
        public double DrillStiffFact = 1.0;
        public PlateAttrs() { }
        /// <summary>
        /// Arguments map to fields in declaration order. The first one, memberThickness, goes into
        /// MembraneThickness.
        /// </summary>
        public PlateAttrs(double memberThickness, double bendingThickness, double shearThickness, double rotationZ, string diaphragm, double offset, double drillStiffFact)
        {
            MembraneThickness = memberThickness;
            BendingThickness = bendingThickness;
            ShearThickness = shearThickness;
            RotationZ = rotationZ;
            Diaphragm = diaphragm;
            Offset = offset;
            DrillStiffFact = drillStiffFact;

        }



    }
}
