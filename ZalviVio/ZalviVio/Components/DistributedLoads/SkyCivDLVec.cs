/*
 * Builds one distributed-load object per supplied member from start and end force vectors.
 * SolveInstance reads the member list first and stores its count in IdCount. It then pads the
 * vector and start-position lists to that count through the two helpers, and pairs the i-th entry
 * of each list with the i-th member. Members are matched against every member BeamUtil finds in
 * the owning document, and positions are converted with BeamUtil.Percent using the distance type
 * and the matched member.
 */
using Rhino.Geometry;
using CalvaDor.Models;
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Collections.Generic;
using ZalviVio.CalvaDor;
using ZalviVio;
using ZalviVio.Util;
using ZalviVio.Constants;
using GH_IO.Serialization;

namespace ZalviVio.Components.DistributedLoads
{
    public class SkyCivDLVec : BaseComponent
    {
        // Add counter at class level
        private int IdCount = 0;

        public SkyCivDLVec()
            : base("SkyCivDLVec", "DistributedLoads/DLV",
                "Component for creating distributed loads by specifying x,y,z magnitudes via vectors.",
                "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Parameter indices follow registration order, which is why the Optional flags below
            // address slots 3 to 7. Inserting an input shifts every later index here and in
            // SolveInstance.
            pManager.AddGenericParameter("Lines/Members/Member Ids", "M", "Accepts list of Lines(from which members are already created) or list of created Members or Member Ids.", GH_ParamAccess.list);
            pManager.AddVectorParameter("Start Vec", "SV", "Start Vector", GH_ParamAccess.list);
            pManager.AddVectorParameter("End Vec", "EV", "End Vector", GH_ParamAccess.list);
            pManager.AddTextParameter("Axes", "A", "Apply the load along the structure's global axes or the member's local axis." +
                "Possible values are Global, Global Projected,Local.", GH_ParamAccess.item);
            pManager[3].Optional = true;

            pManager.AddTextParameter("DistanceType", "DT", "Distance Type i.e. Absolute or Percentage along the member.", GH_ParamAccess.item);
            pManager[4].Optional = true;

            pManager.AddNumberParameter("Start Position", "Sp", "Position along the member where DL starts." +
                "This value is taken as absolute or % depending on the value of distance type.", GH_ParamAccess.list);
            pManager[5].Optional = true;

            pManager.AddNumberParameter("End Position", "Ep", "Position along the member where DL ends." +
                "This value is taken as absolute or % depending on the value of distance type.", GH_ParamAccess.list);
            pManager[6].Optional = true;

            pManager.AddGenericParameter(ParamNameConstants.LOAD_GROUPS, "LG", "Load Groups", GH_ParamAccess.list);
            pManager[7].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Distributed Load", "DL", "Distributed Load object", GH_ParamAccess.list);
        }

        /// <summary>
        /// Pads the list in place up to IdCount and returns it: a lone vector is repeated,
        /// otherwise zero vectors fill the gap. With IdCount 3, [(0,0,-5)] becomes three copies,
        /// [(1,0,0),(2,0,0)] gets (0,0,0) appended, and an empty list becomes three zero vectors. A
        /// list already at or above IdCount is left unchanged.
        /// </summary>
        private List<Vector3d> ProcessVecListForDefaults(List<Vector3d> inputList)
        {
            int currentCount = inputList.Count;
            int defaultCount = IdCount > currentCount ? IdCount - currentCount : 0;

            if (inputList.Count == 1)
            {
                var firstValue = inputList[0];
                for (int i = 0; i < defaultCount; i++)
                {
                    inputList.Add(new Vector3d(firstValue.X, firstValue.Y, firstValue.Z));
                }
            }
            else
            {
                for (int i = 0; i < defaultCount; i++)
                {
                    inputList.Add(new Vector3d(0, 0, 0));
                }
            }
            return inputList;
        }

        /// <summary>
        /// Pads with 0 only, so a single value is not repeated: with IdCount 4, [10] becomes
        /// [10,0,0,0].
        /// </summary>
        private List<double> ProcessListForDefaults(List<double> inputList)
        {
            int currentCount = inputList.Count;
            int defaultCount = IdCount > currentCount ? IdCount - currentCount : 0;

            for (int i = 0; i < defaultCount; i++)
            {
                inputList.Add(0);
            }
            return inputList;
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> members = new List<IGH_Goo>();
            List<Vector3d> startVector = new List<Vector3d>();
            List<Vector3d> endVector = new List<Vector3d>();
            // These defaults survive when the optional Axes and DistanceType inputs carry no data,
            // because GetData leaves the ref value untouched when it fails.
            string axes = "Global";
            string distanceType = "Percentage";
            List<double> startPosition = new List<double>();
            List<double> endPosition = new List<double>();
            List<string> loadGroup = new List<string>();

            // Without member input nothing is output, and the remaining inputs are not read.
            if (!DA.GetDataList(0, members)) return;
            DA.GetDataList(1, startVector);
            DA.GetDataList(2, endVector);
            DA.GetData(3, ref axes);
            DA.GetData(4, ref distanceType);
            DA.GetDataList(5, startPosition);
            DA.GetDataList(6, endPosition);
            DA.GetDataList(7, loadGroup);

            // One load per member. Without end positions the load runs to the member end (100 %),
            // and a missing load group is "LG".
            IdCount = members.Count;
            // Only the vectors and start positions are padded, and startPosition gains zeros, so a
            // missing start sits at position 0. End positions and load groups are handled per
            // index inside the loop instead.
            startVector = ProcessVecListForDefaults(startVector);
            endVector = ProcessVecListForDefaults(endVector);
            startPosition = ProcessListForDefaults(startPosition);

            List<Member> docMembers = BeamUtil.GetAllMembers(OnPingDocument());
            List<DL> loads = new List<DL>();
            // The loop is bounded by the member count, so vectors or positions beyond it are
            // ignored.
            for (int i = 0; i < IdCount; i++)
            {
                // found receives the matched member, which BeamUtil.Percent uses below to convert
                // both positions for this member.
                int member = BeamUtil.MemberId(members[i], docMembers, out Member found);
                // Axes is lowercased, so "Global Projected" is passed on as "global projected".
                loads.Add(new DL
                {
                    Member = member,
                    X_mag_A = startVector[i].X, X_mag_B = endVector[i].X,
                    Y_mag_A = startVector[i].Y, Y_mag_B = endVector[i].Y,
                    Z_mag_A = startVector[i].Z, Z_mag_B = endVector[i].Z,
                    Position_A = BeamUtil.Percent(startPosition[i], distanceType, found),
                    Position_B = i < endPosition.Count ? BeamUtil.Percent(endPosition[i], distanceType, found) : 100,
                    load_group = i < loadGroup.Count ? loadGroup[i] : "LG",
                    Axes = axes.ToLower()
                });
            }
            DA.SetDataList(0, loads);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.distributed_load;
        /// <summary>
        /// Write and Read only defer to the base, so this component adds nothing of its own to
        /// saved files.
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
        /// Grasshopper identifies the component type in saved definitions by this GUID, so it must
        /// stay constant.
        /// </summary>
        public override Guid ComponentGuid => new Guid("1A0C7460-2998-4C7B-99B1-2896594BBCE4");
        /// <summary>
        /// Only forwards to the base; IdCount is not reset here and is rewritten on the next solve.
        /// </summary>
        public override void ExpireSolution(bool recompute)
        {
            base.ExpireSolution(recompute);
        }
    }
}
