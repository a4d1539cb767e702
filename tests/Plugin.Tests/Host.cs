using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Plugin.Tests
{
    /// <summary>
    /// Runs the host runner (the start) on a definition, from the test's folder where the plug-in,
    /// the runner and the plug-in's db folder are copied, and returns the result it prints.
    /// </summary>
    public static class Host
    {
        public static string Start(string arguments, string workingDirectory = null, IDictionary<string, string> environment = null)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            var info = new ProcessStartInfo("mono", Path.Combine(dir, "HostRunner.exe") + " " + Path.Combine(dir, "ZalviVio.dll") + " " + arguments)
            {
                WorkingDirectory = workingDirectory ?? dir,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            foreach (var variable in environment ?? new Dictionary<string, string>())
                info.EnvironmentVariables[variable.Key] = variable.Value;
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public static JObject Run(string definition, IDictionary<string, string> environment = null)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            File.WriteAllText(file, definition);
            string output = Start("\"" + file + "\"", null, environment);
            return JObject.Parse(output.Substring(output.IndexOf("--- result ---") + 14));
        }

        /// <summary>The items of one output of the object with that id, all branches in order.</summary>
        public static JToken[] Output(JObject result, string id, string output)
        {
            var item = result["objects"].First(o => (string)o["id"] == id);
            return item["outputs"][output].SelectMany(branch => branch).ToArray();
        }

        /// <summary>The model JSON printed by the SkyCivAssemble with that id.</summary>
        public static JObject Model(JObject result, string id = "model")
        {
            return JObject.Parse((string)Output(result, id, "Model").Single());
        }
    }
}
