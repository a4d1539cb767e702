/*
 * Builds one member point load per supplied member from separate X, Y and Z magnitude lists, a
 * position list and load groups. SolveInstance requires at least one magnitude list and sets
 * IdCount from the member count. It passes each per-member list with its fallback value to
 * ProcessListForDefaults, then pairs the i-th entries with the i-th member matched among the
 * document's members. Positions go through BeamUtil.Percent with the distance type and the matched
 * member.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using CalvaDor.Models;
using ZalviVio.CalvaDor;
using ZalviVio.Constants;
using ZalviVio.Util;
using System.Drawing;

namespace ZalviVio.Components.PointLoads
{
    public class SkyCivMemberPL : BaseComponent
    {

        public SkyCivMemberPL()
            : base("SkyCivMemberPL", "MemberPL/MemberPointLoad",
                "Component for creating member point loads by specifying x,y,z magnitudes separately.",
                "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Index 0 is required and each later input is marked optional by position, so every
            // pManager[n] index must match registration order.
            pManager.AddGenericParameter("Members/Member Ids", "M", "List of Member Ids in integer/string format or List of Line objects for which members are already created or List of Members already created. ", GH_ParamAccess.list);
            pManager.AddTextParameter("DistanceType", "DT", "Distance Type i.e. Absolute/Percentage", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Position", "P", "Position along Member", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("X", "X", "X Magnitude", GH_ParamAccess.list);
            pManager[3].Optional = true;
            pManager.AddNumberParameter("Y", "Y", "Y Magnitude", GH_ParamAccess.list);
            pManager[4].Optional = true;
            pManager.AddNumberParameter("Z", "Z", "Z Magnitude", GH_ParamAccess.list);
            pManager[5].Optional = true;
            pManager.AddGenericParameter(ParamNameConstants.LOAD_GROUPS, "LG", "The load group(s) to which this load belongs.", GH_ParamAccess.list);
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(ParamNameConstants.POINT_LOAD, "PL", "Point Load object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> members = new List<IGH_Goo>();
            // Kept when the DistanceType input is empty, because GetData leaves the ref value
            // unchanged when it fails.
            string distanceType = "Percentage";
            List<double> position = new List<double>();
            List<double> x = new List<double>();
            List<double> y = new List<double>();
            List<double> z = new List<double>();
            List<string> loadGroup = new List<string>();

            if (!DA.GetDataList(0, members)) return;
            DA.GetData(1, ref distanceType);
            DA.GetDataList(2, position);
            DA.GetDataList(3, x);
            DA.GetDataList(4, y);
            DA.GetDataList(5, z);
            DA.GetDataList(6, loadGroup);

            // Any single magnitude list may be empty. If all three are empty, no load is produced
            // and an error is shown on the component instead.
            if (x.Count == 0 && y.Count == 0 && z.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one of the magnitude needs to be specified.");
                return;
            }

            // One load per member; a single position or magnitude applies to every member.
            IdCount = members.Count;
            // The loop reads position[i], x[i], y[i], z[i] and loadGroup[i] for every i below
            // IdCount, so each list must hold IdCount entries after these calls. The second
            // argument is the fallback for that list: 0 for numbers and "LG" for groups.
            position = ProcessListForDefaults(position, 0d);
            x = ProcessListForDefaults(x, 0d);
            y = ProcessListForDefaults(y, 0d);
            z = ProcessListForDefaults(z, 0d);
            loadGroup = ProcessListForDefaults(loadGroup, "LG");

            List<Member> docMembers = BeamUtil.GetAllMembers(OnPingDocument());
            List<CalvaDorPointLoadDefinition> pointLoads = new List<CalvaDorPointLoadDefinition>();
            // The loop runs over members only, so list entries beyond the member count are
            // dropped.
            for (int i = 0; i < IdCount; i++)
            {
                int member = BeamUtil.MemberId(members[i], docMembers, out Member found);
                // The first argument numbers loads by output order, so three members give loads 1,
                // 2 and 3 regardless of their member ids.
                pointLoads.Add(new CalvaDorPointLoadDefinition(i + 1, "m", member, BeamUtil.Percent(position[i], distanceType, found), x[i], y[i], z[i], loadGroup[i]));
            }
            DA.SetDataList(0, pointLoads);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.member_PL;
        /// <summary>
        /// Persistence defers entirely to the base class.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            return base.Read(reader);
        }

        /// <summary>
        /// Saved definitions find this component by its GUID, so changing it leaves existing
        /// instances unresolved.
        /// </summary>
        public override Guid ComponentGuid => new Guid("11641367-0F27-4B7B-9DC6-4CAEACC85CFC");
        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }
    }
}
