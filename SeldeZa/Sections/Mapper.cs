/*
 * Finds, for a source section name, the closest entry in a sections.json read once from beside the
 * assembly. ClosestSection asks the helper for a path and returns early on a direct or cached
 * mapping. Otherwise it scores every entry under that path, keeps the best and caches it per
 * Mapper instance. Any exception inside becomes "NotSupported".
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace SeldeZa.Sections
{
    public class Mapper
    {
        private static readonly string _path = Path.Combine(Path.GetDirectoryName(
            Assembly.GetExecutingAssembly().Location), "sections.json");

        /// <summary>
        /// Static initialisation reads and parses the file before the first Mapper is created, so a
        /// missing file or bad JSON throws TypeInitializationException outside ClosestSection's
        /// catch.
        /// </summary>
        private static JObject Json { get; }
            = JObject.Parse(File.ReadAllText(_path));

        private Dictionary<string, string> MappedSections { get; }

        public Mapper()
        {
            MappedSections = new Dictionary<string, string>();
        }
        
        public (string, (string, string, string)) ClosestSection(Helper helper, string name)
        {
            string seldezaName = null;
            (string, string, string) sectionPath = ("", "", "");
            try
            {
                if (helper.IsValidRegion())
                {
                    sectionPath = helper.GetPath(name);

                    // An empty first part means the helper has no path, and the result is a null
                    // name rather than "NotSupported".
                    if (sectionPath.Item1 == "")
                    {
                        return (null, sectionPath);
                    }

                    if (helper.HasOneToOneMapping(name))
                        return (name, sectionPath);

                    else if (HasExistingMapping(name, out var mapped))
                        return (mapped, sectionPath);


                    double[] sourceDims = helper.ParseDimensions(name);
                    JToken sections = helper.GetSections(sectionPath, Json);
                    if (sections == null)
                        return("NotSupported" ,sectionPath);
                    // The last entry seeds the best match and keeps any exact tie with it. Among
                    // strictly better entries, the earliest in order wins a tie.
                    seldezaName = sections.Last().ToString();

                    (double, double, double) matchQuality = helper.CalculateMatchQuality(name, sourceDims,
                        SeldeZaHelper.ParseDimensions(sectionPath.Item1, sectionPath.Item3, seldezaName));

                    foreach (string candidateName in sections.Select(s => s.ToString()))
                    {
                        double[] candidateDims = SeldeZaHelper.ParseDimensions(sectionPath.Item1, sectionPath.Item3, candidateName);

                        (double, double, double) candidateQuality = helper.CalculateMatchQuality(name, sourceDims, candidateDims);
                        if (IsBetterMatch(candidateQuality, matchQuality))
                        {
                            seldezaName = candidateName;
                            matchQuality = candidateQuality;
                        }
                    }

                    // Only scored results are cached; they overwrite any earlier entry for the
                    // same name.
                    MappedSections[name] = seldezaName;
                }
                else
                {
                    seldezaName = "NotSupported";
                }
            }

            catch (Exception)
            {
                Debug.Print("Exception Swallowed as we don't want to stop due to missing sections");
                // Failures are not cached, and sectionPath keeps whatever was set before the
                // throw.
                seldezaName = "NotSupported";
            }
            return (seldezaName, sectionPath);
        }
        //for dimensions that may be very small (e.g. 10E-12 (wall thickness of hollow sections), we compare absolute difference
        internal static bool ValueEquals(double value1, double value2, double tol = 1e-6)
        => IsClose(value1 - value2, tol);
        /// <summary>
        /// Strictly less than tol, so a difference of exactly 1e-6 counts as different.
        /// </summary>
        internal static bool IsClose(double value, double tol = 1e-6)
        => Math.Abs(value) < tol;
        public bool HasExistingMapping(string sourceName, out string seldezaName)
            => MappedSections.TryGetValue(sourceName, out seldezaName);

        /// <summary>
        /// Compares the tuples element by element: an element decides unless it is within 1e-6 of
        /// its counterpart. E.g. (0.05, 0.2, 0) against (0.05, 0.1, 0) is settled by the second
        /// element and is not better.
        /// </summary>
        private static bool IsBetterMatch((double, double, double) candidate, (double, double, double) current)
        {
            if (!ValueEquals(candidate.Item1,current.Item1))
                return candidate.Item1 < current.Item1;
            if (!ValueEquals(candidate.Item2,current.Item2))
                return candidate.Item2 < current.Item2;
            return candidate.Item3 < current.Item3;
        }
    }
}
