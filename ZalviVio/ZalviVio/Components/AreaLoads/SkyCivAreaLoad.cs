/*
 * Grasshopper component that turns a chosen area-load type and its inputs into one AreaLoad object
 * on its single output. Its inputs are not fixed: a context-menu pick stores the type label in
 * AreaLoadType, and AdjustInputParams drops every input and registers the set that GetCustomParams
 * lists for that label. SolveInstance then walks whatever inputs exist, matching them by nickname,
 * turns corner points or nodes into node IDs using the nodes found in the document, fills the
 * object, applies defaults for direction and load group, and maps the label to a type string
 * through TypeDict. Write saves the label and Read restores it and rebuilds the inputs, so a
 * reopened file shows the same input set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using ZalviVio.Util;
using CalvaDor.Models;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using System.Linq;
using Constants;

namespace ZalviVio.Components.AreaLoads
{
    /// <summary>
    /// Implements IGH_VariableParameterComponent so inputs can be added and removed at runtime,
    /// while the interface methods below stop the user from doing so on the canvas.
    /// </summary>
    public class SkyCivAreaLoad : BaseComponent, IGH_VariableParameterComponent
    {
        // UI options
        const string ONE_WAY_AL = "One-Way";
        /// <summary>
        /// Each label here is a menu item text, a TypeDict key and a case in GetCustomParams all at
        /// once, so renaming one string means changing all three uses.
        /// </summary>
        const string GENERAL_ONE_WAY_AL = "General One-Way";
        const string TWO_WAY_AL = "Two-Way";
        const string COLUMN_WIND_LOAD_AL = "Column Wind Load";
        const string OPEN_STRUCTURE_AL = "Open Structure";
        const string NON_RECTANGULAR_AL = "Non-Rectangular";

        // INPUT Params
        const string CORNER_NODE_IDS = "Corner Node IDs";
        /// <summary>
        /// These strings become both the name and the nickname of the created inputs, and
        /// SolveInstance finds each input by comparing nicknames to them case-insensitively.
        /// </summary>
        const string PRESSURE_MAG = "Pressure Magnitude";
        const string PRESSURE_MAGS = "Pressure Magnitudes";
        const string LOAD_DIRECTION = "Load Direction";
        const string COLUMN_BEAM_DIR = "Column/Beam Direction";
        const string LOAD_GROUP = "Load Group";
        const string DISTRIBUTION_ANGLE = "Distribution Angle";
        const string LOADED_MEMBER_AXIS = "Loaded Member Axis";
        const string ELEVATIONS = "Elevations";
        const string MEMBER_IDS = "Member IDs";

        /// <summary>
        /// Target length that ProcessListForDefaults pads lists up to.
        /// </summary>
        int IdCount = 0;
        /// <summary>
        /// Menu label of the selected type; it stays empty until a menu pick or a saved file sets
        /// it, and while empty the component has no inputs.
        /// </summary>
        string AreaLoadType = "";

        // UI Drop-down value vs Sky API Value
        Dictionary<string, string> DescDict = new Dictionary<string, string>();
        /// <summary>
        /// Maps menu labels to the type strings stored in AreaLoad.Type.
        /// </summary>
        Dictionary<string, string> TypeDict = new Dictionary<string, string>()
        {
            { ONE_WAY_AL, "one_way" },
            { GENERAL_ONE_WAY_AL, "general_one_way" },
            { TWO_WAY_AL, "two_way" },
            { COLUMN_WIND_LOAD_AL, "column_wind_load" },
            { OPEN_STRUCTURE_AL, "open_structure" },
            { NON_RECTANGULAR_AL, "non_rectangular" },
        };

        public SkyCivAreaLoad()
          : base("SkyCivAL", "AreaLoad/AL",
              "Component for creating area loads.", "SkyCiv", IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// No fixed inputs are registered; all inputs come from AdjustInputParams, so a freshly
        /// placed component has none until a type is chosen.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Only index 0 is used, and SolveInstance writes a single AreaLoad to it.
            pManager.AddGenericParameter("Area Load", "AL", "Area Load object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // One new AreaLoad is built on every solve, so fields whose input is absent keep the
            // object's defaults.
            AreaLoad area_loadObj = new AreaLoad();
            // Every node in the document, used to translate corner points and Node objects into
            // node IDs.
            List<Node> nodes = NodeUtil.GetAllNodes(OnPingDocument(), null);
            List<AreaLoad> area_loads = AreaLoadUtil.GetAllAreaLoads(OnPingDocument(), this.InstanceGuid);

            // Set Data from GH Params
            foreach (IGH_Param param in Params.Input)
            {
                // Corner items may be mixed in one list; IDs are appended in input order, so
                // strings "1,2" followed by a point give {1, 2, id of that point}.
                if (param.NickName.ToLower().Equals(CORNER_NODE_IDS.ToLower()))
                {
                    List<GH_ObjectWrapper> node_gh_objects = new List<GH_ObjectWrapper>();

                    DA.GetDataList(param.NickName, node_gh_objects);
                    string node_input_str = "";

                    int[] corner_nodeArr;
                    List<int> all_corner_nodes = new List<int>();

                    foreach (GH_ObjectWrapper node_gh_object in node_gh_objects)
                    {
                        Type type = node_gh_object.Value.GetType();
                        if (type == typeof(GH_String))
                        {
                            // A string item may hold several comma-separated IDs, and each string
                            // item in the list adds its own IDs.
                            node_input_str = ((GH_String)node_gh_object.Value).Value;
                            if (node_input_str == null || node_input_str == "")
                            {
                                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please specify Corner Node IDs");
                            }
                            else
                            {
                                corner_nodeArr = ProcessCornerNodes(node_input_str);
                                all_corner_nodes.AddRange(corner_nodeArr);
                            }
                        }
                        else if (type == typeof(GH_Point))
                        {
                            // A point is turned into a Node at the same coordinates and looked up
                            // among the document's nodes to get its ID.
                            Point3d point_data = ((GH_Point)node_gh_object.Value).Value;
                            Node node = new Node(point_data.X, point_data.Y, point_data.Z);
                            int node_id = NodeUtil.GetNodeId(nodes, node);
                            all_corner_nodes.Add(node_id);
                        }
                        else if (type == typeof(Point3d))
                        {
                            Point3d point_data = (Point3d)node_gh_object.Value;
                            Node node = new Node(point_data.X, point_data.Y, point_data.Z);
                            int node_id = NodeUtil.GetNodeId(nodes, node);
                            all_corner_nodes.Add(node_id);
                        }
                        else if (type == typeof(global::CalvaDor.Models.Node))
                        {
                            // A Node object is looked up directly in the document's node list by
                            // NodeUtil.GetNodeId.
                            global::CalvaDor.Models.Node temp = (global::CalvaDor.Models.Node)node_gh_object.Value;
                            int node_id = NodeUtil.GetNodeId(nodes, temp);
                            all_corner_nodes.Add(node_id);
                        }
                    }

                    // Nodes is set even when no item was usable, in which case it becomes an empty
                    // array.
                    area_loadObj.Nodes = all_corner_nodes.ToArray();
                }
                else if (param.NickName.ToLower().Equals(PRESSURE_MAG.ToLower()))
                {
                    // Starts at 0 so the magnitude stays 0 when GetData finds no data.
                    double Mag = 0;

                    DA.GetData(param.NickName, ref Mag);
                    area_loadObj.Mag = Mag;
                }
                else if (param.NickName.ToLower().Equals(DISTRIBUTION_ANGLE.ToLower()))
                {
                    double Angle = 0;
                    DA.GetData(param.NickName, ref Angle);
                    area_loadObj.DistributionAngle = Angle;
                }
                else if (param.NickName.ToLower().Equals(MEMBER_IDS.ToLower()))
                {
                    string member_ids = "";
                    DA.GetData(param.NickName, ref member_ids);
                    if (member_ids != null && member_ids != "")
                    {
                        // Member IDs are parsed by the same comma splitter as corner IDs, so "3,7"
                        // gives {3, 7}.
                        area_loadObj.Members = ProcessCornerNodes(member_ids);
                    }
                }
                else if (param.NickName.ToLower().Equals(PRESSURE_MAGS.ToLower()))
                {
                    string Mags = "";
                    DA.GetData(param.NickName, ref Mags);
                    if (Mags == null || Mags == "")
                    {
                        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Please specify Pressure Magnitudes.");
                    }
                    else
                    {
                        // The magnitudes are kept as the raw comma-separated string, not parsed
                        // into numbers.
                        area_loadObj.Mags = Mags;
                    }
                }
                else if (param.NickName.ToLower().Equals(LOAD_DIRECTION.ToLower()))
                {
                    string Direction = "";
                    DA.GetData(param.NickName, ref Direction);
                    if (Direction == null || Direction == "")
                    {
                        // An empty or missing direction falls back to "Y_projected".
                        Direction = "Y_projected";
                    }
                    area_loadObj.Direction = Direction;
                }
                else if (param.NickName.ToLower().Equals(ELEVATIONS.ToLower()))
                {
                    // Elevations are read only for Column Wind Load, the one type whose input set
                    // includes them.
                    if (AreaLoadType == COLUMN_WIND_LOAD_AL)
                    {
                        string Elevations = "";
                        DA.GetData(param.NickName, ref Elevations);
                        if (Elevations != null && Elevations != "")
                        {
                            string[] elevationsArr = Elevations.Split(',');
                            string mag_str = "";
                            // Pressure Magnitudes is read here by name, so this check does not
                            // depend on which input the loop reaches first.
                            DA.GetData(PRESSURE_MAGS, ref mag_str);
                            string[] magsArr = mag_str.Split(',');

                            // N magnitudes need N+1 elevation bounds: "0,3,6" with "1.2,1.5" gives
                            // 3 == 2 + 1 and is stored, while "0,3" with the same magnitudes is
                            // not stored.
                            if (elevationsArr.Length != (magsArr.Length + 1))
                            {

                            }
                            else
                            {
                                area_loadObj.Elevations = Elevations;
                            }
                        }
                    }
                }
                else if (param.NickName.ToLower().Equals(COLUMN_BEAM_DIR.ToLower()))
                {
                    // The column or beam direction is taken only for One-Way and Column Wind Load.
                    if (AreaLoadType.Equals(ONE_WAY_AL) || AreaLoadType.Equals(COLUMN_WIND_LOAD_AL))
                    {
                        string column_beam_dir = "";
                        DA.GetData(param.NickName, ref column_beam_dir);
                        if (column_beam_dir != null && column_beam_dir != "")
                        {
                            string[] twoNodesArr = column_beam_dir.Split(',');
                            // Only the count of parts is checked: "1,2" is stored as written,
                            // while "1" or "1,2,3" raises the warning; the parts are not parsed as
                            // numbers.
                            if (twoNodesArr.Length == 2)
                            {
                                area_loadObj.ColumnDirection = column_beam_dir;
                            }
                            else
                            {
                                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The column direction value must be IDs of 2 nodes wich are the actual node numbers.");
                            }
                        }
                    }
                }
                else if (param.NickName.ToLower().Equals(LOADED_MEMBER_AXIS.ToLower()))
                {
                    // Loaded Member Axis applies only to Open Structure and is stored as the text
                    // entered.
                    if (AreaLoadType.Equals(OPEN_STRUCTURE_AL))
                    {
                        string loaded_member_axis = "";
                        DA.GetData(param.NickName, ref loaded_member_axis);
                        if (loaded_member_axis != null && loaded_member_axis != "")
                        {
                            area_loadObj.LoadedMemberAxis = loaded_member_axis;
                        }
                    }
                }
                else if (param.NickName.ToLower().Equals(LOAD_GROUP.ToLower()))
                {
                    string loadGroup = "";
                    DA.GetData(param.NickName, ref loadGroup);
                    if (loadGroup == null || loadGroup == "")
                    {
                        // An empty or missing load group falls back to "LL".
                        loadGroup = "LL";
                    }
                    area_loadObj.LG = loadGroup;
                }
            }
            // Set Data for Area Load ID and Area Load Object
            int id = area_loads.Count;
            string loadType = "";
            // When AreaLoadType is not a TypeDict key (for example still empty), TryGetValue sets
            // loadType to null and Type is set to null.
            TypeDict.TryGetValue(AreaLoadType, out loadType);
            area_loadObj.Type = loadType;
            // The object goes to output 0 whether or not the warnings above were raised.
            DA.SetData(0, area_loadObj);
        }
        /// <summary>
        /// Splits on commas and parses each part with int.Parse, so "1,2,3" gives {1, 2, 3};
        /// whitespace around a number is accepted, but an empty part as in "1,,2" or a non-numeric
        /// part throws FormatException.
        /// </summary>
        private static int[] ProcessCornerNodes(String cornerNodeStr)
        {
            int[] cornerNodes;
            string[] nodeSplit = cornerNodeStr.Split(',');
            cornerNodes = new int[nodeSplit.Length];
            for (int i = 0; i < nodeSplit.Length; i++)
            {
                string node = nodeSplit[i];
                cornerNodes[i] = int.Parse(node);
            }
            return cornerNodes;
        }
        /// <summary>
        /// Pads the given list with 0.0 until it has IdCount entries and returns that same list;
        /// with IdCount 3 and [5.0] the result is [5.0, 0.0, 0.0], and a list already that long or
        /// longer is left as it is.
        /// </summary>
        private List<double> ProcessListForDefaults(List<double> inputList)
        {
            int inputListCount = inputList.Count;
            int sizeComparison = IdCount > inputListCount ? IdCount - inputListCount : 0;
            //Add number of IDs to list
            for (int a = 0; a < sizeComparison; a++)
            {
                inputList.Add(0.0);
            }

            return inputList;
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.area_loads;
            }
        }
        /**
            * Write and Read used to save additional variables that are not normally serialized
            */
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The GUID key marks the file as written by this format; Read restores the type only
            // when that marker is present.
            writer.SetGuid("ALId_V2", this.InstanceGuid);
            writer.SetString("AreaLoadType", AreaLoadType);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // Without the ALId_V2 marker the type is not restored and the component comes back
            // with no inputs.
            if (reader.ItemExists("ALId_V2"))
            {
                if (reader.ItemExists("AreaLoadType"))
                {
                    AreaLoadType = reader.GetString("AreaLoadType");
                    // Inputs are rebuilt before base.Read runs, so the component already has the
                    // input set for the saved type when the base class reads its parameters.
                    AdjustInputParams(AreaLoadType);
                }
            }
            return base.Read(reader);
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies this component type in saved files by this GUID, so changing
            // it stops existing files from finding the component.
            get { return new Guid("BD94EC06-3390-4337-B839-D448866EC3C3"); }
        }

        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }
        void IGH_VariableParameterComponent.VariableParameterMaintenance()
        {
        }

        /// <summary>
        /// Together with CanRemoveParameter returning false, this blocks adding or removing inputs
        /// by hand; inputs change only through the type menu.
        /// </summary>
        bool IGH_VariableParameterComponent.CanInsertParameter(GH_ParameterSide side, int index)
        {
            return false; //For now, you can't insert a parameter
        }
        bool IGH_VariableParameterComponent.CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false; //For now, you can't remove a parameter
        }
        IGH_Param IGH_VariableParameterComponent.CreateParameter(GH_ParameterSide side, int index)
        {
            return null; // can't create a parameter anyway
        }
        bool IGH_VariableParameterComponent.DestroyParameter(GH_ParameterSide side, int index)
        {
            return false; //can't destroy a parameter that does not exist
        }

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);

            // Each item calls AreaLoadSelection; none is drawn as checked, so the menu does not
            // show which type is current.
            Menu_AppendItem(menu, ONE_WAY_AL, AreaLoadSelection, true, false);
            Menu_AppendItem(menu, GENERAL_ONE_WAY_AL, AreaLoadSelection, true, false);
            Menu_AppendItem(menu, TWO_WAY_AL, AreaLoadSelection, true, false);
            Menu_AppendItem(menu, COLUMN_WIND_LOAD_AL, AreaLoadSelection, true, false);
            Menu_AppendItem(menu, OPEN_STRUCTURE_AL, AreaLoadSelection, true, false);
            Menu_AppendItem(menu, NON_RECTANGULAR_AL, AreaLoadSelection, true, false);
        }

        private void AreaLoadSelection(Object sender, EventArgs e)
        {
            // The sender is the clicked menu item, and its ToString gives the item text, which is
            // the label that GetCustomParams and TypeDict expect.
            if (sender != null && sender != (object)"")
            {
                AreaLoadType = sender.ToString();
                AdjustInputParams(AreaLoadType);
            }
        }

        private void AdjustInputParams(string areaLoadType)
        {
            // Descriptions are filled once on the first call and reused after that.
            if (DescDict.Count == 0)
            {
                DescDict.Add(CORNER_NODE_IDS, "The list of 3 or 4 Points/Nodes/IDs and needs to be separated by comma in the order that make the plane of the load.");
                DescDict.Add(PRESSURE_MAG, "Magnitude of the area load.");
                DescDict.Add(LOAD_DIRECTION, "Direction of the Load.For local loads, the node order will determine the direction.");
                DescDict.Add(COLUMN_BEAM_DIR, "The direction of your internal beams or columns.Enter two nodes separated by comma e.g. 1,2.One can either input nodes directly or node coordinates.");
                DescDict.Add(ELEVATIONS, "Comma separated Elevations as measured from the base of the area load along the Elevation direction vector. These are the elevation ranges that match up to the Pressure Magnitudes.For instance 0,3,6 = 0-3m wiwll coincide with the first Pressure Magnitude and 3-6m will coincide with the second.");
                DescDict.Add(PRESSURE_MAGS, "Comma separated Pressure Magnitudes for wind loads.");
                DescDict.Add(LOADED_MEMBER_AXIS, "All Members/X,Y,Z Members Only/X-Only/Y-Only/Diagonals Only");
                DescDict.Add(MEMBER_IDS, "List of Member IDs (separated by comma) that the area load will be applied to.");
            }

            //Remove all dynamic parameters
            //Reset to default values
            List<string> custom_params = GetCustomParams(areaLoadType);
            // Every current input is removed before the new set is added. Each connected input
            // has its data cleared and is disconnected from its first source, and a new solution
            // is started.
            List<IGH_Param> inputParams = Params.Input.FindAll(param => param.NickName != null);
            // FindAll returns a separate list, so unregistering inputs inside this loop does not
            // change the collection being iterated.
            foreach (IGH_Param param in inputParams)
            {
                if (param.Sources != null && param.Sources.Count > 0)
                {
                    IGH_Param SourceParam = param.Sources[0];
                    var doc = OnPingDocument();
                    // When the component is not yet in a document, as can happen during Read, data
                    // is not cleared and no source is removed, but the input is still
                    // unregistered.
                    if (doc != null)
                    {
                        param.ClearData();
                        param.RemoveSource(SourceParam);
                        doc.NewSolution(true);
                    }
                }
                Params.UnregisterInputParameter(param);
            }

            //End parameters
            //Add new parameters based on the changes
            int i = 0;
            foreach (string param_name in custom_params)
            {
                dynamic param = null;
                // Corner Node IDs takes any object so strings, points and Node objects can be
                // mixed; the names in the array below get text inputs, and the rest (Pressure
                // Magnitude, Distribution Angle) get number inputs.
                if (param_name == CORNER_NODE_IDS)
                {
                    param = new Param_GenericObject();
                }
                else if (new string[] { LOAD_DIRECTION, COLUMN_BEAM_DIR, PRESSURE_MAGS, ELEVATIONS, LOADED_MEMBER_AXIS, LOAD_GROUP, MEMBER_IDS }.Contains(param_name))
                {
                    param = new Param_String();
                }
                else
                {
                    param = new Param_Number();
                }
                // Every generated input is optional, so the component still solves while some of
                // them are unconnected.
                param.Optional = true;
                param.Name = param_name;
                param.NickName = param_name;
                string desc = param_name;
                // Only names added to DescDict get a description; for any other name TryGetValue
                // sets desc to null.
                DescDict.TryGetValue(param_name, out desc);
                param.Description = desc;
                // Only the corner input takes a list, matching the GetDataList call in
                // SolveInstance; all the others are read as single items.
                if (param_name == CORNER_NODE_IDS)
                {
                    param.Access = GH_ParamAccess.list;
                }
                else
                {
                    param.Access = GH_ParamAccess.item;
                }
                // Registering at the running index keeps the order that GetCustomParams returns.
                Params.RegisterInputParam(param, i);
                i++;
            }
            // The parameter layout is refreshed first, and then a new solution is started with the
            // new inputs.
            Params.OnParametersChanged();
            ExpireSolution(true);
        }

        private List<string> GetCustomParams(string areaLoadType)
        {
            List<string> param_output = new List<string>();
            string[] params_list = new string[] { };
            // A label with no case here, including an empty one, gives an empty list, so
            // AdjustInputParams leaves the component with no inputs.
            switch (areaLoadType)
            {
                case ONE_WAY_AL:
                    params_list = new string[] { CORNER_NODE_IDS, PRESSURE_MAG, LOAD_DIRECTION, COLUMN_BEAM_DIR, LOAD_GROUP };
                    param_output = params_list.ToList();
                    break;
                case GENERAL_ONE_WAY_AL:
                    params_list = new string[] { CORNER_NODE_IDS, PRESSURE_MAG, LOAD_DIRECTION, DISTRIBUTION_ANGLE , LOAD_GROUP };
                    param_output = params_list.ToList();
                    break;
                case TWO_WAY_AL:
                    params_list = new string[] { CORNER_NODE_IDS, PRESSURE_MAG, LOAD_DIRECTION, LOAD_GROUP };
                    param_output = params_list.ToList();
                    break;
                case COLUMN_WIND_LOAD_AL:
                    params_list = new string[] { CORNER_NODE_IDS, LOAD_DIRECTION, ELEVATIONS, PRESSURE_MAGS, COLUMN_BEAM_DIR, LOAD_GROUP };
                    param_output = params_list.ToList();
                    break;
                case OPEN_STRUCTURE_AL:
                    params_list = new string[] { CORNER_NODE_IDS, PRESSURE_MAG, LOAD_DIRECTION, LOADED_MEMBER_AXIS, LOAD_GROUP };
                    param_output = params_list.ToList();
                    break;
                case NON_RECTANGULAR_AL:
                    params_list = new string[] { MEMBER_IDS, PRESSURE_MAG, LOAD_DIRECTION, LOAD_GROUP };
                    param_output = params_list.ToList();
                    break;
            }

            return param_output;
        }
    }
}
