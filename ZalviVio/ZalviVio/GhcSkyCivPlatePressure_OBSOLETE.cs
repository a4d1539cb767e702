using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using CalvaDor.Models;
using Constants;
using ZalviVioUtil;
using Grasshopper.GUI.Canvas;
using ZalviVio.CalvaDor;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using GH_IO;
using GH_IO.Serialization;
using Newtonsoft.Json;
using System.Windows.Forms.VisualStyles;
using Grasshopper;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using ZalviVio.Util;



namespace ZalviVio
{




    /// <summary>
    /// Component class
    /// </summary>
    public class GhcSkyCivPlatePressure_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Holds at most one entry, keyed by the output parameter count at the time Apply was
        /// pressed; null until the dialog is applied or a saved document is read.
        /// </summary>
        private Dictionary<string, CalvaDorPressureDefinition> PlatePressures;

        private TextBox fxBox = null;
        private TextBox fyBox = null;
        private TextBox fzBox = null;
        private TextBox loadGroupBox = null;
        private ComboBox axisBox = null;
        public GhcSkyCivPlatePressure_OBSOLETE() : base("SkyCivPlatePressure", "Plate Pressure",
            "Component to Apply Pressure to the Plate",
            "SkyCiv", IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Use the pManager object to register your output parameters.
            // You can often supply default values when creating parameters.
            // All parameters must have the correct access type. If you want 
            // to import lists or trees of values, modify the ParamAccess flag.
            pManager.AddGenericParameter("PlatePressures", "PlatePressures", "PlatePressures", GH_ParamAccess.item);
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // The wrapper is built but never passed on; the raw dictionary goes to the output, so
            // a null dictionary sets the output to null.
            IGH_Goo wrapper = new GH_ObjectWrapper(PlatePressures);
            DA.SetData("PlatePressures", PlatePressures);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Serializing a null dictionary writes the JSON text "null", which Read turns back
            // into a null dictionary.
            var chunk = writer.CreateChunk("CustomPlatePressureData");
            var serializedPlatePressure = JsonConvert.SerializeObject(this.PlatePressures);
            chunk.SetString("PlatePressure", serializedPlatePressure);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Documents saved without this chunk return null here, and ItemExists would then
            // throw, so Read expects every saved copy of this component to carry the chunk.
            var chunk = reader.FindChunk("CustomPlatePressureData");
            if (chunk.ItemExists("PlatePressure"))
            {
                var serializedPlatePressure = chunk.GetString("PlatePressure");
                this.PlatePressures = JsonConvert.DeserializeObject<Dictionary<string, CalvaDorPressureDefinition>>(serializedPlatePressure);
            }
            return base.Read(reader);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // The dialog is the only way to set pressures; the component has no inputs, so the
            // values live only in the field and the saved document.
            GH_DocumentObject.Menu_AppendItem(menu, "Apply Pressure", new EventHandler(ApplyPressures));

        }

        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return Properties.Resources.plate_pressure;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        /// 
        public override Guid ComponentGuid
        {
            get { return new Guid("2743801a-10a1-43f5-9fa5-1bbf0c182bde"); }
        }

