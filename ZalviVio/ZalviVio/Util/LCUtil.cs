/*
 * Supplies load case data and load combinations to the components. GetLoadCasesJson reads the load
 * case JSON file once and keeps its text in a static field that all callers share.
 * GetAllLoadCombinations merges the combinations that the document's load combination components
 * output into one dictionary.
 */
using System.Collections.Generic;
using System.IO;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZalviVio.Components.LC;

namespace ZalviVio.Util
{
    public class LCUtil
    {
        const string LC_JSON = "loadcases\\loadcases.json";

        /// <summary>
        /// Cache shared across calls, where null means not loaded yet. A failed lookup also leaves
        /// null, so a missing file is searched for again on the next call.
        /// </summary>
        public static string lc_json_content = null;

        public static string GetLoadCasesJson()
        {
            string data = null;
            if (lc_json_content == null)
            {
                // Get database json
                StreamReader reader = null;
                // The DB_PATH copy wins when both files exist, and LOCAL_DB_PATH is read only as a
                // fallback.
                if (File.Exists(Constants.PathConstants.DB_PATH + LC_JSON))
                {
                    reader = File.OpenText(Constants.PathConstants.DB_PATH + LC_JSON);
                    data = reader.ReadToEnd();
                }
                else if (File.Exists(Constants.PathConstants.LOCAL_DB_PATH + LC_JSON))
                {
                    reader = File.OpenText(Constants.PathConstants.LOCAL_DB_PATH + LC_JSON);
                    data = reader.ReadToEnd();
                }
                reader?.Close();

                lc_json_content = data;
            }
            else
            {
                data = lc_json_content;
            }
            return data;
        }

        /// <summary>
        /// Collects the combinations that the load combination components in the document output,
        /// numbered from 1 in document order.
        /// </summary>
        public static Dictionary<int, dynamic> GetAllLoadCombinations(GH_Document document)
        {
            Dictionary<int, dynamic> combinations = new Dictionary<int, dynamic>();
            // Keys are renumbered and the components' own keys are dropped. For example, two
            // components that output 2 and 3 combinations give keys 1 to 5.
            foreach (var obj in document.Objects)
                if (obj is SkyCivLoadCombos || obj is SkyCivLoadComboJSON)
                    foreach (var goo in ((IGH_Component)obj).Params.Output[0].VolatileData.AllData(true))
                        if (goo is GH_ObjectWrapper wrapper && wrapper.Value is Dictionary<int, dynamic> found)
                            foreach (var combination in found.Values)
                                combinations.Add(combinations.Count + 1, combination);
            return combinations;
        }
    }
}
