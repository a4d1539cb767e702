/*
 * A hidden component with no inputs whose outputs are created one at a time from a context-menu
 * dialog. The dialog fills a material combo box from the materials JSON and takes a thickness as
 * free text. Pressing Select adds a new output whose persistent data is the string
 * "material::thickness(n)", also records that string in DataDict under n, and triggers a
 * recompute. SolveInstance then passes each output's stored string straight through. Saving
 * records only the output count, and loading rebuilds that many outputs, named from DataDict.
 */
using System.Windows.Forms;

using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Grasshopper.GUI;
using ZalviVio.Util;
using ZalviVio.Constants;
using Grasshopper.GUI.Canvas;
using Constants;

namespace ZalviVio
{
    public class GhcSkyCivMatThickFamily_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Replaced each time the dialog opens; SelectButtonClicked reads the current dialog's
        /// values through these fields.
        /// </summary>
        ComboBox materialBox = null;
        TextBox thicknessTextBox = null;

        List<string> dataList = new List<string>();
        List<String> materialList = new List<String>();

        /// <summary>
        /// Maps each output's number, count + 1 at creation, to its data string; Read names the
        /// outputs it rebuilds by looking up the same numbers.
        /// </summary>
        Dictionary<int, string> DataDict = new Dictionary<int, string>();

        private string SECTION_DB_PATH = "..\\Plug-ins\\Grasshopper\\Components\\db\\";
        private string LOCAL_SECTION_DB_PATH = ".\\db\\";
        /// <summary>
        /// Initializes a new instance of the GhcSkyCivMatThickFamily_OBSOLETE class.
        /// </summary>
        public GhcSkyCivMatThickFamily_OBSOLETE()
            : base("SkyCivMatThickFamily", "Material & Thickness", "Component for specifying Material and Thickness", "SkyCiv", IconConstants.SECTIONS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

        }

        /// <summary>
        /// Starts with no outputs; each Select click in the dialog adds one.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        #region MENU

