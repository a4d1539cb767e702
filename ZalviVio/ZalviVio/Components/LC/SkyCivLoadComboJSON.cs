using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZalviVio.Components.LC
{
    /// <summary>
    /// Turns a list of JSON strings into numbered load combinations, keeping only the first entry
    /// for each name.
    /// </summary>
    public class SkyCivLoadComboJSON : BaseComponent
    {
        public SkyCivLoadComboJSON()
          : base("SkyCivLoadCombosJSON", "LoadComboJSON", "Component for creating load combinations via JSON.", "SkyCiv", global::Constants.IconConstants.LOAD_COMBOS_SUBCATEGORY_NAME)
        { }

        /// <summary>
        /// This GUID identifies the component in saved definitions, so changing it orphans existing
        /// instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("CF322EC4-D35C-4924-ABE8-CB9FCC1BA30F");

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Input 0 is never read by SolveInstance; only the JSON list affects the output.
            pManager.AddGenericParameter("LoadCases", "LoadCases", "Load Cases Assigned to Load Groups", GH_ParamAccess.list);
            pManager[0].Optional = true;
            pManager.AddGenericParameter("LoadComboJson", "LCJSON", "Load combinations in a JSON format {'name':LC1,'criteria':Serviceability, {'LG1':0.9, 'LG2':1.2,'LG3':1.1}} where \n LG1 , LG2 etc are the Load Groups present in the model and 0.9,1.2 etc. are the Load Factors." +
                "One can also give multiple load combinations by separating each one by comma.", GH_ParamAccess.list);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("LCombo", "LC", "Load Combination", GH_ParamAccess.item);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<string> comboJsons = new List<string>();
            DA.GetDataList(1, comboJsons);

            var loadCaseDict = new Dictionary<int, dynamic>();
            var count = loadCaseDict.Count;
            foreach (var item in comboJsons)
            {
                // Each string is parsed separately. A null result, such as from an empty string or
                // the JSON literal null, is skipped, and malformed JSON throws.
                object output = JsonConvert.DeserializeObject(item);

                if (output != null)
                {
                    // The cast assumes the entry is a JSON object; a top-level array or scalar
                    // throws here instead of being skipped.
                    JToken nameToken = ((JObject)output)["name"];

                    bool keyMatch = false;
                    // An entry without a "name" key never matches anything, so every such entry is
                    // added.
                    if (nameToken != null)
                    {
                        string name = nameToken.ToString();

                        if (name != null)
                        {
                            foreach (var lcCase in loadCaseDict)
                            {
                                // An entry counts as a duplicate when a stored entry's "name" or
                                // "Name" value equals this name exactly. The comparison is ordinal
                                // and case-sensitive, so "LC1" and "lc1" are both kept.
                                if (lcCase.Value != null && lcCase.Value["name"] != null
                                                              && lcCase.Value["name"].ToString().Equals(name))
                                {
                                    keyMatch = true;
                                    break;
                                }

                                else if (lcCase.Value != null && lcCase.Value["Name"] != null
                                    && lcCase.Value["Name"].ToString().Equals(name))
                                {
                                    keyMatch = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (keyMatch != true)
                    {
                        // Keys start at 1 and count up only for accepted entries, so skipped
                        // duplicates leave no gaps in the numbering.
                        loadCaseDict.Add(++count, output);
                    }
                }
                else
                {
                    continue;
                }

            }

            // The whole dictionary goes out as one item, keyed by sequence number and holding the
            // parsed JObjects in input order.
            DA.SetData(0, loadCaseDict);

        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// You can add image files to your project resources and access them like this:
        /// return Resources.IconForThisComponent;
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.load_combos;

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
