/*
 * Outputs one material picked by name from a JSON list, together with that material as JSON text.
 * A context menu offers seven names; SelectMaterial stores the clicked label in materialSelected,
 * ticks the matching flag and re-solves. SolveInstance parses the JSON array, keeps entries whose
 * name equals materialSelected and maps their fields into Material objects. The first match is
 * output, unless the document already holds a material of that name, which then replaces it on
 * both outputs. Write and Read persist only materialSelected, so the tick flags start false after
 * loading.
 */
using Constants;
using Grasshopper.Kernel;
using ZalviVio.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalviVio.Components.Mat
{
    public class SkyCivMaterialDB : GH_Component
    {
        /// <summary>
        /// These labels are shown in the menu and, through SelectMaterial, become the name compared
        /// with each JSON entry's "name", so each must equal that text exactly.
        /// </summary>
        private const String STRUCTURAL_STEEL = "Structural Steel";
        private const String ALUMINIUM = "Aluminium";
        private const String PLASTIC = "Carbon Fibre Reinforced Plastic";
        private const String CONCRETE = "Concrete";
        private const String HIGH_STR_CONCRETE = "Concrete High Strength";
        private const String OAKWOOD = "OAKWOOD";
        private const String GLASS = "GLASS";

        /// <summary>
        /// Set only by SelectMaterial and Read; SolveInstance compares JSON names against it
        /// exactly, including case.
        /// </summary>
        private String materialSelected = "";
        private List<string> dataList = new List<string>();
        private List<string> materialList = new List<string>();
        private Dictionary<int, string> DataDict = new Dictionary<int, string>();

        /// <summary>
        /// One flag per menu item; UnCheckEverything followed by the switch in SelectMaterial keeps
        /// at most one of them true.
        /// </summary>
        private bool SteelChecked = false;
        private bool AlumChecked = false;
        private bool PlasticChecked = false;
        private bool ConcreteChecked = false;
        private bool HSConcreteChecked = false;
        private bool OakwoodChecked = false;
        private bool GlassChecked = false;

        public SkyCivMaterialDB() : base("SkyCivMaterialDB", "MaterialDB", "Component for creating material by selecting fixed materials from SkyCiv DB.", "SkyCiv", IconConstants.MATERIALS_SUBCATEGORY_NAME) { }
        protected override void RegisterInputParams(GH_InputParamManager pManager) { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Material Output", "Mt", "Created Material object", GH_ParamAccess.item);
            pManager.AddTextParameter("Properties", "P", "Material Properties", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            var data = MaterialUtil.GetMaterialJson();
            // With no JSON text, a message box appears on each solve and neither output is set.
            if(data == null) {
                MessageBox.Show("materials_metric.json is not found. ");
                return;
            }

            var jarray = JArray.Parse(data);
            // The null and HasValues checks skip empty entries before any field is indexed; an
            // entry without "name" casts to null and so never equals a menu label.
            var foundMaterials =
            (from x in jarray
             where ((x != null && x.HasValues && (String)x["name"] == materialSelected))
             select new global::CalvaDor.Models.Material()
             {
                 // Each numeric field falls back to 0 when its key is missing or its text is
                 // blank: "density": "" gives 0, while "density": 7850 gives 7850.0.
                 Name = (String)x["name"],
                 Density = (x["density"] != null && !String.IsNullOrWhiteSpace(x["density"].ToString())) ? (double)x["density"] : 0,
                 Elasticity_modulus = (x["elasticity_modulus"] != null && !String.IsNullOrWhiteSpace(x["elasticity_modulus"].ToString())) ? (double)x["elasticity_modulus"] : 0,
                 Poissons_ratio = (x["poissons_ratio"] != null && !String.IsNullOrWhiteSpace(x["poissons_ratio"].ToString())) ? (double)x["poissons_ratio"] : 0,
                 YieldStrength = (x["yield_strength"] != null && !String.IsNullOrWhiteSpace(x["yield_strength"].ToString())) ? (double)x["yield_strength"] : 0,
                 UltimateStrength = (x["ultimate_strength"] != null && !String.IsNullOrWhiteSpace(x["ultimate_strength"].ToString())) ? (double)x["ultimate_strength"] : 0,
                 Class = (String)x["class"],
             }).ToList();

            // With no matching entry, both outputs stay unset.
            if (foundMaterials.Count > 0)
            {
                var material = foundMaterials[0];
                DA.SetData(0, material);

                // A material of the same name already collected from the document takes
                // precedence: Find returns the first one, and the second SetData replaces the
                // database version on output 0.
                List<Material> documentMaterials = MaterialUtil.GetAllMaterials(OnPingDocument());

                Material foundMaterial = documentMaterials.Find(x => x.Name == material.Name);

                if (foundMaterial != null)
                {
                    material = foundMaterial;
                    DA.SetData(0, material);
                }

                // Serialized after that replacement, so the JSON text describes whichever material
                // output 0 now holds.
                string propertiesJson = JsonConvert.SerializeObject(material);
                DA.SetData(1, propertiesJson);
            }
        }

        protected override Bitmap Icon => Properties.Resources.mat_thick_family;

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Read restores the selection only when this GUID key is present, so the two keys must
            // be written together.
            writer.SetGuid("MatDBId_V2", this.InstanceGuid);
            writer.SetString("MatDB", materialSelected);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            if (reader.ItemExists("MatDBId_V2"))
            {
                materialSelected = reader.GetString("MatDB");
            }
            return base.Read(reader);
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("3EECA5FE-2008-445C-BA3A-78F72EE8933C"); }
        }

        /// <summary>
        /// Each item calls SelectMaterial on click and is ticked according to its flag at the time
        /// the menu is built.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            Menu_AppendItem(menu, STRUCTURAL_STEEL, SelectMaterial, true, SteelChecked);
            Menu_AppendItem(menu, ALUMINIUM, SelectMaterial, true, AlumChecked);
            Menu_AppendItem(menu, PLASTIC, SelectMaterial, true, PlasticChecked);
            Menu_AppendItem(menu, CONCRETE, SelectMaterial, true, ConcreteChecked);
            Menu_AppendItem(menu, HIGH_STR_CONCRETE, SelectMaterial, true, HSConcreteChecked);
            Menu_AppendItem(menu, OAKWOOD, SelectMaterial, true, OakwoodChecked);
            Menu_AppendItem(menu, GLASS, SelectMaterial, true, GlassChecked);
        }

        private void SelectMaterial(object sender, EventArgs e)
        {
            if (sender != null && sender != "")
            {
                // The sender is the clicked ToolStripItem, whose ToString returns its Text, so
                // materialSelected becomes the label, for example "Structural Steel".
                materialSelected = sender.ToString();
                UnCheckEverything();
                // A label that matches no constant still stores the name and re-solves, but leaves
                // every flag false.
                switch (materialSelected)
                {
                    case STRUCTURAL_STEEL: SteelChecked = true; break;
                    case ALUMINIUM: AlumChecked = true; break;
                    case PLASTIC: PlasticChecked = true; break;
                    case CONCRETE: ConcreteChecked = true; break;
                    case HIGH_STR_CONCRETE: HSConcreteChecked = true; break;
                    case OAKWOOD: OakwoodChecked = true; break;
                    case GLASS: GlassChecked = true; break;
                    default: break;
                }

                // Re-solving makes SolveInstance look up the new name straight away.
                this.ExpireSolution(true);
            }
        }
        /// <summary>
        /// Clears all seven flags so that the switch that follows leaves only the chosen one set.
        /// </summary>
        private void UnCheckEverything()
        {
            SteelChecked = false;
            AlumChecked = false;
            PlasticChecked = false;
            ConcreteChecked = false;
            HSConcreteChecked = false;
            OakwoodChecked = false;
            GlassChecked = false;
        }
    }
}
