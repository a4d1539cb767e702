/*
 * Builds one load combination for the Grasshopper canvas from a name, a design criterion, load
 * cases and factors. SolveInstance first checks the criterion. It then gathers unique load case
 * names from AssignedLoadCases objects or plain strings, and reads factors from numbers or from
 * strings split on newlines or commas. Each case, in the order gathered, is paired with the factor
 * at the same position, and the result becomes a JSON object holding name, index, criteria and one
 * entry per case. That object is stored as a JToken under key 1 of a dictionary, which is the
 * component's single output.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using ZalviVio.Models;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;

namespace ZalviVio.Components.LC
{
    public class SkyCivLoadCombos : BaseComponent
    {
        /// <summary>
        /// Passes the name, nickname, description, the SkyCiv category and the load-combo
        /// subcategory to the base constructor.
        /// </summary>
        public SkyCivLoadCombos() : base("SkyCivLoadCombos", "LoadCombos/LoadCombinations",
            "Component for creating load combinations.", "SkyCiv", global::Constants.IconConstants.LOAD_COMBOS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Grasshopper uses this fixed identifier to match saved definitions to this component, so
        /// changing it breaks files that already contain the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("3846B676-EB98-4DA3-A236-8FC5BDDD497F");

        /// <summary>
        /// SolveInstance reads these inputs by index 0 to 3, so reordering them means updating
        /// those indices too.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of the Load Combination", GH_ParamAccess.item);
            pManager.AddTextParameter("Criteria", "C",
                "Design criteria for this load combination. Serviceability/Strength/Other", GH_ParamAccess.item);
            // Items may be AssignedLoadCases objects or strings, and list access lets several be
            // merged into one combination.
            pManager.AddGenericParameter("LoadCases", "LoadCases", "Load Cases Assigned to Load Groups",
                GH_ParamAccess.list);
            // Factors pair by position with the load cases gathered from input 2.
            pManager.AddGenericParameter("LCFactors", "Factors", "Loads in a group will be multiplied by these factors.",
                GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The value set here is a Dictionary<int, dynamic> holding the combination under key
            // 1, not a bare combination object.
            pManager.AddGenericParameter("LCombo", "LC", "Load Combination", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string criteria = "";
            string name = "";

            // Name and criteria are both required, and a missing one ends the solve with no
            // output.
            if (!DA.GetData(0, ref name)) return;
            if (!DA.GetData(1, ref criteria)) return;

            // Matching is case-insensitive, so "STRENGTH" passes, but the text is stored as typed
            // and the output keeps "STRENGTH".
            List<string> validCriteria = new List<string> { "serviceability", "strength", "other" };
            if (!validCriteria.Contains(criteria.ToLower()))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Criteria values should be either of Serviceability,Strength,Other.");
                return;
            }

            var assignedLoadCases = new List<AssignedLoadCases>();

            //Retrieving the assigned LoadCases
            var dict = new Dictionary<string, string>();
            // dict maps each load case name to a value, and only its keys, in enumeration order,
            // reach the output.
            var lCaseInputList = new List<GH_ObjectWrapper>();

            if (!DA.GetDataList(2, lCaseInputList)) return;
            if (lCaseInputList != null)
            {
                foreach (var item in lCaseInputList)
                {
                    if (item == null) continue;

                    var itemType = item.Value.GetType();

                    // This is an exact type match, so a subclass of AssignedLoadCases falls
                    // through, and so does any other type, and the item is ignored.
                    if (itemType == typeof(AssignedLoadCases))
                    {
                        //Add it to LCasesList Directly
                        var assignedCases = (AssignedLoadCases)item.Value;

                        assignedLoadCases.Add(assignedCases);

                        if (assignedCases.AutoLoadCasesDict != null)
                        {
                            foreach (var LoadCase in assignedCases.AutoLoadCasesDict[assignedCases.DesignCode])
                            {
                                // The first occurrence of a name wins, so a later duplicate from
                                // another input gets no second slot and takes no factor.
                                if (LoadCase.Key != null && !dict.ContainsKey(LoadCase.Key))
                                {
                                    dict[LoadCase.Key] = LoadCase.Value;
                                }
                            }
                        }
                        else
                        {
                            foreach (var LoadCase in assignedCases.LoadCasesDict)
                            {
                                if (LoadCase.Key != null && !dict.ContainsKey(LoadCase.Key))
                                {
                                    dict[LoadCase.Key] = LoadCase.Value;
                                }
                            }
                        }
                    }
                    else if (itemType == typeof(GH_String))
                    {
                        //Get List after parsing
                        var CaseName = (GH_String)item.Value;
                        var str = CaseName?.ToString();

                        if (str != null)
                            if (!dict.ContainsKey(str))
                            {
                                // A plain string is used as both key and value.
                                dict.Add(str, str);
                            }
                    }
                }
            }

            // With no load cases there is nothing to combine, so the output is left unset.
            if (dict.Count == 0) return;

            //Retrieving the user inputted factors
            var factorList = new List<double>();
            var userInput = new List<GH_ObjectWrapper>();

            // Unlike the load cases, a missing factor list does not stop the solve, and factorList
            // simply stays empty.
            DA.GetDataList(3, userInput);


            if (userInput != null)
            {
                foreach (var item in userInput)
                {
                    var itemType = item.Value.GetType();
                    // Only numbers and GH_String values are read; factors of any other type are
                    // dropped without a message, which shifts the pairing of later factors.
                    if (itemType == typeof(GH_Number))
                    {
                        factorList.Add(((GH_Number)item.Value).Value);
                    }
                    else if (itemType == typeof(GH_String))
                    {
                        //Get List after parsing
                        var it = ((GH_String)item.Value).ToString();
                        // Newlines take precedence, so a string with both newlines and commas is
                        // split only on newlines and the commas stay inside each piece.
                        if (it.Contains("\n"))
                        {
                            var x = it.Split(new[] { "\n" }, StringSplitOptions.None);
                            foreach (var t in x)
                            {
                                // Empty pieces, such as the one after a trailing newline, are
                                // skipped and add no factor.
                                if (t != "")
                                {
                                    var temp = 0.0;
                                    try
                                    {
                                        // A dot is the decimal separator, whatever the
                                        // machine's locale.
                                        temp = double.Parse(t, CultureInfo.InvariantCulture);
                                    }
                                    catch (Exception e)
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Factor '" + t + "' is not a number; 0 is used.");
                                    }
                                    // A piece that fails to parse still adds 0.0, with a warning,
                                    // which keeps later factors lined up with their load cases.
                                    factorList.Add(temp);
                                }
                            }
                        }
                        else if (it.Contains(","))
                        {
                            // For example, "1.2,1.5," yields 1.2 and 1.5, and the empty piece
                            // after the final comma is skipped.
                            var x = it.Split(new[] { "," }, StringSplitOptions.None);
                            foreach (var t in x)
                            {
                                if (t != "")
                                {
                                    var temp = 0.0;
                                    try
                                    {
                                        temp = double.Parse(t, CultureInfo.InvariantCulture);
                                    }
                                    catch (Exception e)
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Factor '" + t + "' is not a number; 0 is used.");
                                    }

                                    factorList.Add(temp);
                                }
                            }
                        }
                        else
                        {
                            // A string holding a single value adds one factor, and an empty string
                            // adds nothing.
                            if (it != "")
                            {
                                var temp = 0.0;
                                try
                                {
                                    temp = double.Parse(it, CultureInfo.InvariantCulture);
                                }
                                catch (Exception e)
                                {
                                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Factor '" + it + "' is not a number; 0 is used.");
                                }
                                factorList.Add(temp);
                            }
                        }
                    }
                }
            }

            // IdCount is set to the number of distinct load case names.
            IdCount = dict.Count();//Assuming IDs dont collide

            // After this call factorList must hold at least dict.Count entries, because each case
            // below reads factorList at its own position.
            ProcessListForDefaults(factorList, 0.0);

            //construct the request dict
            Dictionary<int, dynamic> loadParamsDict = new Dictionary<int, dynamic>();

            //Getting and incrementing the index.
            int index = loadParamsDict.Count;
            // An ExpandoObject lets load case names become JSON property names alongside the fixed
            // keys.
            IDictionary<string, object> funcDict = new ExpandoObject();

            funcDict["name"] = name;
            // loadParamsDict is new and empty here, so index is 0 and the combination is always
            // numbered 1.
            funcDict["index"] = index + 1;
            funcDict["criteria"] = criteria;

            var factorIdx = 0;
            // For example, cases Dead and Live with factors 1.2 and 1.5 give name, index 1,
            // criteria, Dead 1.2 and Live 1.5, and any factors beyond the case count are left
            // unused.
            foreach (var item in dict)
            {
                funcDict[item.Key] = factorList[factorIdx];
                factorIdx++;
            }

            // The expando is serialized here and parsed back below, so the stored value is a
            // JToken rather than the expando itself.
            string paramsString = JsonConvert.SerializeObject(funcDict, Formatting.Indented);

            //Add or Append to Dict
            var nameExists = false;
            if (name != null)
            {
                foreach (var myDict in loadParamsDict)
                {
                    if (myDict.Value != null && myDict.Value["name"] != null &&
                        myDict.Value["name"].ToString().Equals(name))
                    {
                        nameExists = true;
                        break;
                    }

                    if (myDict.Value != null && myDict.Value["Name"] != null &&
                        myDict.Value["Name"].ToString().Equals(name))
                    {
                        nameExists = true;
                        break;
                    }
                }

            }

            // The combination is stored under key index + 1, which is 1.
            if (!nameExists) loadParamsDict.Add(index + 1, (Newtonsoft.Json.Linq.JToken)Newtonsoft.Json.JsonConvert.DeserializeObject(paramsString));
            // The whole dictionary is the output, even though it holds a single entry.
            DA.SetData(0, loadParamsDict);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.load_combos;

        /// <summary>
        /// Write and Read only delegate to the base, so no component-specific data is saved or
        /// restored.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            return base.Read(reader);
        }

    }
}
