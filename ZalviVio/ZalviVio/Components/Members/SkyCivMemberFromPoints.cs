using Grasshopper.Kernel;
using ZalviVio.Models;
using ZalviVio.Util;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using System;
using Rhino.Geometry;
using CalvaDor.Models;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ZalviVio.Components.Members
{
    /// <summary>
    /// Builds one member per pair of consecutive points in each branch of the input tree, and one
    /// per straight line curve found there.
    /// </summary>
    public class SkyCivMemberFromPoints : BaseComponent
    {
        	/// <summary>
            /// Each implementation of GH_Component must provide a public 
            /// constructor without any arguments.
            /// Category represents the Tab in which the component will appear, 
            /// Subcategory the panel. If you use non-existing tab or panel names, 
            /// new tabs/panels will automatically be created.
            /// </summary>
            public SkyCivMemberFromPoints()
            : base("SkyCivMemberFromPoints", "CreateBeam/CreateMember",
                "Component for converting points to beam and Associate Cross Section with it." +
                "While doing this it will create beams from points in a sequential manner i.e n, n+1 point " +
                "will make 1 beam & so on.", "SkyCiv",
                global::Constants.IconConstants.GEOMETRY_SUBCATEGORY_NAME)
            {
            }

            /// <summary>
            /// Each SkyCiv component must have a unique Guid to identify it. 
            /// It is vital this Guid doesn't change otherwise old ghx files 
            /// that use the old ID will partially fail during loading.
            /// </summary>
            public override Guid ComponentGuid
            {
                get { return new Guid("160FB720-769E-4A2C-B35A-A522AE59E534"); }
            }

            protected override void RegisterInputParams(GH_InputParamManager pManager)
            {
                // Tree access keeps branches apart, so points are only paired within the same
                // branch, never across branches.
                pManager.AddGenericParameter("Points", "Points", "Collection of points to be converted to beam/members.It does this by converting sequential points to members.", GH_ParamAccess.tree);

                pManager.AddGenericParameter("Section", "CS", "Cross Section.", GH_ParamAccess.item);

                pManager.AddTextParameter("Member Spec.", "MS", "Member Specification i.e. Custom/Truss/Frame/Mini", GH_ParamAccess.item, "Frame");
                // Optional with a "Frame" default, so the solve still runs when nothing is wired
                // in.
                pManager[2].Optional = true;

                pManager.AddGenericParameter("Member Attrs", "MA", "Attributes for creating members", GH_ParamAccess.item);

                pManager[3].Optional = true;
            }

            protected override void RegisterOutputParams(GH_OutputParamManager pManager)
            {
                pManager.AddGenericParameter("Members", "M", "Members", GH_ParamAccess.list);
            }


            protected override void SolveInstance(IGH_DataAccess DA)
            {
                List<Line> lines = new List<Line>();
                GH_Structure<IGH_Goo> pointsTree = new GH_Structure<IGH_Goo>();

                // A missing or empty tree leaves pointsTree with no branches and the output list empty.
                DA.GetDataTree(0, out pointsTree);

                // Defaults stand when no attributes are wired; the offset reads further down index
                // OffsetA and OffsetB at 0 to 2, so those arrays must hold three values.
                MemberAttrs mAttrs = new MemberAttrs();

                Section cs = null;
                DA.GetData(1, ref cs);

                string memberSpec = null;
                // If no spec can be read, the solve stops and no members are output.
                if (!DA.GetData(2, ref memberSpec)) return;

                string[] memberSpecs = { "Frame", "Custom", "Truss", "Mini" };
                // Turns the spec input into a dropdown of the four allowed values; the value
                // itself was already read above.
                CustomValueLists("Member Spec", "MS", 2, memberSpecs, false, false);

                DA.GetData(3, ref mAttrs);

                if (pointsTree != null)
                {
                    int pathCount = pointsTree.Branches.Count;

                    for (int i = 0; i < pathCount; i++)
                    {
                        List<IGH_Goo> branch = pointsTree.Branches[i];
                        for (int k = 0; k < branch.Count; k++)
                        {
                            // Only curves whose geometry is a LineCurve become members; other
                            // curve kinds in this input are ignored.
                            if (branch[k].TypeName == "Curve")
                            {
                                GH_Curve curve = (GH_Curve)branch[k];
                                if (curve.Value is LineCurve)
                                {
                                    lines.Add(((LineCurve)curve.Value).Line);
                                }
                            }

                            // Pairs each point with the next item in its branch when that is a
                            // point too, so n points give n-1 lines: points P0,P1,P2 give P0-P1
                            // and P1-P2. The last point, or one followed by another kind of item,
                            // adds nothing.
                            if (branch[k].TypeName == "Point" && k + 1 < branch.Count && branch[k + 1].TypeName == "Point")
                            {
                                GH_Point temp1 = (GH_Point)branch[k];
                                GH_Point temp2 = (GH_Point)branch[k + 1];

                                Point3d from = new Point3d(temp1.Value.X, temp1.Value.Y, temp1.Value.Z);
                                Point3d to = new Point3d(temp2.Value.X, temp2.Value.Y, temp2.Value.Z);
                                Line tempLine = new Line(from, to);
                                lines.Add(tempLine);
                            }
                        }
                    }
                }

                List<Member> members = new List<Member>();
                // Numbered on from the members other components output, as SkyCivMemberFromBLC does.
                int index = BeamUtil.GetAllMembers(OnPingDocument(), InstanceGuid.ToString()).Count;
                foreach (var currentLine in lines)
                {
                    // Both node numbers stay 1; members are told apart by their end coordinates,
                    // not by node numbers.
                    int nodeA = 1;
                    int nodeB = 1;

                    Node startNodeCoordinates = new Node(currentLine.FromX, currentLine.FromY, currentLine.FromZ);
                    Node endNodeCoordinates = new Node(currentLine.ToX, currentLine.ToY, currentLine.ToZ);

                    Member m = new Member();
                    m.Index = ++index;
                    m.NodeA = nodeA;
                    m.NodeB = nodeB;
                    m.CoordA = startNodeCoordinates;
                    m.CoordB = endNodeCoordinates;
                    m.Membertype = memberSpec;
                    m.RotationAngle = mAttrs.RotationAngle;
                    m.FixityA = mAttrs.FixityA;
                    m.FixityB = mAttrs.FixityB;
                    // Offsets are sent as strings, one per axis, taken from the three-element
                    // offset arrays.
                    m.offset_Ax = mAttrs.OffsetA[0].ToString(CultureInfo.InvariantCulture);
                    m.offset_Ay = mAttrs.OffsetA[1].ToString(CultureInfo.InvariantCulture);
                    m.offset_Az = mAttrs.OffsetA[2].ToString(CultureInfo.InvariantCulture);
                    m.offset_Bx = mAttrs.OffsetB[0].ToString(CultureInfo.InvariantCulture);
                    m.offset_By = mAttrs.OffsetB[1].ToString(CultureInfo.InvariantCulture);
                    m.offset_Bz = mAttrs.OffsetB[2].ToString(CultureInfo.InvariantCulture);

                    // Without a section input, SectionId is left at whatever the Member type
                    // defaults to.
                    if (cs != null)
                    {
                        m.SectionId = cs.Index;
                    }

                    members.Add(m);

                }
                DA.SetDataList(0, members);
            }

            protected override System.Drawing.Bitmap Icon
            {
                get
                {
                return Properties.Resources.point_2_beam;
            }
            }
        }
    }
