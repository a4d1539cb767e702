/*
 * Builds a material from seven user inputs (class, name, elastic modulus, density, Poisson's
 * ratio, yield and ultimate strength) and outputs it as a generic object. SolveInstance reads the
 * inputs by index, so those indices must keep matching the order in RegisterInputParams. Write
 * stores the output count, and Read uses it to add outputs before the base class reads the rest.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Constants;
using Rhino.UI;

namespace ZalviVio.Components.Mat
{
    public class SkyCivMaterialCustom : BaseComponent
    {
        ComboBox materialBox = null;
        List<string> dataList = new List<string>();
        List<string> materialList = new List<string>();

        /// <summary>
        /// Maps an output position, counted from 1, to the name and nickname Read gives an output
        /// it adds.
        /// </summary>
        Dictionary<int, string> DataDict = new Dictionary<int, string>();

        public SkyCivMaterialCustom() : base("SkyCivMaterialCustom", "CustomMaterial", "Component for creating material by specifying custom properties manually.", "SkyCiv", IconConstants.MATERIALS_SUBCATEGORY_NAME) { }
        /// <summary>
        /// Registration order fixes the indices SolveInstance reads: 0 Class, 1 Name, 2 E, 3
        /// density, 4 Poisson, 5 Fy, 6 Fu. Class, Name and Poisson's ratio have defaults; E,
        /// density, Fy and Fu do not.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Class", "C", "Class of the Material", GH_ParamAccess.item, "Steel");
            pManager.AddTextParameter("Name", "N", "Name of the Material", GH_ParamAccess.item, "");
            pManager.AddNumberParameter("Young Modulus", "E", "Modulus of Elasticity of the Material", GH_ParamAccess.item);
            pManager.AddNumberParameter("Density", "ρ", "Density of the Material", GH_ParamAccess.item);
            pManager.AddNumberParameter("Poisson's Ratio", "ν", "Poisson's ratio for isotropic materials.", GH_ParamAccess.item, 0.27);
            pManager.AddNumberParameter("Yield Strength", "Fy", "Yield Strength of the Material.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Ultimate Strength", "Fu", "Ultimate Strength of the Material.", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material", "M", "Created Material object", GH_ParamAccess.item);
        }

        /// <summary>
        /// Fills a local drop-down with the two class names, then appends a "Class" item to that
        /// same menu.
        /// </summary>
        private void ClassMenuItemClicked(object sender, EventArgs e)
        {
            ToolStripDropDown menu = new ToolStripDropDown();

            menu.Items.Add("Wood");
            menu.Items.Add("Steel");
            
            Menu_AppendItem(menu, "Class");
        }

        private void Menu_PanelTypeChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // Only a menu item whose Tag is a PanelType leads to a new solution; any other sender
            // is ignored.
            if (item != null && item.Tag is PanelType)
            {
                this.ExpireSolution(true);
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // GetData's result is not checked, so an input with no data leaves its local at the
            // value set here; for example, E stays 0.0 when nothing is connected, since that input
            // has no default.
            string Class = "Steel";
            string Name = "";
            double Density = 0.0;
            double youngModulus = 0.0;
            double Poisson = 0.0;
            double YieldStrength = 0.0;
            double Fu = 0.0; // Ultimate strength
            string[] input = {"Steel", "Aluminium", "Concrete", "Wood", "Other"};
            // Runs on every solve, before any input is read, with the five class names listed
            // above.
            CustomValueLists("Class", "Class", 0, input, false, false);

            DA.GetData(0, ref Class);
            DA.GetData(1, ref Name);
            DA.GetData(2, ref youngModulus);
            DA.GetData(3, ref Density);
            DA.GetData(4, ref Poisson);
            DA.GetData(5, ref YieldStrength);
            DA.GetData(6, ref Fu);

            // Every material made here gets 1 as its first argument, and Class is passed last
            // although it is input 0.
            Material material = new Material(1, Name, youngModulus, Density, Poisson, YieldStrength, Fu, Class);

            DA.SetData(0, material);
            // Numbers it among the document's materials, as SkyCivMaterialDB's lookup does.
            Util.MaterialUtil.GetAllMaterials(OnPingDocument());
        }

        protected override Bitmap Icon => Properties.Resources.mat_thick_family;

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            GH_IO.Serialization.GH_LooseChunk chunk = new GH_IO.Serialization.GH_LooseChunk("GhcSkyCivMatThick");
            chunk.SetGuid("MatThickId", this.InstanceGuid);

            // Counts every output, including any Read added, so the number saved matches what the
            // component currently shows.
            int OutputCount = this.Params.Output.Count;
            chunk.SetInt32("MatThickOutputCount", OutputCount);
            // The output count is stored so Read can add any outputs beyond those
            // RegisterOutputParams makes when the file is loaded.
            writer.SetInt32("MatThickOutputCount", OutputCount);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            int OutputCount = 0;
            // A file without this key adds no outputs and goes straight to base.Read.
            if (reader.ItemExists("MatThickOutputCount"))
            {
                OutputCount = reader.GetInt32("MatThickOutputCount");

                // Only outputs beyond those RegisterOutputParams made are added. When an id has no
                // entry in DataDict, TryGetValue sets nickname to null, and the new output gets a
                // null name and nickname.
                for (int OutputId = this.Params.Output.Count + 1; OutputId <= OutputCount; OutputId++)
                {
                    // For example, a file that stored 3 when RegisterOutputParams made 1 runs the
                    // loop for ids 2 and 3, adding two generic outputs.
                    Param_GenericObject mt = new Param_GenericObject();
                    string nickname;
                    DataDict.TryGetValue(OutputId, out nickname);
                    mt.Name = nickname;
                    mt.NickName = nickname;
                    this.Params.RegisterOutputParam(mt);
                }
            }
            // The extra outputs are registered first so they exist when the base class reads the
            // saved parameter data.
            return base.Read(reader);
        }

        public override Guid ComponentGuid
        {
            // Grasshopper matches saved components to this type by this fixed GUID, so changing it
            // stops existing files from loading them as this component.
            get { return new Guid("27F62540-036D-418D-A10E-AA5348BF11F7"); }
        }

        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }
    }
}
