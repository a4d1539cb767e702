/*
 * Builds a custom cross-section as a Grasshopper component whose numeric inputs change with the
 * shape picked from its context menu. Picking a shape sets one of eight flags and calls
 * AdjustInputParams, which replaces every input except Name and Material with that shape's
 * dimension inputs. Through GetCustomParams it also refills DimensionNamesDict, the map from each
 * input label to a short dimension key. SolveInstance turns the flags back into familyType, reads
 * each dimension input through that map, and outputs a Section with the name, the optional
 * material index and a SectionSubItem holding the shape name and dimensions. Write and Read store
 * familyType so a loaded document rebuilds the same inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Diagnostics;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using CalvaDor.Models;
using ZalviVio.Util;
using Material = CalvaDor.Models.Material;
using Constants;
using Grasshopper.Kernel.Data;
using System.Windows.Forms;

namespace ZalviVio.Components.Sections
{
    public class SkyCivSectionCustom : BaseComponent, IGH_VariableParameterComponent
    {
        /// <summary>
        /// These public labels serve three roles: menu text, the values of familyType that Write
        /// saves, and the case labels matched in Read, SolveInstance and ConvertToSkyCivShapeName.
        /// Changing one stops Read from recognising documents saved with the old text.
        /// </summary>
        public const string I_SHAPE = "I-Shape";

        public const string RHS = "Hollow Rectangular";
        public const string T_SHAPE = "T-Shape";
        public const string CHANNEL = "Channel";
        public const string RECTANGULAR = "Rectangular";
        public const string CIRCULAR = "Circular";
        public const string CHS = "Hollow Circular";
        public const string ANGLE = "Angle";
        /// <summary>
        /// These labels become the names of the dimension inputs and the keys of
        /// DimensionNamesDict. SolveInstance fetches each value by input name, so an input name and
        /// its dictionary key must stay the same string.
        /// </summary>
        private const string DEPTH = "Depth";
        private const string TOP_WIDTH = "Top Width";
        private const string TOP_THICKNESS = "Top Thickness";
        private const string BOTTOM_WIDTH = "Bottom Width";
        private const string BOTTOM_THICKNESS = "Bottom Thickness";
        private const string WEB_THICKNESS = "Web Thickness";
        private const string FILLET_RADIUS = "Fillet Radius";
        private const string WIDTH = "Width";
        private const string VERTICAL_THICKNESS = "Vertical Thickness";
        private const string HORIZONTAL_THICKNESS = "Horizontal Thickness";
        private const string LEFT_THICKNESS = "Left Thickness";
        private const string DIAMETER = "Diameter";
        private const string THICKNESS = "Thickness";

        Dictionary<int, string> DataDict = new Dictionary<int, string>();

        /// <summary>
        /// Label of the current shape, one of the public constants. While it is empty,
        /// SolveInstance returns before setting any output.
        /// </summary>
        string familyType = "";
        /// <summary>
        /// Inputs with these names survive AdjustInputParams; every other input is treated as a
        /// dimension and removed on a shape change.
        /// </summary>
        string[] fixedParams = { "Name", "Material", "Shape" };

        /// <summary>
        /// After a menu handler or Read, at most one flag is true. The menu draws its check marks
        /// from them, and SolveInstance turns the true one into familyType.
        /// </summary>
        bool IShapeClicked = false, RHSClicked = false, AngleClicked = false, RectangleClicked = false, CircularClicked = false,
            CHSClicked = false, TShapeClicked = false, ChannelClicked = false;

        /// <summary>
        /// Maps an input label to the key stored in the section, for example "Depth" to "h". Only
        /// GetCustomParams fills it, and SolveInstance ignores any input whose name is not a key
        /// here.
        /// </summary>
        Dictionary<string, string> DimensionNamesDict = new Dictionary<string, string>();

        int InputCount = 0;

        public SkyCivSectionCustom() : base("SkyCivSectionCustom", "SectionCustom/SC/CrossSection", "Component for creating the section by specifying custom properties manually." +
            "Input menu is provided to select the template shape from the list." +
            "Currently the allowed shapes are Rectangular,Hollow Rectangular,Circular,Hollow Circular,I-Shape,T-Shape,Channel,T-Shape,Angle.", "SkyCiv", IconConstants.SECTIONS_SUBCATEGORY_NAME)
        {

        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Name sits at index 0 with an empty default, and Material at index 1 is optional.
            // SolveInstance reads both by these indices.
            pManager.AddTextParameter("Name", "N", "Name of the custom section.", GH_ParamAccess.item, "");
            pManager.AddGenericParameter("Material", "M", "Material to be assigned to the section.", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Section", "Sn", "Section created", GH_ParamAccess.item);
        }
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            // Each item's check mark shows its flag at the moment the menu opens, and clicking the
            // item runs the matching handler.
            Menu_AppendItem(menu, RECTANGULAR, new EventHandler(ShowRectangleShapeParams), true, RectangleClicked);
            Menu_AppendItem(menu, RHS, new EventHandler(ShowRHSShapeParams), true, RHSClicked);
            Menu_AppendItem(menu, CIRCULAR, new EventHandler(ShowCircularShapeParams), true, CircularClicked);
            Menu_AppendItem(menu, CHS, new EventHandler(ShowCHSShapeParams), true, CHSClicked);
            Menu_AppendItem(menu, I_SHAPE, new EventHandler(ShowIShapeParams), true, IShapeClicked);
            Menu_AppendItem(menu, T_SHAPE, new EventHandler(ShowTShapeParams), true, TShapeClicked);
            Menu_AppendItem(menu, ANGLE, new EventHandler(ShowAngleShapeParams), true, AngleClicked);
            Menu_AppendItem(menu, CHANNEL, new EventHandler(ShowChannelShapeParams), true, ChannelClicked);
            Menu_AppendItem(menu, RHS, new EventHandler(ShowRHSShapeParams), true, RHSClicked);
        }

        /// <summary>
        /// Clears all flags so that only the shape set next counts as selected. The menu handlers
        /// set the flags before they rebuild the inputs, since the rebuild solves at once.
        /// </summary>
        private void UnCheckEverything()
        {
            IShapeClicked = false;
            RHSClicked = false;
            AngleClicked = false;
            RectangleClicked = false;
            CircularClicked = false;
            CHSClicked = false;
            TShapeClicked = false;
            ChannelClicked = false;
        }
        //This method would show the params if the custom menu item is clicked
        private void ShowRectangleShapeParams(object sender, EventArgs e)
        {
            UnCheckEverything();
            RectangleClicked = true;
            AdjustInputParams(RECTANGULAR);
        }

        private void ShowChannelShapeParams(object sender, EventArgs e)
        {
            UnCheckEverything();
            ChannelClicked = true;
            AdjustInputParams(CHANNEL);
        }

        private void ShowTShapeParams(object sender, EventArgs e)
        {
            UnCheckEverything();
            TShapeClicked = true;
            AdjustInputParams(T_SHAPE);
        }

        private void ShowCHSShapeParams(object sender, EventArgs e)
        {
            UnCheckEverything();
            CHSClicked = true;
            AdjustInputParams(CHS);
        }

        private void ShowCircularShapeParams(object sender, EventArgs e)
        {
            UnCheckEverything();
            CircularClicked = true;
            AdjustInputParams(CIRCULAR);
        }

        private void ShowIShapeParams(object sender, EventArgs e)
        {
            UnCheckEverything();
            IShapeClicked = true;
            AdjustInputParams(I_SHAPE);
        }

        private void ShowRHSShapeParams(object sender, EventArgs e)
        {
            UnCheckEverything();
            RHSClicked = true;
            AdjustInputParams(RHS);
        }

        private void ShowAngleShapeParams(object sender, EventArgs e)
        {
            UnCheckEverything();
            AngleClicked = true;
            AdjustInputParams(ANGLE);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The GUID key marks documents written in this format; Read checks only that the key
            // exists before it reads FamilyType.
            writer.SetGuid("SectionCustomId_V2", this.InstanceGuid);
            writer.SetString("FamilyType", familyType);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Documents without the marker skip the restore, keeping only Name and Material and no
            // chosen shape.
            if (reader.ItemExists("SectionCustomId_V2"))
            {
                familyType = reader.GetString("FamilyType");
                // Rebuilds the inputs and DimensionNamesDict for the stored shape. An empty or
                // unknown value gives an empty list from GetCustomParams, so every dimension input
                // is removed.
                AdjustInputParams(familyType);
                // Clearing and then setting one flag makes the menu check mark match the restored
                // shape. Until a flag is set, SolveInstance falls back on the familyType just
                // read.
                UnCheckEverything();
                if (familyType != null && familyType != "")
                {
                    switch (familyType)
                    {
                        case RHS:
                            RHSClicked = true;
                            break;
                        case CHS:
                            CHSClicked = true;
                            break;
                        case RECTANGULAR:
                            RectangleClicked = true; break;
                        case CIRCULAR:
                            CircularClicked = true; break;
                        case I_SHAPE:
                            IShapeClicked = true; break;
                        case T_SHAPE:
                            TShapeClicked = true;
                            break;
                        case ANGLE:
                            AngleClicked = true;
                            break;
                        case CHANNEL:
                            ChannelClicked = true;
                            break;
                        default:
                            break;
                    }
                }
            }

            return base.Read(reader);
        }

        protected override Bitmap Icon => Properties.Resources.cross_section_custom;

        /// <summary>
        /// Grasshopper identifies this component type in saved documents by this GUID, so it must
        /// stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("19549625-49C1-4444-88A4-094EB61D4AE5");

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            string sectionName = null;
            Material material = null;
            // The indices match RegisterInputParams. When no material is connected, material stays
            // null.
            DA.GetData<string>(0, ref sectionName);
            DA.GetData<Material>(1, ref material);
            try
            {

                // The first true flag wins. If none is true, familyType keeps its earlier value,
                // such as the one restored by Read.
                if (IShapeClicked)
                {
                    familyType = I_SHAPE;
                }
                else if (RHSClicked)
                {
                    familyType = RHS;
                }
                else if (AngleClicked)
                {
                    familyType = ANGLE;
                }
                else if (CHSClicked)
                {
                    familyType = CHS;
                }
                else if (TShapeClicked)
                {
                    familyType = T_SHAPE;
                }
                else if (CircularClicked)
                {
                    familyType = CIRCULAR;
                }
                else if (RectangleClicked)
                {
                    familyType = RECTANGULAR;
                }
                else if (ChannelClicked)
                {
                    familyType = CHANNEL;
                }
                // Reached when no shape has ever been chosen: the component gives no output.
                if (familyType == null || familyType == "")
                    return;

                // ConvertToSkyCivShapeName reads the familyType field that was just set above.
                string shapeName = ConvertToSkyCivShapeName();
                //Create two dictionaries one to hold the values of the section sub-items and other is just the single instantiated value
                double dimensionValue = 0;
                SectionSubItem subItem = new SectionSubItem();
                subItem.Shape = shapeName;
                Dictionary<string, double> subItemDict = new Dictionary<string, double>();
                //Loop through all the params and get the data only if its the section parameter 
                foreach (var param in Params.Input)
                {
                    //Get the name of the parameter (unfortunately the sub item against which data needs to added is not the parameter name
                    string paramName = param.Name;
                    // Name and Material are not keys of the dictionary, so only the current
                    // shape's dimension inputs get past this check.
                    if (!DimensionNamesDict.ContainsKey(paramName))
                        continue;
                    // An unset dimension is 0, not the value of the input before it.
                    dimensionValue = 0;
                    DA.GetData<double>(paramName, ref dimensionValue);
                    string subItemName = "";
                    // Keys are distinct within each shape's mapping, so Add below cannot meet a
                    // repeat. A repeated key would throw into the catch below, and no output would
                    // be set.
                    DimensionNamesDict.TryGetValue(paramName, out subItemName);
                    if (subItemName != null && subItemName != "")
                    {
                        subItemDict.Add(subItemName, dimensionValue);
                    }
                }
                //If the dictionary is empty
                if (subItemDict.Count == 0) return;
                // Example: Rectangular with Depth 300 and Width 150 gives Shape "rectangle" and
                // Dimensions {h: 300, b: 150}.
                subItem.Dimensions = subItemDict;
                List<Section> sectionList = SectionUtil.GetAllSections(OnPingDocument(), InstanceGuid);
                // The new section is numbered one past the count returned, so with 4 sections
                // found it gets Index 5.
                int index = sectionList.Count;
                Section section = new Section();
                section.Name = sectionName;
                section.Index = ++index;
                section.SectionSubItem = subItem;
                // MaterialId is assigned only when a material is connected; otherwise it keeps the
                // Section default.
                if (material != null) section.MaterialId = material.Index;
                // The section joins the local list only when no section in it has the same name.
                // The output below is set in either case.
                int indexFound = sectionList.FindIndex(x => x.Name == sectionName);
                if (indexFound == -1)
                {
                    sectionList.Add(section);
                }
                DA.SetData(0, section);
            }
            catch (Exception)
            {
                // Any exception only writes a debug line, leaving the output unset for this solve.
                Debug.Print("In Exception");
            }

        }

        //Convert the main shape name into the corresponding sky civ shape name
        string ConvertToSkyCivShapeName()
        {
            // An unknown or empty familyType yields an empty shape name.
            string strSkyCivShapeName = "";
            switch (familyType)
            {
                case RECTANGULAR:
                    strSkyCivShapeName = "rectangle";
                    break;
                case RHS:
                    strSkyCivShapeName = "hollow rectangle";
                    break;
                case CIRCULAR:
                    strSkyCivShapeName = "circle";
                    break;
                case CHS:
                    strSkyCivShapeName = "hollow circle";
                    break;
                case I_SHAPE:
                    strSkyCivShapeName = "ibeam";
                    break;
                case T_SHAPE:
                    strSkyCivShapeName = "tbeam";
                    break;
                case CHANNEL:
                    strSkyCivShapeName = "channel";
                    break;
                case ANGLE:
                    strSkyCivShapeName = "angle";
                    break;
                default:
                    break;

            }
            return strSkyCivShapeName;
        }

        /// <summary>
        /// The parameter hides the familyType field, and the field is not changed here. It only
        /// selects which dimension inputs to build.
        /// </summary>
        private void AdjustInputParams(string familyType)
        {
            List<string> paramNameList = GetCustomParams(familyType);
            //Plus two to include name and material
            InputCount = paramNameList.Count + 2;
            // find all the dimension params (except name and material)
            List<IGH_Param> paramList = Params.Input.FindAll(param => !fixedParams.Contains(param.Name));
            // remove them all
            foreach (IGH_Param p in paramList)
            {
                // Before a connected input is removed, its data is cleared and it is
                // disconnected from its first source, and a fresh solution is requested.
                if (p.Sources != null && p.Sources.Count > 0)
                {
                    IGH_Param source = p.Sources[0];

                    GH_Document ghdoc = this.OnPingDocument();
                    if (ghdoc != null)
                    {
                        p.ClearData();
                        p.RemoveSource(source);
                        // A new solution is requested right after the wire is removed, so the
                        // document recomputes without the old connection.
                        ghdoc.NewSolution(true);
                    }

                }
                // The input is removed whether or not it was connected.
                Params.UnregisterInputParameter(p);
            }
            // connect correct params
            int i = 3; // skip the 2 fixed params
            foreach (string s in paramNameList)
            {
                // Each dimension input is optional, so an unconnected one does not stop the solve;
                // SolveInstance then reads it as 0.
                Param_Number number = new Param_Number();
                number.Optional = true;
                number.Name = s;
                number.NickName = s;
                number.Description = s;
                number.Access = GH_ParamAccess.item;
                // Inputs are registered in list order, which sets their order on the component.
                Params.RegisterInputParam(number, i);
                i++;
            }
            // Notifies Grasshopper to recompute topological sorting of the components
            Params.OnParametersChanged();
            // Forces a recomputation of SolveInstance
            ExpireSolution(true);
        }

        private List<string> GetCustomParams(string familyType)
        {
            List<string> dimensionList = new List<string>();
            string[] array = new string[] { };
            // Clearing first drops the keys of the previous shape, so SolveInstance cannot pick up
            // stale dimensions. The default case leaves both the list and the dictionary empty.
            DimensionNamesDict.Clear();
            switch (familyType)
            {
                case I_SHAPE:
                    // The array order sets the input order on the component. Dictionary order does
                    // not matter, since lookups are by key.
                    array = new String[] { DEPTH, TOP_WIDTH, TOP_THICKNESS, BOTTOM_WIDTH, BOTTOM_THICKNESS, WEB_THICKNESS, FILLET_RADIUS };
                    //Adding the required names
                    DimensionNamesDict.Add(DEPTH, "h");
                    DimensionNamesDict.Add(TOP_WIDTH, "TFw");
                    DimensionNamesDict.Add(TOP_THICKNESS, "TFt");
                    DimensionNamesDict.Add(BOTTOM_WIDTH, "BFw");
                    DimensionNamesDict.Add(BOTTOM_THICKNESS, "BFt");
                    DimensionNamesDict.Add(WEB_THICKNESS, "Wt");
                    DimensionNamesDict.Add(FILLET_RADIUS, "r");
                    dimensionList = array.ToList();
                    break;
                case RHS:
                    // Here the dictionary is filled in a different order from the array; only the
                    // array decides how the inputs are laid out.
                    array = new String[] { DEPTH, WIDTH, VERTICAL_THICKNESS, HORIZONTAL_THICKNESS, FILLET_RADIUS };
                    DimensionNamesDict.Add(DEPTH, "h");
                    DimensionNamesDict.Add(WIDTH, "b");
                    DimensionNamesDict.Add(FILLET_RADIUS, "r");
                    DimensionNamesDict.Add(VERTICAL_THICKNESS, "t");
                    DimensionNamesDict.Add(HORIZONTAL_THICKNESS, "tb");
                    dimensionList = array.ToList();
                    break;
                case T_SHAPE:
                    array = new String[] { DEPTH, TOP_WIDTH, TOP_THICKNESS, WEB_THICKNESS, FILLET_RADIUS };
                    DimensionNamesDict.Add(DEPTH, "h");
                    DimensionNamesDict.Add(TOP_WIDTH, "TFw");
                    DimensionNamesDict.Add(WEB_THICKNESS, "Wt");
                    DimensionNamesDict.Add(TOP_THICKNESS, "TFt");
                    DimensionNamesDict.Add(FILLET_RADIUS, "r");
                    dimensionList = array.ToList();
                    break;
                case ANGLE:
                    array = new String[] { DEPTH, BOTTOM_WIDTH, BOTTOM_THICKNESS, LEFT_THICKNESS, FILLET_RADIUS };
                    DimensionNamesDict.Add(DEPTH, "h");
                    DimensionNamesDict.Add(BOTTOM_WIDTH, "BFw");
                    DimensionNamesDict.Add(BOTTOM_THICKNESS, "BFt");
                    DimensionNamesDict.Add(LEFT_THICKNESS, "LFt");
                    DimensionNamesDict.Add(FILLET_RADIUS, "r");
                    dimensionList = array.ToList();
                    break;
                case CHANNEL:
                    // Channel uses the same seven labels and keys as I-Shape and differs only in
                    // the shape name from ConvertToSkyCivShapeName.
                    array = new String[] { DEPTH, TOP_WIDTH, TOP_THICKNESS, BOTTOM_WIDTH, BOTTOM_THICKNESS, WEB_THICKNESS, FILLET_RADIUS };
                    DimensionNamesDict.Add(DEPTH, "h");
                    DimensionNamesDict.Add(TOP_WIDTH, "TFw");
                    DimensionNamesDict.Add(TOP_THICKNESS, "TFt");
                    DimensionNamesDict.Add(BOTTOM_WIDTH, "BFw");
                    DimensionNamesDict.Add(BOTTOM_THICKNESS, "BFt");
                    DimensionNamesDict.Add(WEB_THICKNESS, "Wt");
                    DimensionNamesDict.Add(FILLET_RADIUS, "r");
                    dimensionList = array.ToList();
                    break;
                case RECTANGULAR:
                    array = new String[] { DEPTH, WIDTH };
                    DimensionNamesDict.Add(DEPTH, "h");
                    DimensionNamesDict.Add(WIDTH, "b");
                    dimensionList = array.ToList();
                    break;
                case CIRCULAR:
                    array = new String[] { DIAMETER };
                    DimensionNamesDict.Add(DIAMETER, "D");
                    dimensionList = array.ToList();
                    break;
                case CHS:
                    array = new String[] { DIAMETER, THICKNESS };
                    DimensionNamesDict.Add(DIAMETER, "D");
                    DimensionNamesDict.Add(THICKNESS, "t");
                    dimensionList = array.ToList();
                    break;
                default:
                    break;
            }
            return dimensionList;
        }
        // Unused methods of IGH_VariableParameterComponent
        bool IGH_VariableParameterComponent.CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Because insertion and removal are refused, Grasshopper offers no zoom controls for
            // adding or removing inputs, so the inputs change only through the shape menu.
            return false;
        }

        bool IGH_VariableParameterComponent.CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        bool IGH_VariableParameterComponent.DestroyParameter(GH_ParameterSide side, int index)
        {
            return false;
        }

        void IGH_VariableParameterComponent.VariableParameterMaintenance()
        {

        }

        IGH_Param IGH_VariableParameterComponent.CreateParameter(GH_ParameterSide side, int index)
        {
            return null;
        }
    }
}
