using System;

namespace GhcSkyCivPlugin
{
    public class NodeCoordinates : IComparable
    {
        public NodeCoordinates(double x, double y, double z)
        {
            // Coordinates are rounded to two decimals on construction, so 1.005 is stored as 1.01
            // before any comparison.
            this.x = Math.Round(x, 2, MidpointRounding.AwayFromZero);
            this.y = Math.Round(y, 2, MidpointRounding.AwayFromZero);
            this.z = Math.Round(z, 2, MidpointRounding.AwayFromZero);
        }

        public double x { get; set; }

        public double y { get; set; }

        public double z { get; set; }

        public int CompareTo(object obj)
        {
            var other = (NodeCoordinates) obj;
            // Two nodes compare equal when every axis differs by at most 0.12, e.g. x 1.00 and
            // 1.12; any other pair returns -1, never 1.
            bool condition = Math.Abs(other.x - x) <= 0.12 &&
                             Math.Abs( other.y - y) <= 0.12 &&
                             Math.Abs( other.z - z) <= 0.12;
            if (condition)
            {
                return 0;
            }

            return -1;
        }

        public override bool Equals(object obj)
        {
            // Uses a strict 0.12 bound, so a difference of exactly 0.12 is equal under CompareTo
            // but not under Equals.
            return obj is NodeCoordinates other &&
                Math.Abs(other.x - x) < 0.12 &&
                Math.Abs(other.y - y) < 0.12 &&
                Math.Abs(other.z - z) < 0.12;
        }

        public override int GetHashCode()
        {
            // Hashes the exact rounded values, so two nodes within tolerance can still produce
            // different hash codes.
            var hashCode = 373119288;
            hashCode = hashCode * -1521134295 + x.GetHashCode();
            hashCode = hashCode * -1521134295 + y.GetHashCode();
            hashCode = hashCode * -1521134295 + z.GetHashCode();
            return hashCode;
        }
    }
}
