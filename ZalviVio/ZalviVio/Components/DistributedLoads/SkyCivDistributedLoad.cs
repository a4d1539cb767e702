/*
 * Turns a list of members, or lines or ids that resolve to members, into one distributed load per
 * member. Each load carries start and end magnitudes along X, Y and Z, a start and end position, a
 * load group and an axes label. SolveInstance reads the inputs into the six magnitude fields and
 * some local lists, and stops with an error when no magnitude was given. It then pads every list
 * up to the member count with ProcessListForDefaults, so that index i is valid for every member.
 * Each member is resolved to an id against the document's members, and its positions are converted
 * by BeamUtil.Percent using the distance type and the member found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using ZalviVio.Constants;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZalviVio.Properties;
using ZalviVio.Util;
using CalvaDor.Models;
using ParamNameConstants = ZalviVio.Constants.ParamNameConstants;

namespace ZalviVio.Components.DistributedLoads
{
    public class SkyCivDistributedLoad : BaseComponent
    {
        /// <summary>
        /// The six magnitude lists are fields, not locals. SolveInstance clears and refills them on
        /// every run, and ProcessListForDefaults pads them in place.
        /// </summary>
        private List<double> XStart = new List<double>();

        private List<double> YStart = new List<double>();

        private List<double> ZStart = new List<double>();

        private List<double> XEnd = new List<double>();

        private List<double> YEnd = new List<double>();

        private List<double> ZEnd = new List<double>();

        public SkyCivDistributedLoad() : base("SkyCivDL", "DistributedLoads/DL",
         "Component for creating distributed loads by specifying x,y,z magnitudes separately.",
           "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// SolveInstance reads these inputs by position, so this order must match it. The member
        /// list at 0 is the only required input, and inputs 1 to 6 run X start, X end, Y start, Y
        /// end, Z start, Z end to line up with the mags array there.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Lines/Members/Member Ids", "M", "Accepts list of Lines(from which members are already created) or list of created Members or Member Ids.", GH_ParamAccess.list);
            pManager.AddNumberParameter("X Start", "Xs", "X Start Magnitude", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("X End", "Xe", "X End Magnitude", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("Y Start", "Ys", "Y Start Magnitude", GH_ParamAccess.list);
            pManager[3].Optional = true;
            pManager.AddNumberParameter("Y End", "Ye", "Y End Magnitude", GH_ParamAccess.list);
            pManager[4].Optional = true;
            pManager.AddNumberParameter("Z Start", "Zs", "Z Start Magnitude", GH_ParamAccess.list);
            pManager[5].Optional = true;
            pManager.AddNumberParameter("Z End", "Ze", "Z End Magnitude", GH_ParamAccess.list);
            pManager[6].Optional = true;
            // Axes and distance type have no registered default here. When they are unwired,
            // SolveInstance keeps its own values "Global" and "Percentage".
            pManager.AddTextParameter("Axes", "A",
                "Apply the load along the structure's global axes or the member's local axis.Possible values are Global, Global Projected,Local.", GH_ParamAccess.item);
            pManager[7].Optional = true;
            pManager.AddTextParameter("DistanceType", "DT","Distance Type i.e. Absolute or Percentage along the member.",GH_ParamAccess.item);
            pManager[8].Optional = true;
            pManager.AddNumberParameter("Start Position", "Sp",
                "Position along the member where DL starts.This value is taken as absolute or % depending on the value of distance type.",
                GH_ParamAccess.list);
            pManager[9].Optional = true;
            pManager.AddNumberParameter("End Position", "Ep",
                "Position along the member where DL ends.This value is taken as absolute or % depending on the value of distance type.",
                GH_ParamAccess.list);
            pManager[10].Optional = true;
            pManager.AddGenericParameter(ParamNameConstants.LOAD_GROUPS, "LG", "Load Groups", GH_ParamAccess.list);
            pManager[11].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Distributed Load", "DL", "Distributed Load object", GH_ParamAccess.list);
        }

        /// <summary>
        /// Pads inputList in place up to IdCount, which the caller must set first, and returns the
        /// same list. A single value is repeated for every member. Any other count, empty included,
        /// is topped up with defaultValue, and a list already as long as IdCount or longer is left
        /// unchanged. With IdCount 3, [5] becomes [5, 5, 5], [5, 6] becomes [5, 6, 0], and an empty
        /// list with default 100 becomes [100, 100, 100].
        /// </summary>
        private List<double> ProcessListForDefaults(List<double> inputList, double defaultValue = 0)
        {
            var count = inputList.Count;
            var difference = this.IdCount > count
                ? this.IdCount - count
                : 0;
            if (inputList.Count == 1)
            {
                var value = inputList[0];
                for (var i = 0; i < difference; i++)
                {
                    inputList.Add(value);
                }
            }
            else
            {
                for (var i = 0; i < difference; i++)
                {
                    inputList.Add(defaultValue != 0 ? defaultValue : 0);
                }
            }
            return inputList;

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> members = new List<IGH_Goo>();
            // Holds references to the six fields, so GetDataList into mags[k] fills the field
            // itself.
            List<double>[] mags = { XStart, XEnd, YStart, YEnd, ZStart, ZEnd };
            string axes = "Global";
            string distanceType = "Percentage";
            List<double> startPosition = new List<double>();
            List<double> endPosition = new List<double>();
            List<string> loadGroup = new List<string>();

            // Without members nothing is output; every other input is optional.
            if (!DA.GetDataList(0, members)) return;
            // Inputs 1 to 6 fill the magnitude fields in the order of mags; they are emptied first
            // because the fields outlive a solve.
            for (int k = 0; k < mags.Length; k++)
            {
                mags[k].Clear();
                DA.GetDataList(k + 1, mags[k]);
            }
            // GetData leaves axes and distanceType unchanged when nothing is wired, so the
            // defaults above apply.
            DA.GetData(7, ref axes);
            DA.GetData(8, ref distanceType);
            DA.GetDataList(9, startPosition);
            DA.GetDataList(10, endPosition);
            DA.GetDataList(11, loadGroup);

            // One empty magnitude list is fine because it pads to zeros, but with all six empty
            // there is no load to make.
            if (mags.All(m => m.Count == 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one of the magnitude needs to be specified.");
                return;
            }

            // One load per member, over the whole member unless positions are given.
            IdCount = members.Count;
            // The return value is ignored because the padding happens in place on each field.
            foreach (List<double> mag in mags) ProcessListForDefaults(mag);
            // Start positions pad with 0 and end positions with 100. Two members with no positions
            // given therefore get loads running from 0 to 100 under the default "Percentage"
            // distance type.
            ProcessListForDefaults(startPosition);
            ProcessListForDefaults(endPosition, 100);
            // The load groups are strings, so this call goes to a different overload that takes a
            // string default, not the double version above.
            ProcessListForDefaults(loadGroup, "LG");

            // Fetched once before the loop so that every member lookup searches the same list.
            List<Member> docMembers = BeamUtil.GetAllMembers(OnPingDocument());
            List<DL> loads = new List<DL>();
            for (int i = 0; i < IdCount; i++)
            {
                // The member found through the out parameter is passed to BeamUtil.Percent along
                // with each position and the distance type.
                int member = BeamUtil.MemberId(members[i], docMembers, out Member found);
                // The axes label is lowercased, so "Global Projected" is stored as "global
                // projected".
                loads.Add(new DL
                {
                    Member = member,
                    X_mag_A = XStart[i], X_mag_B = XEnd[i],
                    Y_mag_A = YStart[i], Y_mag_B = YEnd[i],
                    Z_mag_A = ZStart[i], Z_mag_B = ZEnd[i],
                    Position_A = BeamUtil.Percent(startPosition[i], distanceType, found),
                    Position_B = BeamUtil.Percent(endPosition[i], distanceType, found),
                    load_group = loadGroup[i],
                    Axes = axes.ToLower()
                });
            }
            DA.SetDataList(0, loads);
        }

        protected override System.Drawing.Bitmap Icon => Resources.distributed_load;

        /// <summary>
        /// Write and Read add nothing of their own; the magnitude fields are not saved and are
        /// rebuilt at each solve.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            return base.Read(reader);
        }

        public override Guid ComponentGuid => new Guid("E6614EE8-70F9-45D2-B2A8-92E77B1B9EE6");

        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }

    }
}