        /// <summary>
        /// The only way outputs get created is this menu item, which opens the selection dialog.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Select Material & Set Thickness",
            SelectMaterialThickness);
        }

        /// <summary>
        /// Builds a fresh 400 by 400 modal form centred on the cursor every time, so controls from
        /// an earlier dialog are not reused.
        /// </summary>
        private void SelectMaterialThickness(object sender, EventArgs e)
        {

            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            form.Width = 400;
            form.Height = 400;
            form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            GH_WindowsFormUtil.CenterFormOnCursor(form, true);
            System.Windows.Forms.Button button = new System.Windows.Forms.Button();

            Label materialLabel = new Label();
            materialLabel.Location = new System.Drawing.Point(50, 30);
            materialLabel.Size = new System.Drawing.Size(99, 18);
            materialLabel.Text = "Material Type";

            materialBox = new ComboBox();

            materialBox.DropDownWidth = 280;
            materialBox.Items.AddRange(new object[] { "" });

            materialBox.SelectedIndex = -1;
            materialBox.Text = "";
            materialBox.Width = 300;
            materialBox.Height = 32;
            materialBox.Left = 50;
            materialBox.Top = 50;

            // Must run after the combo box exists, because it clears and refills the box, which
            // also drops the blank item added above.
            GetMaterialData();
            
            Label thicknessLabel = new Label();
            thicknessLabel.Location = new System.Drawing.Point(50, 80);
            thicknessLabel.Size = new System.Drawing.Size(99, 18);
            thicknessLabel.Text = "Thickness";
            thicknessTextBox = new TextBox();
            thicknessTextBox.Location = new System.Drawing.Point(50, 100);
            thicknessTextBox.Size = new System.Drawing.Size(99, 18);

            thicknessTextBox.Text = "";
            button.Click += new EventHandler(SelectButtonClicked);

            button.Text = "Select ";
            button.Width = 300;
            button.Height = 32;
            button.Left = 50;
            // Places the button 50 pixels above the bottom of the form's client area.
            button.Top = form.ClientSize.Height - button.Height - 50;

            form.Controls.Add(materialLabel);
            form.Controls.Add(materialBox);
            form.Controls.Add(thicknessLabel);
            form.Controls.Add(thicknessTextBox);
            form.Controls.Add(button);

            // Blocks until the form closes; setting DialogResult in SelectButtonClicked closes it.
            form.ShowDialog();
        }

        private void SelectButtonClicked(object sender,
           System.EventArgs e)
        {

            // With no inputs registered, this counts the outputs; the new output is numbered count
            // + 1. For example, with two outputs, material item "A(1)" and thickness "10" give
            // "A(1)::10(3)".
            int count = Params.Count();

            // This is null when nothing is chosen, which concatenates as empty text.
            string materialType = (string)materialBox.SelectedItem;



            (sender as Control).FindForm().DialogResult = DialogResult.OK;

            // The display name and the stored value are the same string.
            string name = materialType + "::" + thicknessTextBox.Text + "(" + (count + 1) + ")";
            string dataValue = materialType + "::" + thicknessTextBox.Text + "(" + (count + 1) + ")";




            var outputParam = new Grasshopper.Kernel.Parameters.Param_GenericObject();

            outputParam.Optional = true;
            outputParam.Name = name;
            outputParam.NickName = name;
            outputParam.SetPersistentData(dataValue);
            dataList.Add(name);
            DataDict.Add(count + 1, dataValue);
            // OnParametersChanged and ExpireSolution then refresh the component and recompute it,
            // so SolveInstance sends the new string out.
            Params.RegisterOutputParam(outputParam, count + 1);
            Params.OnParametersChanged();
            this.ExpireSolution(true);

        }


        #endregion
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // Each output sends the first item of the first branch of its own persistent data,
            // which is the string set when that output was created.
            for (int k = 0; k < Params.Output.Count; k++)
                DA.SetData(k, ((Grasshopper.Kernel.Parameters.Param_GenericObject)this.Params.Output[k]).PersistentData[0][0]);

        }

        #region ICONS

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => ZalviVio.Properties.Resources.mat_thick_family;

        #endregion
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("f09c8490-8352-40e4-aeea-66129fa0eefa");

        #region DATA SAVING 

        /// <summary>
        /// The output count is stored directly on the writer, and this is the value Read looks for.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            GH_IO.Serialization.GH_LooseChunk chunk = new GH_IO.Serialization.GH_LooseChunk("GhcSkyCivMatThick");
            chunk.SetGuid("MatThickId", InstanceGuid);
            var outputCount = Params.Output.Count;
            chunk.SetInt32("MatThickOutputCount", outputCount);
            writer.SetInt32("MatThickOutputCount", outputCount);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var outputCount = 0;

            if (reader.ItemExists("MatThickOutputCount"))
            {
                outputCount = reader.GetInt32("MatThickOutputCount");

                // Rebuilds outputs numbered 1 to the count; a number with no DataDict entry leaves
                // that output's name null.
                for (int i = 1; i <= outputCount; i++)
                {

                    Grasshopper.Kernel.Parameters.Param_GenericObject outputParam = new Grasshopper.Kernel.Parameters.Param_GenericObject();

                    string dataVal;

                    DataDict.TryGetValue(i, out dataVal);

                    outputParam.Name = dataVal;
                    outputParam.NickName = dataVal;
                    this.Params.RegisterOutputParam(outputParam);

                }
            }


            return base.Read(reader);
        }

        #endregion

        #region HTTP

        /// <summary>
        /// Fills the combo box with one "name(id)" entry per non-empty element of the materials
        /// JSON array.
        /// </summary>
        private void GetMaterialData()
        {

            materialBox.Text = "";
            materialBox.Items.Clear();
            materialBox.BeginUpdate();

            var dataStr = MaterialUtil.GetMaterialJson();

            // A null result shows a message and leaves the box empty; EndUpdate still runs so the
            // box redraws.
            if (dataStr == null)
            {
                MessageBox.Show("materials_metric.json is not found. ");
                materialBox.EndUpdate();
                return;
            }

            JArray matObj = JArray.Parse(dataStr);

            // Null or empty tokens are skipped, and each remaining one needs numeric id and string
            // name fields for the casts to succeed.
            List<MaterialDB> materialList = matObj.Where(y => y != null && y.HasValues)
               .Select(x => new MaterialDB()
               {
                   Id = (int)x["id"],
                   Name = (string)x["name"]

               }).ToList();


            foreach (var data in materialList)
            {
                materialBox.Items.Add(data.Name + "(" + data.Id + ")");
            }


            materialBox.EndUpdate();



        }


        #endregion

        public override void ExpireSolution(Boolean recompute)
        {

            base.ExpireSolution(recompute);

        }

    }
}
