/*
 * Reads plugin settings from a JSON file at one of two fixed paths and looks up a units object
 * published by a settings component in a Grasshopper document. IniReadValue opens the file on
 * every call and walks the parsed JSON by section and key. GetUnitSystemObject scans every
 * document object for the settings component, then reads the first branch of that component's
 * first output.
 */
#nullable disable
using ZalviVio.Constants;
using ZalviVio.CalvaDor;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;


namespace ZalviVio.Util
{
    public class SettingsUtil
    {

        #region private instance fields
        private string INI_PATH = null;
        #endregion private instance fields
        public SettingsUtil()
        {
        }
        #region SkyCiv ini Settings Management
        /// <summary>
        /// Gets software version of the plugin from the settings file
        /// </summary>
        /// <returns></returns>
        public string GetVersion()
        {
            // Reads root.plugin.version. It gives an empty string when neither settings file
            // exists.
            return IniReadValue("plugin", "version");
        }
        public void IniWriteValue(string Section, string Key, string Value)
        {
        }
        public string IniReadValue(string Section, string Key)
        {
            string val = null;
            string settingsPath = null;
            // The config path takes precedence over the local one. With neither present, the
            // result is an empty string rather than null.
            if (File.Exists(PathConstants.CONFIG_JSON_PATH)) { settingsPath = PathConstants.CONFIG_JSON_PATH; }
            else if (File.Exists(PathConstants.LOCAL_JSON_PATH)) { settingsPath = PathConstants.LOCAL_JSON_PATH; }
            else { return ""; }
            
            string json = File.ReadAllText(settingsPath);
            // Untyped deserialization gives a dynamic JSON token tree, so section and key are
            // resolved by name at runtime.
            dynamic jsonObject = JsonConvert.DeserializeObject(json);
            // A null or empty section reads a top-level key. For example, ("", "version") reads
            // root.version, while ("plugin", "version") reads root.plugin.version.
            if (Section == null || Section == "")
            {
                val = jsonObject[Key].Value;

            }
            else
            {
                val = jsonObject[Section][Key].Value;
            }

            return val;
        }


        /// <summary>
        /// Never returns null: with no document, no settings component or no matching output item,
        /// a default CalvaDorUnits is returned.
        /// </summary>
        public CalvaDorUnits GetUnitSystemObject(GH_Document gH_Document)
        {
            CalvaDorUnits calvaDorUnits = null;
            if (!(gH_Document is null))
            {
                //Fetching SkyCiv settings from the workspace using the tag name of ghcSettings object.
                foreach (IGH_DocumentObject iGH_DocObj in gH_Document.Objects)
                {
                    string objName = iGH_DocObj.Name;

                    // Objects are matched by Name first. One with that name but a different type
                    // fails the cast and is skipped.
                    if (objName.Equals("SkyCivSettings"))
                    {
                        GhcSkyCivSettings skyCivSettings = iGH_DocObj as GhcSkyCivSettings;
                        if (skyCivSettings != null)
                        {
                            // Only output 0 is read, and only branch 0 of its persistent data.
                            Param_GenericObject goOutputSettingsObj = skyCivSettings.Params.Output[0] as Param_GenericObject;
                            if (goOutputSettingsObj != null && !goOutputSettingsObj.PersistentData.IsEmpty)
                            {
                                if (goOutputSettingsObj.PersistentData.get_DataList(0).Count > 0)
                                {
                                    // Every item whose TypeName is "Goo" overwrites the result, so
                                    // the last one wins. If items 0 and 2 qualify, item 2 is used.
                                    // Likewise, a later matching component overrides an earlier
                                    // one.
                                    for (int i = 0; i < goOutputSettingsObj.PersistentData.get_DataList(0).Count; i++)
                                    {
                                        if (goOutputSettingsObj.PersistentData.get_DataList(0)[i].TypeName.Equals("Goo"))
                                        {
                                            // The as-cast yields null when the wrapped value is
                                            // not CalvaDorUnits, and that null replaces any
                                            // earlier match.
                                            calvaDorUnits = (((GH_Goo<object>)goOutputSettingsObj.PersistentData.get_DataList(0)[i]).Value as CalvaDorUnits);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if(calvaDorUnits is null) { calvaDorUnits = new CalvaDorUnits();}
            
            return calvaDorUnits;
        }
        #endregion
    }
}
