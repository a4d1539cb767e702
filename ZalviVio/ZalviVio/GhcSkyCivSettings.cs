/*
 * Grasshopper component that outputs one CalvaDorUnits object built from a unit-system name. The
 * name starts as "Metric". Its menu item opens SkyCivSettingsForm, and that form's Apply button
 * takes the selected name, rebuilds the units object, puts it on the output as persistent data and
 * asks the whole document for a new solution. The name is saved under the "UnitSystem" key and
 * restored by Read. The form's help link opens LinkConstants.HELP_LINK and shows a message if that
 * fails.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using GH_IO.Serialization;

using ZalviVio.CalvaDor;
using ZalviVio.Forms;
using ZalviVio.Constants;
using Rhino;

namespace ZalviVio
{
    /// <summary>
    /// Exposes the unit system as one settings object. It is "Metric" until a saved file supplies
    /// another value or the settings form applies one.
    /// </summary>
    public class GhcSkyCivSettings : GH_Component
    {
        public GhcSkyCivSettings()
            : base("SkyCivSettings", "Settings", "Component for Setting the system wide values for configuration",
                "SkyCiv", "Settings")
        { }


        //------MAIN GH COMPONENT FUNCTIONALITY------

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Item access: one units object per solution.
            pManager.AddGenericParameter("Settings", "Settings", "Settings", GH_ParamAccess.item);
        }


        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Apply Settings", new EventHandler(this.OpenSettingsBox));
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Sends the current unitsObj by output name. It is never null, because the field
            // starts with a Metric instance.
            DA.SetData("Settings", unitsObj);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            GH_IO.Serialization.GH_LooseChunk chunk = new GH_IO.Serialization.GH_LooseChunk("SkyCivSettingsArchive");
          
            chunk.SetString("UnitSystem", unitSystem);
            // The key is written straight to the writer, which is where Read looks for it.
            writer.SetString("UnitSystem", unitSystem);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Files saved without the key keep the "Metric" default. The restored units are put on
            // the output after the base restore, as Apply does, where the model reads them.
            bool read = base.Read(reader);
            if (reader.ItemExists("UnitSystem"))
            {
                string us = reader.GetString("UnitSystem");
                unitSystem = us;
                unitsObj = new CalvaDorUnits(us);
                SetUnitsOutput(unitsObj);
            }

            return read;
        }

        private ComboBox unitSysBox = null;
        private string unitSystem = "Metric";
        /// <summary>
        /// Kept in step with unitSystem by Read and ApplyChangedSettings, which always replace both
        /// together.
        /// </summary>
        private CalvaDorUnits unitsObj = new CalvaDorUnits("Metric");

        private void WriteSettings(object sender, GH_DocFilePathEventArgs e)
        {
            string us = (string)unitSysBox.SelectedItem;
            CalvaDorUnits unitsObj = new CalvaDorUnits(us);
            this.unitsObj = unitsObj;
            SetUnitsOutput(unitsObj);
        }

        /// <summary>
        /// Clears the output's data and makes the given object its only persistent value. Both Read
        /// and ApplyChangedSettings route through here.
        /// </summary>
        private void SetUnitsOutput(CalvaDorUnits unitObj)
        {

            Params.Output[0].ClearData();
            ((Param_GenericObject)Params.Output[0]).SetPersistentData(new object[] { unitObj }); // Appending input values
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.settings;
            }
        }

        public override Guid ComponentGuid => new Guid("a1992e5a-e0cd-4911-a4f6-a26de24eb0b7");

        private void OpenSettingsBox(object sender, EventArgs e)
        {
            //This is the new form for Unit system entry
            SkyCivSettingsForm skyCivSettingsForm = new SkyCivSettingsForm();
            // Keeps the form's combo box in a field so ApplyChangedSettings can read the
            // selection. Each opening replaces it.
            unitSysBox = skyCivSettingsForm.UnitSystemBox;
            skyCivSettingsForm.ApplyButton.Click += ApplyChangedSettings;
            skyCivSettingsForm.HelpLink.LinkClicked += HelpLinkClicked;
            skyCivSettingsForm.ShowDialog();
          

        }

        private void HelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                ((LinkLabel)sender).LinkVisited = true;
                // Any exception from starting the link is caught and reported in a message box
                // instead of propagating.
                System.Diagnostics.Process.Start(LinkConstants.HELP_LINK);
            } catch (System.Exception)
            {
                MessageBox.Show("Unable to open link that was clicked.");
            }
        }

        private void ApplyChangedSettings(object sender, EventArgs e)
        {
            // Casting the selection yields null when nothing is selected, and that null is passed
            // on unchanged.
            string us = (string)unitSysBox.SelectedItem;
            unitSystem = us;
            unitsObj = new CalvaDorUnits(us);
            SetUnitsOutput(unitsObj);
            (sender as Control).FindForm().DialogResult = DialogResult.OK;

            // Forces component to recompute
            if (this.OnPingDocument() != null)
            {
                // NewSolution(true) expires every object in the document. Components that read the
                // units recompute along with this one.
                this.OnPingDocument().NewSolution(true);
            };
        }
    }
}
