using Grasshopper.Kernel;
using GH_IO.Serialization;
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using CalvaDor.Models;
using ZalviVio.CalvaDor;
using ZalviVio.Constants;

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

        protected override System.Drawing.Bitmap Icon => Properties.Resources.member_PL;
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
