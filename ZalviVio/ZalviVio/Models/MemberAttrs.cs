/*
 * Carries member attributes: a rotation angle, two fixity codes, two offsets and two text flags.
 * The parameterless constructor keeps the field defaults, while the full constructor overwrites
 * every field.
 */
#nullable disable


namespace ZalviVio.Models
{
    public class MemberAttrs
    {
        public double RotationAngle = 0.0;
        public string FixityA = "FFFFFF";
        public string FixityB = "FFFFFF";
        /// <summary>
        /// Defaults to a new three-element array of zeros. The full constructor stores the caller's
        /// array reference, so later changes to that array show through here.
        /// </summary>
        public double[] OffsetA = new double[3];
        public double[] OffsetB = new double[3];
        public string Mirror = "No";
        public string DisableNLEffects = "No";
        public MemberAttrs(double rotationAngle, string fixityA, string fixityB, double[] offsetA, double[] offsetB, string mirror, string disableNLEffects)
        {

            RotationAngle = rotationAngle;
            FixityA = fixityA;
            FixityB = fixityB;
            OffsetA = offsetA;
            OffsetB = offsetB;
            Mirror = mirror;
            DisableNLEffects = disableNLEffects;

        }

        public MemberAttrs() { }

    }
}
