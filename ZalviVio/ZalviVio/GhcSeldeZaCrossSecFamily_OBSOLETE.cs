using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Plugin;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using CalvaDor.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Timers;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.XPath;

namespace ZalviVio
{
    /// <summary>
    /// Grasshopper component with no inputs; each pick made in the right-click dialog becomes one
    /// more generic output carrying a fixed string.
    /// </summary>
    public class GhcSeldeZaCrossSecFamily_OBSOLETE : GH_Component
    {
        #region Properties

        /// <summary>
        /// The section family (country) selected by the user.
        /// </summary>
        private string family;
        /// <summary>
        /// The component Form instance comboBox for selecting CrossSection family
        /// CrossSections families depends on country selected by user. 
        /// </summary>
        private ComboBox familyBox = null;

        /// <summary>
        /// The component Form instance comboBox for selecting CrossSection code
        /// </summary>
        private ComboBox codeBox = null;

        /// <summary>
        /// The component Form instance comboBox for selecting CrossSection shape
        /// </summary>
        private ComboBox shapeBox = null;

        /// <summary>
        /// The component Form instance comboBox for selecting CrossSection Size
        /// </summary>
        private ComboBox sizeBox;

        /// <summary>
        /// The component Form instance comboBox for selecting material
        /// </summary>
        private ComboBox materialBox;
        /// <summary>
        /// The component Form instance textBox used for formatting application output for  Grasshopper
        /// </summary>
        private TextBox selectTextBox;
        /// <summary>
        /// Each added output's short label, one entry per Select click; nothing in this class reads
        /// it back.
        /// </summary>
        private readonly List<string> dataList = new();
        /// <summary>
        /// Maps the 1-based output position to the full "material::family::code::shape::size(n)"
        /// string.
        /// </summary>
        private Dictionary<int, string> DataDict = new();
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the GhcSeldeZaCrossSecFamily_OBSOLETE class.
        /// </summary>
        public GhcSeldeZaCrossSecFamily_OBSOLETE()
          : base("SeldeZaCrossSection", "Sections & Materials",
              "Component for setting the Family,code,Size and Shapes along with Material",
              "SeldeZa", global::Constants.IconConstants.SECTIONS_SUBCATEGORY_NAME)
        {
        }

        #endregion

        #region Grasshopper Component Overrides
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            //NA
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            //intentionally NA
        }

