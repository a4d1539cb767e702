/*
 * Grasshopper component that holds one self-weight load, built from three gravity factors and a
 * load-group name, with no inputs and one output. Its right-click menu item opens a modal dialog
 * whose text boxes start with the last applied values, or with defaults. The dialog's Apply button
 * parses the boxes into a CalvaDorSelfWeight and stores it in SelfWeightObj. It then renames the
 * output after the values and expires the solution, so SolveInstance sends the new object. Write
 * and Read keep SelfWeightObj across saves as a JSON string in a custom chunk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Newtonsoft.Json;

using ZalviVio.CalvaDor;
using Grasshopper.GUI;

namespace ZalviVio
{
    public class GhcSkyCivSelfWeight_OBSOLETE : GH_Component
    {
        public GhcSkyCivSelfWeight_OBSOLETE()
            : base("SkyCivSelfWeight", "Self Weight", "Component to Apply Self Weight to the Model",
                "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        { }


        //------MAIN GH COMPONENT FUNCTIONALITY------

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The Apply handler later overwrites this output's Name and NickName with a summary of
            // the applied values.
            pManager.AddGenericParameter("SelfWeight", "SelfWeight", "SelfWeight", GH_ParamAccess.list);
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Apply Self Weight", new EventHandler(this.ApplySelfWeight));

        }

        public override GH_Exposure Exposure => GH_Exposure.hidden; // Hide in release version

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Sends the last applied or restored object, which stays null until Apply runs or a
            // saved file supplies one.
            DA.SetData(0, SelfWeightObj);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Adding a chunk let's us save data across serialization
            var chunk = writer.CreateChunk("CustomSelfWeightData");
            // A null object serializes to the JSON text "null", which Read turns back into null.
            string SelfJSON = JsonConvert.SerializeObject(SelfWeightObj);
            chunk.SetString("SelfWeight", SelfJSON);

            // The chunk is filled before base.Write so it is saved together with the component's
            // own data.
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Look for our chunk
            var chunk = reader.FindChunk("CustomSelfWeightData");
            // Files without the chunk or the key leave SelfWeightObj as it was.
            if (chunk != null)
            {
                // Use our chunk to read from file
                if (chunk.ItemExists("SelfWeight"))
                {
                    string jsonString = chunk.GetString("SelfWeight");
                    SelfWeightObj = JsonConvert.DeserializeObject<CalvaDorSelfWeight>(jsonString);
                }
            }
            return base.Read(reader);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.self_weight;
            }
        }

        public override Guid ComponentGuid => new Guid("6eaa1283-9d1c-4adc-a436-f11cfb2d6772");


        //------Settings to Assign Self Weight Component------

        private TextBox fxBox = null;
        /// <summary>
        /// The four boxes are replaced each time the dialog opens, and ApplyButtonClicked reads
        /// these fields, so it always sees the boxes of the latest dialog.
        /// </summary>
        private TextBox fyBox = null;
        private TextBox fzBox = null;
        private TextBox loadGroupBox = null;

        private Dictionary<string, CalvaDorSelfWeight> SelfWeights = null;
        /// <summary>
        /// Shared state: set by the Apply handler and by Read, and read by SolveInstance, Write and
        /// the dialog when it prefills its boxes.
        /// </summary>
        private CalvaDorSelfWeight SelfWeightObj = null;
        /// <summary>
        /// Builds the dialog in code on each call, places it at the cursor and wires its button to
        /// ApplyButtonClicked before showing it modally.
        /// </summary>
        private void ApplySelfWeight(object sender, EventArgs e)
        {
            Form SelfForm = new Form();
            SelfForm.Width = 500;
            SelfForm.Height = 250;
            SelfForm.StartPosition = FormStartPosition.Manual;
            SelfForm.Text = "Self Weight";
            GH_WindowsFormUtil.CenterFormOnCursor(SelfForm, true);

            Button ApplyButton = new Button();

            Label FXLabel = new Label();
            FXLabel.Location = new Point(50, 30);
            FXLabel.Size = new Size(70, 30);
            FXLabel.Text = "X Gravity";

            Label FYLabel = new Label();
            FYLabel.Location = new Point(130, 30);
            FYLabel.Size = new Size(70, 30);
            FYLabel.Text = "Y Gravity";

            Label FZLabel = new Label();
            FZLabel.Location = new Point(210, 30);
            FZLabel.Size = new Size(70, 30);
            FZLabel.Text = "Z Gravity";

            Label loadGroupLabel = new Label();
            loadGroupLabel.Location = new Point(290, 30);
            loadGroupLabel.Size = new Size(70, 30);
            loadGroupLabel.Text = "Load Group ";

            ApplyButton.Text = "Apply Self  Weight ";
            ApplyButton.Width = 300;
            ApplyButton.Height = 32;
            ApplyButton.Left = 50;

            ApplyButton.Click += new EventHandler(this.ApplyButtonClicked);

            // With nothing applied yet, the boxes start at 0, -1, 0 and "LG".
            fxBox = new TextBox();
            fxBox.Location = new Point(50, 60);
            fxBox.Text = "0";
            fxBox.Width = 50;
            fxBox.Height = 32;
            fxBox.Left = 50;
            fxBox.Top = 60;
            fyBox = new TextBox();
            fyBox.Location = new Point(130, 60);
            fyBox.Text = "-1";
            fyBox.Width = 50;
            fyBox.Height = 32;
            fyBox.Left = 130;
            fyBox.Top = 60;
            fzBox = new TextBox();
            fzBox.Location = new Point(210, 60);
            fzBox.Text = "0";
            fzBox.Width = 50;
            fzBox.Height = 32;
            fzBox.Left = 210;
            fzBox.Top = 60;
            loadGroupBox = new TextBox();
            loadGroupBox.Location = new Point(290, 60);
            loadGroupBox.Text = "LG";
            loadGroupBox.Width = 50;
            loadGroupBox.Height = 32;
            loadGroupBox.Left = 290;
            loadGroupBox.Top = 60;

            // Overwrites the defaults with the current object. A null load group shows as an empty
            // box.
            if (SelfWeightObj != null)
            {
                var selfW = SelfWeightObj;
                loadGroupBox.Text = selfW.LoadGroup;
                fxBox.Text = selfW.XMag.ToString();
                fyBox.Text = selfW.YMag.ToString();
                fzBox.Text = selfW.ZMag.ToString();
                loadGroupBox.Text = selfW.LoadGroup != null ? selfW.LoadGroup.ToString() : "";
            }





            // Places the button 50 pixels above the bottom of the client area, at
            // ClientSize.Height - 82 for its 32 pixel height.
            ApplyButton.Top = SelfForm.ClientSize.Height - ApplyButton.Height - 50;

            SelfForm.Controls.Add(FXLabel);
            SelfForm.Controls.Add(fxBox);
            SelfForm.Controls.Add(FYLabel);
            SelfForm.Controls.Add(fyBox);
            SelfForm.Controls.Add(FZLabel);
            SelfForm.Controls.Add(fzBox);
            SelfForm.Controls.Add(loadGroupLabel);
            SelfForm.Controls.Add(loadGroupBox);
            SelfForm.Controls.Add(ApplyButton);
            // Blocks until the Apply handler sets DialogResult or the user closes the window.
            // Closing without Apply leaves SelfWeightObj unchanged.
            SelfForm.ShowDialog();

        }

        /// <summary>
        /// Double.Parse uses the current culture and throws on text that is not a number. A throw
        /// happens before SelfWeightObj is assigned, so the previous object is kept.
        /// </summary>
        private void ApplyButtonClicked(object sender, EventArgs e)
        {

            SelfWeights = new Dictionary<string, CalvaDorSelfWeight>();

            var count = Params.Count();

            CalvaDorSelfWeight selfweight = new CalvaDorSelfWeight();
            selfweight.XMag = Double.Parse(fxBox.Text);
            selfweight.YMag = Double.Parse(fyBox.Text);
            selfweight.ZMag = Double.Parse(fzBox.Text);
            selfweight.LoadGroup = loadGroupBox.Text;

            SelfWeightObj = selfweight;

            // With the default boxes, the output is named "0/-1/0/LG".
            string outputName = selfweight.XMag.ToString() + "/" + selfweight.YMag.ToString() + "/" + selfweight.ZMag.ToString() + "/" + selfweight.LoadGroup;
            Params.Output[0].ClearData();
            Params.Output[0].Name = outputName;
            Params.Output[0].NickName = outputName;
            ((Param_GenericObject)Params.Output[0]).SetPersistentData(new object[] { SelfWeightObj });
            

            (sender as Control).FindForm().DialogResult = DialogResult.OK;

            // Setting DialogResult closes the modal dialog. Expiring with recompute makes
            // SolveInstance send the new object downstream.
            ExpireSolution(true);
        }
    }
}
