using System;
using ZalviVio.Constants;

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
            // 1.12; any other pair is ordered by x, then y, then z, on the first axis that differs
            // by more.
            bool condition = Math.Abs(other.x - x) <= MathConstants.Tol &&
                             Math.Abs( other.y - y) <= MathConstants.Tol &&
                             Math.Abs( other.z - z) <= MathConstants.Tol;
            if (condition)
            {
                return 0;
            }

            return Math.Abs(other.x - x) > MathConstants.Tol ? x.CompareTo(other.x) : Math.Abs(other.y - y) > MathConstants.Tol ? y.CompareTo(other.y) : z.CompareTo(other.z);
        }

        public override bool Equals(object obj)
        {
            // Uses a strict 0.12 bound, so a difference of exactly 0.12 is equal under CompareTo
            // but not under Equals.
            return obj is NodeCoordinates other &&
                Math.Abs(other.x - x) < MathConstants.Tol &&
                Math.Abs(other.y - y) < MathConstants.Tol &&
                Math.Abs(other.z - z) < MathConstants.Tol;
        }

        public override int GetHashCode()
        {
            // Equals allows a tolerance on every axis, which no hash of the values can follow, so
            // all nodes hash alike and hashed sets and dictionaries decide by Equals.
            var hashCode = 373119288;
            return hashCode;
        }
    }
}