        /// <summary>
        /// Hidden: existing documents still load it, but it is not offered on the toolbar.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Only the output count is written to the document's writer; the loose chunk is built but
        /// never attached, so the guid it holds is not saved.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            var gH_LooseChunk = new GH_IO.Serialization.GH_LooseChunk("GhcSeldeZaCrossSecFamily");
            gH_LooseChunk.SetGuid("CrossSecFamId", base.InstanceGuid);
            int outputCount = Params.Output.Count;
            gH_LooseChunk.SetInt32("CrossSecFamOutputCount", outputCount);
            writer.SetInt32("CrossSecFamOutputCount", outputCount);
            return base.Write(writer);
        }

        /// <summary>
        /// Rebuilds as many generic outputs as were saved, so the base Read can restore their
        /// persistent data into matching slots.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            int outputCount = 0;
            if (reader.ItemExists("CrossSecFamOutputCount"))
            {

                outputCount = reader.GetInt32("CrossSecFamOutputCount");
                for (int count = 1; count <= outputCount; count++)
                {
                    Param_GenericObject outputParam = new Param_GenericObject();
                    // Outputs are keyed from 1. After a fresh load DataDict is empty, so the
                    // lookup misses and item is null; the names then come from base.Read.
                    DataDict.TryGetValue(count, out string item);
                    outputParam.Name = item;
                    outputParam.NickName = item;
                    Params.RegisterOutputParam(outputParam);
                }
            }

            return base.Read(reader);
        }
        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.cross_section;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved documents refer to the component by this id, so changing it breaks files that
            // already contain it.
            get { return new Guid("{DE314B90-AA73-4793-AB1C-051659B486E9}"); }
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The dialog is the only way to add outputs, since the component registers none.
            GH_DocumentObject.Menu_AppendItem(menu, "Select Section & Material", SelectCrossSection);
        }
        /// <summary>
        /// Method binding to right-click menu item for creating the for adding cross section and materials
        /// </summary>
        private void SelectCrossSection(object sender, EventArgs e)
        {

            Form form = new Form
            {
                Width = 400,
                Height = 400,
                StartPosition = FormStartPosition.Manual
            };

            GH_WindowsFormUtil.CenterFormOnCursor(form, true);
            Button button = new Button();

            familyBox = new ComboBox();
            familyBox.DropDownWidth = 280;
            // Each item must match a family JSON file name that SectionUtil can resolve.
            familyBox.Items.AddRange(new object[] { "American", "Australian", "British", "Canadian", "China", "European", "Indian" });
            familyBox.SelectedIndex = -1;
            familyBox.SelectedIndexChanged += FamilySelectionChanged;
            familyBox.Text = "";
            familyBox.Width = 300;
            familyBox.Height = 32;
            familyBox.Left = 50;
            familyBox.Top = 50;

            System.Windows.Forms.Label familyTextBoxLabel = new System.Windows.Forms.Label();
            familyTextBoxLabel.Location = new System.Drawing.Point(50, 30);
            familyTextBoxLabel.Size = new Size(99, 18);
            familyTextBoxLabel.Text = "Family name";

            codeBox = new ComboBox();
            codeBox.DropDownWidth = 280;
            codeBox.Items.AddRange(new object[] { "" });
            codeBox.SelectedIndex = -1;
            codeBox.SelectedIndexChanged += CodeSelectionChanged;

            System.Windows.Forms.Label codeTextBoxLabel = new System.Windows.Forms.Label();
            codeTextBoxLabel.Location = new System.Drawing.Point(50, 80);
            codeTextBoxLabel.Size = new Size(99, 18);
            codeTextBoxLabel.Text = "Code name";

            codeBox.Width = 300;
            codeBox.Height = 32;
            codeBox.Left = 50;
            codeBox.Top = 100;

            shapeBox = new ComboBox();
            shapeBox.DropDownWidth = 280;
            shapeBox.Items.AddRange(new object[] { "" });
            shapeBox.SelectedIndex = -1;
            shapeBox.Text = "";
            shapeBox.SelectedIndexChanged += ShapeSelectionChanged;

            System.Windows.Forms.Label shapeTextBoxLabel = new System.Windows.Forms.Label();
            shapeTextBoxLabel.Location = new System.Drawing.Point(50, 130);
            shapeTextBoxLabel.Size = new Size(99, 18);
            shapeTextBoxLabel.Text = "Shape";

            shapeBox.Width = 300;
            shapeBox.Height = 32;
            shapeBox.Left = 50;
            shapeBox.Top = 150;

            sizeBox = new ComboBox();
            sizeBox.DropDownWidth = 280;
            sizeBox.Items.AddRange(new object[] { "" });
            sizeBox.SelectedIndex = -1;
            sizeBox.Text = "";



            System.Windows.Forms.Label sizeTextBoxLabel = new System.Windows.Forms.Label();
            sizeTextBoxLabel.Location = new System.Drawing.Point(50, 180);
            sizeTextBoxLabel.Size = new Size(99, 18);
            sizeTextBoxLabel.Text = "Size";


            sizeBox.Width = 300;
            sizeBox.Height = 32;
            sizeBox.Left = 50;
            sizeBox.Top = 200;

            System.Windows.Forms.Label materialTextBoxLabel = new System.Windows.Forms.Label();
            materialTextBoxLabel.Location = new System.Drawing.Point(50, 230);
            materialTextBoxLabel.Size = new Size(99, 18);
            materialTextBoxLabel.Text = "Material Type";

            materialBox = new ComboBox();
            materialBox.DropDownWidth = 280;
            materialBox.Items.AddRange(new object[] { "" });
            materialBox.SelectedIndex = -1;
            materialBox.Text = "";
            materialBox.Width = 300;
            materialBox.Height = 32;
            materialBox.Left = 50;
            materialBox.Top = 250;
            // Fills the material list once, when the dialog opens, independent of the section
            // choices.
            GetMaterialData();
            #region Buttons
            button.Click += SelectButtonClicked;
            button.Text = "Select ";
            button.Width = 300;
            button.Height = 32;
            button.Left = 50;

            selectTextBox = new TextBox();
            selectTextBox.Location = new System.Drawing.Point(50, 260);
            selectTextBox.Size = new Size(99, 18);
            selectTextBox.Text = "Select ";

            // Puts the button 50 px above the bottom of the client area; this depends on the form
            // size set above.
            button.Top = form.ClientSize.Height - button.Height - 50;
            #endregion

            form.Controls.Add(familyTextBoxLabel);
            form.Controls.Add(familyBox);

            form.Controls.Add(codeTextBoxLabel);
            form.Controls.Add(codeBox);

            form.Controls.Add(shapeTextBoxLabel);
            form.Controls.Add(shapeBox);

            form.Controls.Add(sizeTextBoxLabel);
            form.Controls.Add(sizeBox);

            form.Controls.Add(materialTextBoxLabel);
            form.Controls.Add(materialBox);

            form.Controls.Add(button);

            form.ShowDialog();
        }

        /// <summary>
        /// Does not do anything to the data, just appends an already stored stored IGH_Goo
        /// to the output data.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each output must already hold one persistent item in branch 0; an output with no
            // data makes the [0] index throw.
            for (int i = 0; i < Params.Output.Count; i++)
                DA.SetData(i, ((Param_GenericObject)Params.Output[i]).PersistentData.get_DataList(0)[0]);
        }

        #endregion

        #region Helpers
        /// <summary>
        /// All CodeList Names will come based on country family(ex: AmericanCodeList)
        /// </summary>
        private void FamilySelectionChanged(object sender, EventArgs e)
        {

            // The dropdowns narrow in order, family then code, shape and size, so each change
            // clears every box below it.
            int selectedIndex = familyBox.SelectedIndex;
            string selectedText = (string)familyBox.SelectedItem;
            family = selectedText;

            string jsonContent = null;
            StreamReader file = null;
            jsonContent = Util.SectionUtil.GetSectionFamilyJson(family);
            // A missing family file shows a message and leaves the lists below as they are.
            if (jsonContent is null)
            {
                MessageBox.Show($"{family}.json is not found. ");
                return;
            }
            codeBox.Items.Clear();
            shapeBox.Items.Clear();
            sizeBox.Items.Clear();

            codeBox.Text = "";
            shapeBox.Text = "";
            sizeBox.Text = "";

            codeBox.BeginUpdate();
            var jObject = JObject.Parse(jsonContent);
            // Code names are the property names of the object under "response"."data"; the shape
            // lists further on rely on the same nesting.
            var codeNames = jObject.Children().Children().Children().Children().First().ToArray();
            foreach (JProperty codeName in codeNames)
            {
                codeBox.Items.Add(codeName.Name);
            }

            codeBox.EndUpdate();
        }

        /// <summary>
        /// All shape list based upon code list family selected by user.
        /// </summary>
        private void CodeSelectionChanged(object sender, EventArgs e)
        {
            int selectedIndex = codeBox.SelectedIndex;
            string selectedText = (string)codeBox.SelectedItem;



            string jsonContent = null;
            StreamReader file = null;
            // The family file is reread and parsed again on every selection change.
            jsonContent = Util.SectionUtil.GetSectionFamilyJson(family);
            if (jsonContent is null)
            {
                MessageBox.Show($"{family}.json is not found. ");
                return;
            }
            shapeBox.Items.Clear();
            sizeBox.Items.Clear();

            shapeBox.Text = "";
            sizeBox.Text = "";

            shapeBox.BeginUpdate();
            var jObject = JObject.Parse(jsonContent);

            var codeName = jObject.Children().Children().Children().Children().First().ToArray();

            foreach (JProperty code in codeName)
            {
                // Only the chosen code's child property names become shapes.
                if (code.Name.Equals(selectedText))
                {
                    var shapes = code.Value.ToArray();
                    foreach (JProperty sh in shapes)
                    {
                        shapeBox.Items.Add(sh.Name);
                    }
                }
            }
            shapeBox.EndUpdate();
        }

        /// <summary>
        /// All Size List based upon code list family selected by user.
        /// </summary>
        private void ShapeSelectionChanged(object sender, EventArgs e)
        {
            int selectedIndex = shapeBox.SelectedIndex;
            string selectedText = (string)shapeBox.SelectedItem;
            string codeName = (string)codeBox.SelectedItem;
            // Clearing the shape list fires this with nothing selected; the callers clear the
            // sizes themselves then.
            if (selectedText == null || codeName == null)
                return;

            string jsonContent = null;
            jsonContent = Util.SectionUtil.GetSectionFamilyJson(family);
            if (jsonContent is null)
            {
                MessageBox.Show($"{family}.json is not found. ");
                return;
            }
            sizeBox.Text = "";
            sizeBox.Items.Clear();
            sizeBox.BeginUpdate();
            var jObject = JObject.Parse(jsonContent);
            // Walks every property except the "data" and "response" wrappers and matches by JSON
            // path text.
            var properties = jObject.Descendants()
                          .OfType<JProperty>()
                          .Where(p => p.Name != "data")
                          .Where(p => p.Name != "response")
                          .Select(p => new KeyValuePair<string, object>(p.Path, p.Value));
            //json properties value will be output upon matching
            foreach (var p in properties)
            {
                // Only paths with bracket notation qualify; the code is a substring test, and the
                // path must end with the chosen shape's own bracketed name.
                if (p.Key.IndexOf("['") != -1)
                {
                    if (p.Key.IndexOf(codeName) != -1)
                    {
                        if (p.Key.EndsWith("['" + selectedText + "']"))
                        {
                            int startIndex = p.Key.IndexOf("['") + 2;
                            int endIndex = p.Key.IndexOf("']");
                            int length = endIndex - startIndex;
                            // Holds the first bracketed name in the path; nothing in this method
                            // uses it.
                            string crosssection_param = p.Key.Substring(startIndex, length);
                            // Each matched property must be a string array; any other value type
                            // makes the cast yield null and the call throw.
                            var arrayValue = (p.Value as JArray).ToObject<string[]>();
                            foreach (var value in arrayValue)
                            {
                                sizeBox.Items.Add(value);
                            }
                        }
                    }
                }
            }
            sizeBox.EndUpdate();
        }

        /// <summary>
        /// Button for trigging binding of Grasshopper new output parameter creation and setting new parmeter name 
        /// with with rich text format string value.
        /// </summary>
        private void SelectButtonClicked(object sender, EventArgs e)
        {
            // The new output takes position count+1; with 2 params already present it becomes
            // index 3 and is labelled "(3)".
            int paramCount = Params.Count();
            string familyText = (string)familyBox.SelectedItem;
            string codeName = (string)codeBox.SelectedItem;
            string shapeText = (string)shapeBox.SelectedItem;
            string sizeText = (string)sizeBox.SelectedItem;
            string materialText = (string)materialBox.SelectedItem;

            (sender as Control).FindForm().DialogResult = DialogResult.OK;

            // Short label, e.g. "S355(7)::W8x10(3)"; fullValue adds the family, code and shape to it.
            string value = (materialText + "::" + sizeText) + "(" + (paramCount + 1).ToString() + ")";
            string fullValue = (materialText + "::" + familyText + "::" + codeName + "::" + shapeText + "::" + sizeText) + "(" + (paramCount + 1).ToString() + ")";

            var outputParam = new Param_GenericObject();
            outputParam.Optional = true;
            outputParam.Name = value;
            outputParam.NickName = value;
            outputParam.SetPersistentData(new object[] { fullValue });
            dataList.Add(value);
            // Add throws if this key already exists.
            DataDict.Add(paramCount + 1, fullValue);
            Params.RegisterOutputParam(outputParam, paramCount + 1);
            Params.OnParametersChanged();
            // Recomputes at once so the new output shows its value straight away.
            ExpireSolution(true);
        }
        /// <summary>
        /// String  output from next set of output leads to loss of earlier format and string value 
        /// associated to parameter creation  Type of Parameter as Generic object.
        /// </summary>
        private void GetMaterialData()
        {
            materialBox.Text = "";
            materialBox.Items.Clear();
            materialBox.BeginUpdate();
            string jsonContent = null;
            jsonContent = Util.MaterialUtil.GetMaterialJson();
            if (jsonContent is null)
            {
                MessageBox.Show($"materials_metric.json is not found. ");
                materialBox.EndUpdate();
                return;
            }

            JArray jObject = JArray.Parse(jsonContent);

            // Skips null and empty entries; each remaining entry needs an "id" that converts to
            // int.
            List<MaterialDB> materials = jObject.Where(y => y != null && y.HasValues)
                                                .Select(x => new MaterialDB
                                                {
                                                    Id = (int)x["id"],
                                                    Name = (string)x["name"]
                                                }).ToList();

            foreach (MaterialDB mat in materials)
            {
                // Shown as "name(id)", so the id travels in the selected text.
                materialBox.Items.Add(mat.Name + "(" + mat.Id.ToString() + ")");
            }
            materialBox.EndUpdate();
        }

        #endregion
    }

    class MaterialDB
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
