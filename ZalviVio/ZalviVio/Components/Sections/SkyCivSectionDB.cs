/*
 * Builds a section from a catalog choice of country, family, shape and size, plus an optional
 * material. Each solve compares the incoming country, family and shape with the cached selections.
 * When one changes and the next input is wired, it reads the catalog JSON through SectionUtil and
 * rebuilds the value list for the next level. It also blanks the lower levels for that pass, so no
 * section is made until the user picks again. Once all four values are non-empty, a Section is
 * created with the next id after the document's existing sections. The cached selections are
 * written and read with the document, so saved values are not treated as new choices when a file
 * is reopened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ZalviVio.Util;
using Grasshopper.Kernel;
using ZalviVio.Properties;
using ZalviVio.Constants;
using ParamNameConstants = ZalviVio.Constants.ParamNameConstants;
using Newtonsoft.Json.Linq;
using CalvaDor.Models;
using GH_IO.Serialization;
using Newtonsoft.Json;

namespace ZalviVio.Components.Sections
{
    public class SkyCivSectionDB : BaseComponent, IGH_VariableParameterComponent
    {
        private Dictionary<int, string> DataDict = new Dictionary<int, string>();
        /// <summary>
        /// These four strings cache the last value acted on at each level; SolveInstance compares
        /// them with the inputs and Write saves them.
        /// </summary>
        private string countrySelection = "";
        private string familySelection = "";
        private string shapeSelection = "";
        private string sizeSelection = "";
        private ToolStripMenuItem familyMenuItem = null;
        private ToolStripMenuItem codeMenuItem = null;
        private ToolStripMenuItem shapeMenuItem = null;
        private ToolStripMenuItem sizeMenuItem = null;
        private bool familySelect = false;
        private bool codeSelect = false;
        private bool shapeSelect = false;
        private bool sizeSelect = false;
        public SkyCivSectionDB() : base("SkyCivSectionDB", "SectionDB", "Component for creating the section from SkyCiv DB values of Country,Family,Shape & Size.", "SkyCiv", global::Constants.IconConstants.SECTIONS_SUBCATEGORY_NAME)
        {

        }

        /// <summary>
        /// The four text inputs have registered defaults, so they are never empty of data when
        /// unwired; only the material at 4 is optional. With nothing wired, the country is
        /// "American" and the rest are empty, so no section is made.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddTextParameter("Country", "C", "Country to be selected as the starting point for sections.Connect a value list to this input to get the predefined possible values.", GH_ParamAccess.item, "American");
            pManager.AddTextParameter("Family", "F", "Section Family.Connect a value list to this input to get the predefined possible values.", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Shape", "S", "Shape of the section family.Connect a value list to this input to get the predefined possible values.", GH_ParamAccess.item, "");
            pManager.AddTextParameter("Size", "SZ", "Size of the section family.Connect a value list to this input to get the predefined possible values.", GH_ParamAccess.item, "");
            pManager.AddGenericParameter("Material", "M", "Material to be assigned to the section.", GH_ParamAccess.item);
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddGenericParameter("Section", "Sn", "Section created from the inputs.", GH_ParamAccess.item);
            pManager.AddGenericParameter("Properties", "P", "For section properties, please visit http://beamdimensions.com/ and take a look at the section.", GH_ParamAccess.item);

        }

        /// <summary>
        /// Stores the selections beside the component's guid under "CrossSecFamId_V2". Read uses
        /// the presence of that key to tell whether the four strings were written.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            GH_LooseChunk data = new GH_LooseChunk("GhcSkyCivCrossSecFamily");
            data.SetGuid("CrossSecFamId_V2", base.InstanceGuid);
            writer.SetGuid("CrossSecFamId_V2", base.InstanceGuid);
            writer.SetString("Country", countrySelection);
            writer.SetString("Family", familySelection);
            writer.SetString("Shape", shapeSelection);
            writer.SetString("Size", sizeSelection);
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            // Files saved without the key keep the empty selections, so the first solve sees every
            // wired value as a change.
            if (reader.ItemExists("CrossSecFamId_V2"))
            {
                countrySelection = reader.GetString("Country");
                familySelection = reader.GetString("Family");
                shapeSelection = reader.GetString("Shape");
                sizeSelection = reader.GetString("Size");
            }
            return base.Read(reader);
        }
        protected override System.Drawing.Bitmap Icon => Resources.cross_section_db;

        public override Guid ComponentGuid => new Guid("F931535E-16AB-4EE4-BF16-0529A2B4CC3E");

        /// <summary>
        /// Runs before every solve and hands the fixed country names to CustomValueLists for input
        /// 0. "Please Select" comes first, and it is the value the change handlers skip.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            string[] countryList = new string[] { "Please Select", "American", "Australian", "British", "Canadian", "China", "European", "Indian" };
            CustomValueLists("Country", "Country", 0, countryList, false, false);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string country = "";
            string family = "";
            string shape = "";
            string size = "";
            Material material = null;
            // Any text input that yields no value ends the solve with no output.
            if (!DA.GetData(0, ref country)) return;
            if (!DA.GetData(1, ref family)) return;
            if (!DA.GetData(2, ref shape)) return;
            if (!DA.GetData(3, ref size)) return;
            // The country check runs only when the family input has a source, since the rebuilt
            // list is meant for input 1. When it fires, the lower values are blanked for this
            // pass, so the family and shape steps below are skipped and no section is made.
            if (Params.Input[1].Sources.Count != 0 && countrySelection != country)
            {
                CountrySelectionChanged(country);
                countrySelection = country;
                family = "";
                shape = "";
                size = "";
            }
            // FamilySelectionChanged receives the country as its first argument, which it uses to
            // load the catalog, and the family as its second, whose shapes it lists.
            if (Params.Input[2].Sources.Count != 0 && family != "" && familySelection != family)
            {
                FamilySelectionChanged(country, family);
                familySelection = family;
                shape = "";
                size = "";
            }
            // Like the family step, a shape blanked above in this pass reloads nothing.
            if (Params.Input[3].Sources.Count != 0 && shape != "" && shapeSelection != shape)
            {
                ShapeSelectionChanged(country, family, shape);
                shapeSelection = shape;
                size = "";

            }
            // The number of sections already in the document sets the id of the new one.
            List<Section> sections = SectionUtil.GetAllSections(OnPingDocument(), base.InstanceGuid);
            int SectionsCount = sections.Count;
            if (country != "" && family != "" && shape != "" && size != "")
            {
                string Properties = "For properties, please visit http://beamdimensions.com/ and take a look for the selected section.";
                string[] s = new string[] { country, family, shape, size };
                // Material is optional: without one the section carries material id 0.
                if (!DA.GetData(4, ref material)) material = new Material();
                if (material != null)
                {
                    // The id is one past the existing count, so with four sections in the document
                    // the new one gets 5. The same-name check only controls whether the section is
                    // added to the local list; the section is output either way.
                    Section section = new Section(SectionsCount += 1, size, s, material.Index);
                    var existingsection = sections.FindIndex(x => x.Name == section.Name);
                    if (existingsection == -1)
                    {
                        sections.Add(section);
                    }
                    DA.SetData(0, section);
                }
                DA.SetData(1, Properties);
            }

        }

        /// <summary>
        /// Skips the placeholder, so choosing "Please Select" leaves the family list as it was. If
        /// SectionUtil finds no catalog, a message box is shown and the list is left alone.
        /// </summary>
        private void CountrySelectionChanged(string countrySelected)
        {
            if (countrySelected != "Please Select")
            {
                string catalogJson = SectionUtil.GetSectionFamilyJson(countrySelected);
                if (catalogJson == null)
                {
                    System.Windows.Forms.MessageBox.Show(countrySelected + ".json is not found. ");
                    return;
                }
                JObject catalog = JObject.Parse(catalogJson);
                // Walks to the root's first property, then to the first property inside that
                // property's value. The keys of that inner value are the family names, which
                // become the options of input 1 after the placeholder.
                JToken[] sections = ((JProperty)catalog.Children().First().Children().First().Children().First()).Value.Children().ToArray();
                List<string> f = new List<string>();
                f.Add("Please Select");
                foreach (JProperty key in sections)
                {
                    f.Add(key.Name);
                }
                string[] StrArrayFamily = f.ToArray();
                CustomValueLists("Family", "Family", 1, StrArrayFamily, true, true);

            }
        }

        /// <summary>
        /// Uses the same catalog walk as the country step, then keeps only the entry whose key
        /// equals the family exactly and lists its keys as shapes. When no entry matches, the shape
        /// list holds just "Please Select".
        /// </summary>
        private void FamilySelectionChanged(string familySelected, string codeSelected)
        {
            if (familySelected != "Please Select" && codeSelected != "Please Select")
            {
                string catalogJson = SectionUtil.GetSectionFamilyJson(familySelected);
                if (catalogJson == null)
                {
                    System.Windows.Forms.MessageBox.Show(familySelected + ".json is not found. ");
                    return;
                }

                JObject catalog = JObject.Parse(catalogJson);
                JToken[] family = ((JProperty)catalog.Children().First().Children().First().Children().First()).Value.Children().ToArray();
                List<string> f = new List<string>();
                f.Add("Please Select");
                foreach (JProperty fam in family)
                {
                    if (fam.Name.Equals(codeSelected))
                    {
                        JToken[] fami = fam.Value.Children().ToArray();
                        foreach (JProperty w in fami)
                        {
                            f.Add(w.Name);
                        }
                    }
                }

                string[] StrArrayShape = f.ToArray();
                CustomValueLists("Shape", "Shape", 2, StrArrayShape, true, true);
            }
        }

        /// <summary>
        /// Gathers every property in the catalog except those named "data" or "response", keyed by
        /// its Json.NET path. The sizes are taken from the values whose path has a bracketed
        /// segment and contains both the family and the shape text.
        /// </summary>
        private void ShapeSelectionChanged(string family, string codeSelected, string shapeSelected)
        {
            if (family != "Please Select" && codeSelected != "Please Select" && shapeSelected != "Please Select")
            {
                var catalogJson = SectionUtil.GetSectionFamilyJson(family);
                if (catalogJson == null)
                {
                    System.Windows.Forms.MessageBox.Show(family + ".json is not found. ");
                    return;
                }
                JObject jsonData = JObject.Parse(catalogJson);

                IEnumerable<KeyValuePair<string, object>> correlateValues = jsonData.Descendants()
                  .OfType<JProperty>()
                  .Where(p => p.Name != "data")
                  .Where(p => p.Name != "response")
                  .Select(p => new KeyValuePair<string, object>(p.Path, p.Value));
                List<string> f = new List<string>();
                f.Add("Please Select");
                foreach (var u in correlateValues)
                {

                    // These tests are substring matches on the whole path. A family or shape whose
                    // text appears inside another key's path also matches, and that key's sizes
                    // are added too.
                    if (u.Key.IndexOf("['") != -1 && u.Key.IndexOf(codeSelected) != -1 && u.Key.IndexOf(shapeSelected) != -1)
                    {
                        int startIndex = u.Key.IndexOf("['") + 2;
                        int secondIndex = u.Key.IndexOf("']");
                        int length = secondIndex - startIndex;
                        var selectedCode = u.Key.Substring(startIndex, length);
                        // Each matching value is read as an array of strings and appended in
                        // catalog order after the placeholder.
                        var size = (u.Value as JArray).ToObject<string[]>();
                        foreach (var si in size)
                        {
                            f.Add(si);
                        }
                    }
                }

                string[] StrArraySize = f.ToArray();
                CustomValueLists("Size", "Size", 3, StrArraySize, true, true);

            }
        }
        /// <summary>
        /// Loads the properties JSON for the family, code and shape, and takes the first top-level
        /// property whose name contains profileSelected. Its "dimensions" and "results" are
        /// serialized through SectionProperties, and an empty string is returned when no file or no
        /// match is found. Because the match is by substring, a profile "A1" takes "A12" if that
        /// key comes first.
        /// </summary>
        private string GetSectionProperties(string familySelected, string codeSelected, string shapeSelected, string profileSelected)
        {
            string catalogJson = SectionUtil.GetSectionPropertiesJson(familySelected, codeSelected, shapeSelected);
            if (catalogJson == null)
            {
                System.Windows.Forms.MessageBox.Show(familySelected + ".json is not found. ");
                return "";
            }
            JObject catalog = JObject.Parse(catalogJson);
            string response = "";
            var profileGet = catalog.Properties().FirstOrDefault(p => p.Name.Contains(profileSelected));
            if (profileGet != null)
            {
                var dimensions = profileGet.Value["dimensions"];
                var results = profileGet.Value["results"];
                var sectionData = new SectionProperties();
                sectionData.Dimensions = dimensions;
                sectionData.CalculatedProperties = results;
                response = JsonConvert.SerializeObject(sectionData);
            }
            return response;
        }

        /// <summary>
        /// Every insert and remove request is refused and no parameter is created, so the five
        /// inputs and two outputs stay fixed.
        /// </summary>
        bool IGH_VariableParameterComponent.CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        bool IGH_VariableParameterComponent.CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        IGH_Param IGH_VariableParameterComponent.CreateParameter(GH_ParameterSide side, int index)
        {
            return null;
        }

        bool IGH_VariableParameterComponent.DestroyParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        void IGH_VariableParameterComponent.VariableParameterMaintenance()
        {

        }

        /// <summary>
        /// Gives the JSON returned by GetSectionProperties its two fields, Dimensions and
        /// CalculatedProperties.
        /// </summary>
        class SectionProperties { 
            public object Dimensions { get; set; }
            public object CalculatedProperties { get; set; }
        }
    }

}
