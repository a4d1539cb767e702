/*
 * Abstract contract a region-specific helper fills in so Mapper.ClosestSection can resolve a name:
 * a path into the section JSON, parsed dimensions, a three-part match score and the section list
 * under that path.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace SeldeZa.Sections
{
    public abstract class Helper
    {
        public abstract bool HasOneToOneMapping(string name);

        public abstract (string, string, string) GetPath(string name);

        public abstract double[] ParseDimensions(string name);

        public abstract (double, double, double) CalculateMatchQuality(string name, double[] dims, double[] seldeZaDims);
        /// <summary>
        /// For certain sections, we only return that specific dimension
        /// </summary>
        public abstract JToken GetSections((string, string, string) path, JObject Json);

        /// <summary>
        /// Returns the first run of non-digits, e.g. "RHS" from "RHS100X50", or null when the name
        /// has none.
        /// </summary>
        public string GetProfile(string name)
            => Regex.Matches(name, @"\D+").Cast<Match>().FirstOrDefault()?.Value;


        public virtual bool IsValidRegion() => true;
    }
}
