/*
 * Reads members, a distance type, positions, force vectors and load groups, and turns them into
 * one member point load per member. IdCount is set to the member count before the padding calls,
 * so the position, vector and load group lists can be indexed for every member. All members in the
 * owning document are gathered once and used to resolve each input entry. Each load takes its
 * magnitudes from the X, Y and Z components of its vector.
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

namespace ZalviVio.Components.PointLoads
{
    /// <summary>
    /// Grasshopper component that builds member point loads from one force vector per load.
    /// </summary>
    public class SkyCivMemberPLVec : BaseComponent
    {

        public SkyCivMemberPLVec()
            : base("SkyCivMemberPLVec", "MemberPLVec/MemberPointLoads",
                "Component for creating member point loads by specifying x,y,z magnitudes via Vectors.",
                "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Members/Ids", "M", "List of Members/Member Ids", GH_ParamAccess.list);
            pManager.AddTextParameter("DistanceType", "DT", "Distance Type i.e. Absolute/Percentage", GH_ParamAccess.item);
            // Index 1 is DistanceType; Position at index 2 is optional too, while Force Vector at
            // index 3 is required.
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Position", "P", "Position along Member", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddVectorParameter("Force Vector", "Fv", "Force Vector Magnitude", GH_ParamAccess.list);
            pManager.AddGenericParameter(ParamNameConstants.LOAD_GROUPS, "LG", "The load group(s) to which this load belongs.", GH_ParamAccess.list);
            // Index 4 is Load Groups; the index skips the required force vector at index 3.
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(ParamNameConstants.POINT_LOAD, "PL", "Point Load object", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> members = new List<IGH_Goo>();
            string distanceType = "Percentage";
            List<double> position = new List<double>();
            List<Vector3d> forceVector = new List<Vector3d>();
            List<string> loadGroup = new List<string>();

            // Only the member input can end the solve early. If another input gives no data, its
            // starting value stays, such as "Percentage" for the distance type.
            if (!DA.GetDataList(0, members)) return;
            DA.GetData(1, ref distanceType);
            DA.GetDataList(2, position);
            DA.GetDataList(3, forceVector);
            DA.GetDataList(4, loadGroup);

            // One load per member; a single position or vector applies to every member.
            IdCount = members.Count;
            position = ProcessListForDefaults(position, 0d);
            forceVector = ProcessVecListForDefaults(forceVector);
            loadGroup = ProcessListForDefaults(loadGroup, "LG");

            // The document's members are collected once, outside the loop, so every lookup below
            // searches the same list.
            List<Member> docMembers = BeamUtil.GetAllMembers(OnPingDocument());
            List<CalvaDorPointLoadDefinition> pointLoads = new List<CalvaDorPointLoadDefinition>();
            for (int i = 0; i < IdCount; i++)
            {
                // MemberId gives the integer id written into the load. The matched member in found
                // goes to Percent together with distanceType to convert the position.
                int member = BeamUtil.MemberId(members[i], docMembers, out Member found);
                // The load number i + 1 makes ids 1-based, so the third member's load is number 3.
                // position, forceVector and loadGroup are read at index i up to IdCount, which
                // relies on the padding above.
                pointLoads.Add(new CalvaDorPointLoadDefinition(i + 1, "m", member, BeamUtil.Percent(position[i], distanceType, found), forceVector[i].X, forceVector[i].Y, forceVector[i].Z, loadGroup[i]));
            }
            // The output keeps the input order of the members, one load each.
            DA.SetDataList(0, pointLoads);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.member_PL;
        /// <summary>
        /// No state of this component's own is saved; writing and reading are left to the base
        /// component.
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
        /// Saved definitions find this component by this GUID, so it must stay unchanged once
        /// released.
        /// </summary>
        public override Guid ComponentGuid => new Guid("F092665A-3BFE-4EB1-B93B-04597F14B5B5");
        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }
    }
}
