/*
 * Pairs a restraint code string with a stiffness value; it has no JSON attributes.
 */
namespace ZalviVio.CalvaDor
{
    public class CalvaDorRestraintObject
    {
        public string RestraintCode { get; set; }
        public double StiffnessVal { get; set; }

        public CalvaDorRestraintObject()
        {

        }
    }
}
