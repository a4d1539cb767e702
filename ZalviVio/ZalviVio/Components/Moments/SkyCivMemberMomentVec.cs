/*
 * Builds SkyCiv member moment definitions in Grasshopper, one for each supplied line, member or
 * member id. SolveInstance reads the inputs and keeps defaults for any optional value left unset.
 * It then matches each entry against the members found in the document, converts its position with
 * the distance type and outputs the list of definitions.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using CalvaDor;
using CalvaDor.Models;
using ZalviVio.CalvaDor;
using ZalviVio.Util;


namespace ZalviVio.Components.Moments {
    /// <summary>
    /// Component for creating member moments by specifying x,y,z magnitudes via Vectors.
    /// </summary>
    public class SkyCivMemberMomentVec : BaseComponent {
        public SkyCivMemberMomentVec()
          : base("SkyCivMemberMomentVec", "MemberMomentVec",
                "Component for creating member moments by specifying x,y,z magnitudes via Vectors.", "SkyCiv", global::Constants.IconConstants.MOMENTS_SUBCATEGORY_NAME) {
        }
        
        
        /// <summary>
        /// Input indexes follow registration order: 0 members, 1 distance type, 2 positions, 3
        /// moment vector and 4 load group. The Optional flags and the GetData calls in
        /// SolveInstance rely on these indexes.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter(
                name: "Lines/Members/Member Ids",
                nickname: "M",
                description: "List of Lines or Members or list of Member Ids",
                access: GH_ParamAccess.list
                );
            pManager.AddTextParameter(
                name: "DistanceType",
                nickname: "DT",
                description: "Distance Type i.e. Absolute/Percentage",
                access: GH_ParamAccess.item
                );

            pManager[1].Optional = true;
            pManager.AddNumberParameter(
                name: "Position",
                nickname: "P",
                description: "Position along Member",
                access: GH_ParamAccess.list
                );
            pManager[2].Optional = true;

            // This input is not marked optional; its X, Y and Z become the three moment
            // magnitudes.
            pManager.AddVectorParameter(
                name: "Moment Vector",
                nickname: "Mv",
                description: "Moment Vector Magnitude",
                access: GH_ParamAccess.item
                );

            pManager.AddGenericParameter(
                name: "Load Groups",
                nickname: "LG",
                description: "Load Groups",
                access: GH_ParamAccess.item  
                );

            pManager[4].Optional = true;
         }

        protected override void
            RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddGenericParameter(
                name: "Member Moment",
                nickname: "MM",
                description: "Member moment object.",
                access: GH_ParamAccess.item
                );
        }

        protected override void SolveInstance(IGH_DataAccess DA) {
            List<IGH_Goo> members = new List<IGH_Goo>();
            Vector3d momentVector = Vector3d.Zero;
            string loadGroup = "LG";
            string distanceType = "Percentage";
            List<double> position = new List<double>();

            // A missing member list or vector stops the solve. The optional reads below leave
            // "Percentage", "LG" and an empty position list in place when nothing is connected.
            if (!DA.GetDataList(0, members) || !DA.GetData(3, ref momentVector)) return;
            DA.GetData(1, ref distanceType);
            DA.GetDataList(2, position);
            DA.GetData(4, ref loadGroup);
            IdCount = members.Count;
            // The loop reads position[i] for every member, so this processed list needs an entry
            // for each member; 0 is the fill value passed in.
            position = ProcessListForDefaults(position, 0d);

            // The one vector and load group of this solve apply to every member.
            List<Member> docMembers = BeamUtil.GetAllMembers(OnPingDocument());
            List<CalvaDorMomentDefinition> momentList = new List<CalvaDorMomentDefinition>();
            for (int i = 0; i < members.Count; i++) {
                // Object initializers run in written order, so MemberId assigns found before
                // Percent uses it. Index is 1-based: three members with vector (0,0,5) give Index
                // 1, 2 and 3, each with ZMag 5 and XMag and YMag 0.
                momentList.Add(new CalvaDorMomentDefinition {
                    Index = i + 1, Type = "m", Member = BeamUtil.MemberId(members[i], docMembers, out Member found),
                    Position = BeamUtil.Percent(position[i], distanceType, found),
                    XMag = momentVector.X, YMag = momentVector.Y, ZMag = momentVector.Z, LoadGroup = loadGroup
                });
            }
            // The whole definition list goes to output 0 in a single call.
            DA.SetDataList(0, momentList);
        }

        protected override System.Drawing.Bitmap Icon =>
            Properties.Resources.member_moment;

        public override bool Write(GH_IO.Serialization.GH_IWriter writer) {
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader) {
            return base.Read(reader);
        }

        /// <summary>
        /// Grasshopper matches saved definitions to this component by this Guid, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("B2FFAB57-E3B9-4D53-AEE3-66175D4115B8");

        public override void ExpireSolution(bool recompute) {
            base.ExpireSolution(recompute);
        }
    }
}
