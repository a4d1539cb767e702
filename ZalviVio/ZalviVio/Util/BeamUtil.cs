using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using CalvaDor.Models;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ZalviVio.Util
{
    /// <summary>
    /// Collects members from the member components on the canvas, in document order.
    /// </summary>
    public class BeamUtil
    {
        /// <summary>
        /// The instance is compared as a string, so a null instanceGuid never matches and no
        /// component is skipped.
        /// </summary>
        public static List<Member> GetAllMembers(GH_Document document, string instanceGuid = null)
        {
            List<Member> members = new List<Member>();

            // List all objects in the loaded document
            foreach (var obj in document.Objects)
            {
                if (obj.InstanceGuid.ToString() == instanceGuid)
                {
                    // Skip current instance
                    continue;
                }

                if (obj is Components.Members.SkyCivMemberFromBLC)
                {
                    // Cast object to our component (or some other grasshopper component)
                    Components.Members.SkyCivMemberFromBLC component = obj as Components.Members.SkyCivMemberFromBLC;

                    if (component != null)
                    {
                        // Get the Members output and evaluate the results
                        Param_GenericObject output = component.Params.Output[0] as Param_GenericObject;

                        if (output != null && !output.VolatileData.IsEmpty)
                        {
                            // Every branch of the output is read.
                            int pathCount = output.VolatileData.PathCount;
                            for (int i = 0; i < pathCount; i++)
                            {
                                // Get all the data within the branch
                                List<IGH_Goo> values = (List<IGH_Goo>)output.VolatileData.get_Branch(i);

                                for (int ii = 0; ii <= values.Count - 1; ii++)
                                {
                                    IGH_Goo value = values[ii];

                                    // CastTo filters out goo that cannot become a Member. The
                                    // extra null check covers a cast that succeeds but yields
                                    // null.
                                    if (value != null && value.CastTo(out Member r))
                                    {
                                        if (r != null)
                                        {
                                            // Add the member in the list
                                            members.Add(r);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (obj is Components.Members.SkyCivMemberFromPoints)
                {
                    // Cast object to our component (or some other grasshopper component)
                    Components.Members.SkyCivMemberFromPoints component = obj as Components.Members.SkyCivMemberFromPoints;

                    if (component != null)
                    {
                        // Get the Members output and evaluate the results
                        Param_GenericObject output = component.Params.Output[0] as Param_GenericObject;

                        if (output != null && !output.VolatileData.IsEmpty)
                        {
                            // Same read as above, applied to members built from
                            // points.
                            int pathCount = output.VolatileData.PathCount;
                            for (int i = 0; i < pathCount; i++)
                            {
                                // Get all the data within the branch
                                List<IGH_Goo> values = (List<IGH_Goo>)output.VolatileData.get_Branch(i);

                                for (int ii = 0; ii <= values.Count - 1; ii++)
                                {
                                    IGH_Goo value = values[ii];

                                    if (value != null && value.CastTo(out Member r))
                                    {
                                        if (r != null)
                                        {
                                            // Add the member in the list
                                            members.Add(r);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return members;
        }

        /// <summary>
        /// Member id of an id, of a Member, or of a line or curve between the ends of one of the
        /// document's members. found is that member when it is in the document, else null.
        /// </summary>
        public static int MemberId(IGH_Goo item, List<Member> members, out Member found)
        {
            Curve curve = item.CastTo(out Line line) ? new LineCurve(line) : item.CastTo(out Curve c) ? c : null;
            found = item.CastTo(out int id) ? members.Find(m => m.Index == id)
                : item.CastTo(out Member member) ? member
                : curve != null ? members.Find(m => Components.BaseComponent.CompareMemberNodes(m, new Node(curve.PointAtStart.X, curve.PointAtStart.Y, curve.PointAtStart.Z), new Node(curve.PointAtEnd.X, curve.PointAtEnd.Y, curve.PointAtEnd.Z)))
                : null;
            return found?.Index ?? id;
        }

        /// <summary>
        /// Position in percent of the member length, as the model takes it. An "Absolute" distance
        /// is converted only when the member is known; for example 2 on a 4 long member gives 50.
        /// </summary>
        public static double Percent(double position, string distanceType, Member member)
        {
            if (distanceType != "Absolute" || member == null) return position;
            return position * 100 / new Point3d(member.CoordA.X, member.CoordA.Y, member.CoordA.Z).DistanceTo(new Point3d(member.CoordB.X, member.CoordB.Y, member.CoordB.Z));
        }
    }
}
