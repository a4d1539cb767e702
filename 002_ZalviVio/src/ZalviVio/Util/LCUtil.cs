using System.IO;

namespace ZalviVio.Util
{
    /// <summary>
    /// Reads the bundled load-case data file, keeping its text in memory after the first read.
    /// </summary>
    public class LCUtil
    {
        /// <summary>
        /// A relative path under the data folder; the backslash separator matches Windows paths.
        /// </summary>
        const string LC_JSON = "loadcases\\loadcases.json";

        public static string lc_json_content = null;

        public static string GetLoadCasesJson()
        {
            string data = null;
            // Only a non-null read is cached; if neither location has the file, later calls look
            // again.
            if (lc_json_content == null)
            {
                // Get database json
                StreamReader reader = null;
                // The DB_PATH location wins over LOCAL_DB_PATH when both exist.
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
    }
}
