/*
 * Grasshopper component that turns a list of lines, members or member ids, plus moment magnitudes
 * about X, Y and Z, into member moment definitions. SolveInstance reads seven inputs by index and
 * rejects the case where no axis has a magnitude. It sets IdCount from the member count before
 * filling the position, magnitude and load group lists to that count. Each entry is resolved
 * against every member in the document, its position is converted with the distance type, and only
 * the first moment per member goes to the single list output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviVio.Models;
using Grasshopper.GUI;
using Constants;
namespace ZalviVio.Components.Moments
{
    public class SkyCivMemberMoment : BaseComponent
    {
        /// <summary>
        /// Grasshopper identifies saved instances of the component by this GUID, so changing it
        /// breaks existing definitions.
        /// </summary>
        public override Guid ComponentGuid => new Guid("666FC0C2-761D-44F0-9B1F-49957FEB300E");
        public SkyCivMemberMoment()
          : base("SkyCivMemberMoment", "MemberMoment",
              "Component for creating member moments by specifying x,y,z magnitudes separately.",
              "SkyCiv",
              IconConstants.MOMENTS_SUBCATEGORY_NAME)
        {

        }

        /// <summary>
        /// SolveInstance reads these inputs by position, so the order here fixes indices 0 to 6;
        /// only the member list at index 0 is required.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
           
            pManager.AddGenericParameter("Lines/Members/Member Ids", "M", "List of Lines or Members or list of Member Ids", GH_ParamAccess.list);
            pManager.AddTextParameter("DistanceType", "DT", "Distance Type i.e. Absolute/Percentage", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Position", "P", "Position along Member", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("X", "X", "Moment Magnitude about X axis.", GH_ParamAccess.list);
            pManager[3].Optional = true;
            pManager.AddNumberParameter("Y", "Y", "Moment Magnitude about Y axis.", GH_ParamAccess.list);
            pManager[4].Optional = true;
            pManager.AddNumberParameter("Z", "Z", "Moment Magnitude about Z axis.", GH_ParamAccess.list);
            pManager[5].Optional = true;
            pManager.AddGenericParameter("Load Groups", "LG", "Load Groups", GH_ParamAccess.list);
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Member Moment", "MM", "Member moment object.", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
            List<IGH_Goo> members = new List<IGH_Goo>();
            List<double> xAxisMag = new List<double>();
            List<double> yAxisMag = new List<double>();
            List<double> zAxisMag = new List<double>();
            // Stays "%" when input 1 is unconnected, because GetData then leaves the reference
            // untouched.
            string distanceType = "%";
            List<double> positionList=new List<double>();

            // Stops with no output when no members arrive.
            if (!DA.GetDataList(0, members))
                return;
            DA.GetData<string>(1, ref distanceType);
            DA.GetDataList(2, positionList);
            DA.GetDataList(3, xAxisMag);
            DA.GetDataList(4, yAxisMag);
            DA.GetDataList(5, zAxisMag);
            List<string> loadGroup = new List<string>();
            DA.GetDataList(6, loadGroup);


            // With no magnitude on any axis, the component reports an error and sets no output at
            // all.
            if (xAxisMag.Count == 0 &&
            yAxisMag.Count == 0 &&
            zAxisMag.Count == 0)
            {
            
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
               "At least one of the magnitude needs to be specified.");
            }
            else
            {
                // One moment is attempted per member. The magnitude lists are padded with 0 to
                // this count, so missing axes become zero moments.
                IdCount = members != null ? members.Count : 0;
                positionList = ProcessListForDefaults(positionList, 0);
                xAxisMag = ProcessListForDefaults(xAxisMag, 0);
                yAxisMag = ProcessListForDefaults(yAxisMag, 0);
                zAxisMag = ProcessListForDefaults(zAxisMag, 0);
                loadGroup = ProcessListForDefaults(loadGroup, "LG");
                // Every member in the document is fetched once here and reused for each lookup
                // inside the loop.
                List<Member> docMembers = Util.BeamUtil.GetAllMembers(OnPingDocument());
                List<CalvaDor.CalvaDorMomentDefinition> momentList = new List<CalvaDor.CalvaDorMomentDefinition>();
                // Starts at 0, so moment ids are numbered from 1.
                int momentId = momentList.Count;

                // Each index i reads the same slot of every filled list, so each of them must hold
                // at least IdCount entries.
                for (int i = 0; i < IdCount; i++)
                {
                    // The id is incremented before the duplicate check, so a skipped duplicate
                    // still uses up an id and leaves a gap.
                    var moment = new CalvaDor.CalvaDorMomentDefinition(++momentId, "m", 0, xAxisMag[i], yAxisMag[i], zAxisMag[i], loadGroup[i])
                    {
                        Member = Util.BeamUtil.MemberId(members[i], docMembers, out Member found),
                        Position = Util.BeamUtil.Percent(positionList[i], distanceType, found)
                    };
                    // Only the first moment for each member id is kept; later entries for the same
                    // member are dropped.
                    var endResult = momentList.Where(x => x.Member == moment.Member).ToList();

                    if (endResult.Count == 0)
                    {
                        momentList.Add(moment);
                    }
                }
                // Only the kept moments are output, so the list can be shorter than the member
                // input when ids repeat.
                DA.SetDataList(0, momentList);
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return global::ZalviVio.Properties.Resources.member_moment;
            }
        }

        /// <summary>
        /// Write and Read only defer to the base class, so this component adds nothing of its own
        /// to saved files.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            
            return base.Read(reader);
        }

        /// <summary>
        /// Passes straight through to the base expiry, keeping the recompute flag as given.
        /// </summary>
        public override void ExpireSolution(bool recompute)
        {
          
            base.ExpireSolution(recompute);
        }
    }
}