        private void ApplyPressures(Object sender, EventArgs e)
        {
            var plateApplyPressureForm = new Form();
            plateApplyPressureForm.Width = 500;
            plateApplyPressureForm.Height = 250;
            plateApplyPressureForm.StartPosition = FormStartPosition.Manual;
            plateApplyPressureForm.Text = "Plate Pressures";
            Grasshopper.GUI.GH_WindowsFormUtil.CenterFormOnCursor(plateApplyPressureForm, true);
            var applyButton = new Button();
           

            var settingsUtil = new SettingsUtil();
            // Only the label units come from the document settings; the typed numbers are stored
            // as entered, with no unit conversion.
            var units = settingsUtil.GetUnitSystemObject(OnPingDocument());

            var xMagLabel = new Label();
            xMagLabel.Location = new System.Drawing.Point(50, 30);
            xMagLabel.Size = new System.Drawing.Size(40, 30);
            xMagLabel.Text = "X-Mag(" + units.PressureDisplay + ")";

            var yMagLabel = new Label();
            yMagLabel.Location = new System.Drawing.Point(110, 30);
            yMagLabel.Size = new System.Drawing.Size(40, 30);
            yMagLabel.Text = "Y-Mag(" + units.PressureDisplay + ")";

            var zMagLabel = new Label();
            zMagLabel.Location = new System.Drawing.Point(170, 30);
            zMagLabel.Size = new System.Drawing.Size(40, 30);
            zMagLabel.Text = "Z-Mag(" + units.PressureDisplay + ")";

            var loadGroupLabel = new Label();
            loadGroupLabel.Location = new System.Drawing.Point(230, 30);
            loadGroupLabel.Size = new System.Drawing.Size(40, 30);
            loadGroupLabel.Text = "Load Group ";

            var axisLabel = new Label();
            axisLabel.Location = new System.Drawing.Point(320, 30);
            axisLabel.Size = new System.Drawing.Size(70, 30);
            axisLabel.Text = "Axis";

            applyButton.Text = "Apply Pressures ";
            applyButton.Width = 300;
            applyButton.Height = 32;
            applyButton.Left = 50;
            applyButton.Click += new EventHandler(applyButtonClicked);

            fxBox = new TextBox();
            fxBox.Location = new System.Drawing.Point(50, 60);
            fxBox.Text = "0";
            fxBox.Width = 50;
            fxBox.Height = 32;
            fxBox.Left = 50;
            fxBox.Top = 60;

            fyBox = new TextBox();           
            fyBox.Location = new System.Drawing.Point(110, 60);
            fyBox.Text = "0";
            fyBox.Width = 50;
            fyBox.Height = 32;
            fyBox.Left = 110;
            fyBox.Top = 60;

            fzBox = new TextBox();
            fzBox.Location = new System.Drawing.Point(170, 60);
            fzBox.Text = "0";
            fzBox.Width = 50;
            fzBox.Height = 32;
            fzBox.Left = 170;
            fzBox.Top = 60;

            loadGroupBox = new TextBox();
            loadGroupBox.Location = new System.Drawing.Point(230, 60);
            loadGroupBox.Text = "LG";
            loadGroupBox.Width = 70;
            loadGroupBox.Height = 32;
            loadGroupBox.Left = 230;
            loadGroupBox.Top = 60;

            axisBox = new ComboBox();
            // DropDown style lets the user type free text, so SelectedItem can be null when Apply
            // is pressed; the Apply handler then keeps the stored pressures.
            axisBox.DropDownStyle = ComboBoxStyle.DropDown;
            axisBox.Location = new System.Drawing.Point(loadGroupLabel.Location.X, 60);
            axisBox.Left = 320;
            axisBox.Top = 60;
            axisBox.Items.Add("Local");
            axisBox.Items.Add("Global");
            // Index 1 is "Global", so all three assignments select the same default.
            axisBox.SelectedText = "Global";
            axisBox.SelectedIndex = 1;
            axisBox.SelectedItem = "Global";


            // Prefills the dialog from the first stored pressure so reopening it shows the last
            // applied values.
            if (PlatePressures != null && PlatePressures.Count > 0)
            {
                var pressures = this.PlatePressures.Values.ToList().ToArray();                
                var pressure = pressures[0];               
                this.loadGroupBox.Text = pressure.LoadGroup;                
                // Numbers are written in the current culture here and parsed back with the current
                // culture in the Apply handler, so the round trip stays consistent on one machine.
                this.fxBox.Text = pressure.XMag.ToString();
                this.fyBox.Text = pressure.YMag.ToString();
                this.fzBox.Text = pressure.ZMag.ToString();
                this.loadGroupBox.Text = pressure.LoadGroup != null ? pressure.LoadGroup.ToString() : "";
                // Stored axes are lower case; title casing maps "local"/"global" back to the
                // "Local"/"Global" items, otherwise the selection is left unchanged.
                this.axisBox.SelectedItem = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(pressure.Axes);                                
            }


            // Placed 50 pixels above the bottom of the client area after the form size is fixed.
            applyButton.Top = plateApplyPressureForm.ClientSize.Height - applyButton.Height - 50;
            plateApplyPressureForm.Controls.Add(xMagLabel);
            plateApplyPressureForm.Controls.Add(fxBox);
            plateApplyPressureForm.Controls.Add(yMagLabel);
            plateApplyPressureForm.Controls.Add(fyBox);
            plateApplyPressureForm.Controls.Add(zMagLabel);
            plateApplyPressureForm.Controls.Add(fzBox);
            plateApplyPressureForm.Controls.Add(loadGroupLabel);
            plateApplyPressureForm.Controls.Add(loadGroupBox);
            plateApplyPressureForm.Controls.Add(axisLabel);
            plateApplyPressureForm.Controls.Add(axisBox);
            plateApplyPressureForm.Controls.Add(applyButton);
            plateApplyPressureForm.ShowDialog();

        }

        private void applyButtonClicked(Object sender, EventArgs e)
        {            
            // Empty or non-numeric text, or an axis typed instead of picked, leaves the dialog open
            // and the stored pressures as they are.
            if (!Double.TryParse(fxBox.Text, out double xMag) || !Double.TryParse(fyBox.Text, out double yMag) || !Double.TryParse(fzBox.Text, out double zMag) || axisBox.SelectedItem == null)
                return;
            // Each apply replaces all earlier pressures, so the component carries exactly one
            // definition.
            PlatePressures = new Dictionary<string, CalvaDorPressureDefinition>();
            // The key is the parameter count, which is 1 here (one output, no inputs), so the key
            // is always "1".
            var index = this.Params.Count();
            var pressure = new CalvaDorPressureDefinition();
            pressure.XMag = xMag;
            pressure.YMag = yMag;
            pressure.ZMag = zMag;
            pressure.LoadGroup = loadGroupBox.Text;
            // Lower-cased to match what the dialog prefill above expects when title casing it
            // back.
            pressure.Axes = CultureInfo.CurrentCulture.TextInfo.ToLower(axisBox.SelectedItem.ToString());
            PlatePressures.Clear();
            PlatePressures.Add(index.ToString(), pressure);
            (sender as Control).FindForm().DialogResult = System.Windows.Forms.DialogResult.OK;
            // Persistent data is set on the output parameter as well as being returned from
            // SolveInstance; ExpireSolution(true) reruns the solution so downstream components see
            // the new value.
            this.Params.Output[0].ClearData();                        
            (this.Params.Output[0] as Param_GenericObject).SetPersistentData(PlatePressures);
            this.ExpireSolution(true);
            
                   
        }





    }

}
