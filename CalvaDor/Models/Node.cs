/*
 * A point whose coordinates are rounded to five decimals when it is constructed. As a result,
 * nodes built from slightly different doubles are equal and share a hash code. Equality ignores
 * Index.
 */
using Newtonsoft.Json;
using System;

namespace CalvaDor.Models
{
    public class Node : BaseSeldeZa
    {
        [JsonProperty("x")]
        public double X = 0.0;
        [JsonProperty("y")]
        public double Y = 0.0;
        [JsonProperty("z")]
        public double Z = 0.0;

        public Node(double x, double y, double z) : this(0, x, y, z) { }

        public Node(int index, double x, double y, double z) : base(index)
        {
            // For example, 1.000004 rounds to 1.0 and matches a node built at 1.0, while 1.000006
            // rounds to 1.00001 and does not. The fields are public, so values assigned later are
            // not rounded.
            X = Math.Round(x, 5);
            Y = Math.Round(y, 5);
            Z = Math.Round(z, 5);
        }

        public override bool Equals(object obj)
        {
            var node = obj as Node;
            return node != null && X == node.X && Y == node.Y && Z == node.Z;
        }

        public override int GetHashCode()
        {
            int hashCode = 373119288;
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + Z.GetHashCode();
            return hashCode;
        }
    }
}
