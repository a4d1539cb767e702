/*
 * Builds structural members from Grasshopper geometry: a tree of breps, lines, curves and arcs is
 * flattened into a list of straight lines, and each line becomes one Member carrying the chosen
 * member type, the section index and the values of a MemberAttrs object. Arcs are cut into two
 * chords, brep edges and NURBS curves into the straight line between their ends, and polylines
 * into one line per segment. Indices of new members continue from the count of members
 * BeamUtil.GetAllMembers returns. A line that CompareMemberNodes matches against an existing
 * member, or against one already built in this run, is dropped. The member type text becomes its
 * stored code through MemberTypeDict.
 */
using Grasshopper.Kernel;
using ZalviVio.Models;
using ZalviVio.Util;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using System;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using CalvaDor.Models;
using System.Collections.Generic;
using System.Globalization;

namespace ZalviVio.Components.Members
{
    public class SkyCivMemberFromBLC : BaseComponent
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public SkyCivMemberFromBLC()
        : base("SkyCivMemberFromBLC", "CreateBeam/CreateMember",
            "Component for Converting Brep/Line/Curve to Member/Beam and Associate Cross Section with it.", "SkyCiv",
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
            get { return new Guid("17D1CDCE-C2D9-465E-8058-708103091E2A"); }
        }

        /// <summary>
        /// Keys must match the MemberType options exactly, since the lookup is case- and
        /// spelling-sensitive; "Joist" and "Joist Member" both give "joist", so either text yields
        /// the same stored code.
        /// </summary>
        public static readonly Dictionary<string, string> MemberTypeDict = new Dictionary<string, string>
    {
      { "Normal", "normal" },
      { "Continous", "normal_continuous" },
      { "Compression Member", "compression" },
      { "Tension Member", "tension" },
      { "Cable", "cable" },
      { "Rigid Link", "rigid" },
      { "Joist", "joist" },
      { "Joist Member", "joist" }
    };

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access gathers items from every branch, but the output is one flat list that
            // keeps no branch structure.
            pManager.AddGenericParameter("Brep/Lines/Curves", "B/L/C", "Brep/Lines/Curves as an input for creating members.", GH_ParamAccess.tree);

            pManager.AddGenericParameter("Section", "CS", "Section", GH_ParamAccess.item);

            pManager.AddTextParameter("Member Spec.", "MS", "Member Specification i.e. Custom/Truss/Frame/Mini", GH_ParamAccess.item, "Frame");
            pManager[2].Optional = true;

            // The default "Continous" is a MemberTypeDict key and maps to "normal_continuous".
            pManager.AddTextParameter("MemberType", "MT", "Member Type i.e. Normal/Continous/Cable/Rigid Link/Compression Member/Tension Member/Joist Member", GH_ParamAccess.item, "Continous");
            pManager[3].Optional = true;

            pManager.AddGenericParameter("Member Attrs", "MA", "Attributes for creating members", GH_ParamAccess.item);
            pManager[4].Optional = true;


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Members", "M", "Members", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<GH_Brep> breps = new List<GH_Brep>();
            List<Line> lines = new List<Line>();
            List<GH_Curve> curves = new List<GH_Curve>();
            GH_Structure<IGH_Goo> brepLineCurve = new GH_Structure<IGH_Goo>();

            DA.GetDataTree(0, out brepLineCurve);

            Section cs = null;
            DA.GetData(1, ref cs);

            MemberAttrs mAttrs = new MemberAttrs();

            String memberSpec = "Frame";
            DA.GetData(2, ref memberSpec);

            string[] memberSpecs = { "Frame", "Custom", "Truss", "Mini" };
            CustomValueLists("Member Spec", "MS", 2, memberSpecs, false, false);

            // This initial text is only used when input 3 gives no data; it is not a
            // MemberTypeDict key, so GetMemberTypeValue falls back to "continuous".
            string memberType = "Continuous";
            DA.GetData(3, ref memberType);

            string[] memberTypes = { "Normal", "Continous", "Cable", "Rigid Link", "Compression Member", "Tension Member", "Joist Member" };
            CustomValueLists("MemberType", "MT", 3, memberTypes, false, false);

            DA.GetData(4, ref mAttrs);

            if (brepLineCurve != null)
            {
                int pathCount = brepLineCurve.Branches.Count;
                for (int i = 0; i < pathCount; i++)
                {
                    List<IGH_Goo> branch = brepLineCurve.Branches[i];
                    for (int k = 0; k < branch.Count; k++)
                    {
                        IGH_Goo item = branch[k];
                        if (item != null)
                        {
                            // GetType is compared exactly, so only these four goo types are taken;
                            // points, surfaces or any other goo in the tree add no lines.
                            Type tp = item.GetType();
                            if (tp == typeof(GH_Brep))
                            {
                                breps.Add((GH_Brep)item);
                            }
                            else if (tp == typeof(GH_Line))
                            {
                                GH_Line lineGoo = (GH_Line)item;
                                lines.Add(lineGoo.Value);
                            }
                            else if (tp == typeof(GH_Curve))
                            {
                                curves.Add((GH_Curve)item);
                            }
                            else if (tp == typeof(GH_Arc))
                            {
                                GH_Arc arcGoo = (GH_Arc)item;
                                if (arcGoo != null)
                                {
                                    Arc arc = arcGoo.Value;

                                    Point3d startPoint = arc.StartPoint;
                                    Point3d midPoint = arc.MidPoint;
                                    Point3d endPoint = arc.EndPoint;

                                    // An arc becomes two straight chords meeting at its midpoint:
                                    // a half circle from (1,0,0) through (0,1,0) to (-1,0,0) gives
                                    // the lines (1,0,0)-(0,1,0) and (0,1,0)-(-1,0,0).
                                    Line l1 = new Line(startPoint, midPoint);
                                    Line l2 = new Line(midPoint, endPoint);

                                    lines.Add(l1);
                                    lines.Add(l2);
                                }
                            }

                        }
                    }
                }
            }

            // Breps and curves are turned into lines only after the whole tree is read, so their
            // lines come after all tree lines and arcs and get the later indices.
            if (breps.Count > 0)
            {
                foreach (var brep in breps)
                {
                    BrepEdgeList listOfBrepEdges = brep.Value.Edges;
                    // Each edge becomes the straight line between its end points, whatever its
                    // curvature; an edge shared by two faces of one brep is listed once, but edges
                    // repeated across separate breps give repeated lines, which the checks below
                    // deal with.
                    foreach (BrepEdge edge in listOfBrepEdges)
                    {
                        Point3d p1 = edge.PointAtStart;
                        Point3d p2 = edge.PointAtEnd;
                        Line line = new Line(p1, p2);
                        lines.Add(line);
                    }
                }
            }
            if (curves.Count > 0)
            {
                foreach (var currentCurve in curves)
                {
                    // Checked in this order; a curve of any other kind, such as an arc or a
                    // polycurve held as a curve, adds no line.
                    if (currentCurve.Value is LineCurve)
                    {
                        lines.Add(((LineCurve)currentCurve.Value).Line);
                    }
                    else if (currentCurve.Value is NurbsCurve)
                    {
                        // A NURBS curve is replaced by one straight line from its start to its
                        // end, so a curved segment loses its shape.
                        NurbsCurve tempCurve = (NurbsCurve)currentCurve.Value;
                        if (tempCurve != null)
                        {
                            Point3d p1 = tempCurve.PointAtStart;
                            Point3d p2 = tempCurve.PointAtEnd;
                            Line line = new Line(p1, p2);
                            lines.Add(line);
                        }

                    }
                    else if (currentCurve.Value is PolylineCurve)
                    {
                        PolylineCurve tempCurve = (PolylineCurve)currentCurve.Value;
                        if (tempCurve != null)
                        {
                            Polyline polyline = tempCurve.ToPolyline();
                            // One line per consecutive vertex pair: a polyline with 4 vertices
                            // gives 3 lines.
                            for (int i = 0; i + 1 < polyline.Count; i++)
                            {
                                Point3d p1 = polyline[i];
                                Point3d p2 = polyline[i + 1];
                                Line line = new Line(p1, p2);
                                lines.Add(line);
                            }
                        }
                    }
                }
            }



            // Numbering continues after the members BeamUtil gathers from the document: with 5
            // found, the first new member gets index 6, since index is incremented before use.
            List<Member> allMembers = BeamUtil.GetAllMembers(OnPingDocument(), InstanceGuid.ToString());
            List<Member> members = new List<Member>();
            int index = allMembers.Count;

            foreach (var currentLine in lines)
            {
                // Both node numbers are set to 1; the member's ends are carried by CoordA and
                // CoordB.
                int nodeA = 1;
                int nodeB = 1;

                Node startNodeCoordinates = new Node(currentLine.FromX, currentLine.FromY, currentLine.FromZ);
                Node endNodeCoordinates = new Node(currentLine.ToX, currentLine.ToY, currentLine.ToZ);

                // A line matching a document member is skipped before index is incremented, so it
                // uses up no number.
                int existingIndex = allMembers.FindIndex(em => CompareMemberNodes(em, startNodeCoordinates, endNodeCoordinates));
                if (existingIndex == -1)
                {
                    Member m = new Member();
                    m.Index = ++index;
                    m.NodeA = nodeA;
                    m.NodeB = nodeB;
                    m.CoordA = startNodeCoordinates;
                    m.CoordB = endNodeCoordinates;
                    m.Membertype = GetMemberTypeValue(memberType);
                    m.RotationAngle = mAttrs.RotationAngle;
                    m.FixityA = mAttrs.FixityA;
                    m.FixityB = mAttrs.FixityB;
                    // Offsets are written in invariant culture, so 0.5 becomes "0.5" on any system
                    // locale; OffsetA and OffsetB must each hold at least three values.
                    m.offset_Ax = mAttrs.OffsetA[0].ToString(CultureInfo.InvariantCulture);
                    m.offset_Ay = mAttrs.OffsetA[1].ToString(CultureInfo.InvariantCulture);
                    m.offset_Az = mAttrs.OffsetA[2].ToString(CultureInfo.InvariantCulture);
                    m.offset_Bx = mAttrs.OffsetB[0].ToString(CultureInfo.InvariantCulture);
                    m.offset_By = mAttrs.OffsetB[1].ToString(CultureInfo.InvariantCulture);
                    m.offset_Bz = mAttrs.OffsetB[2].ToString(CultureInfo.InvariantCulture);

                    // Without a section input cs stays null and SectionId keeps the Member
                    // default.
                    if (cs != null)
                    {
                        m.SectionId = cs.Index;
                    }
                    // Checking this run's own list stops one line given twice, for example by a
                    // brep edge and a separate line, from giving two members.
                    existingIndex = members.FindIndex(em => CompareMemberNodes(em, startNodeCoordinates, endNodeCoordinates));
                    if (existingIndex == -1)
                    {
                        members.Add(m);
                    }
                }
                else
                {
                    continue;
                }
            }
            DA.SetDataList(0, members);
        }



        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.line_2_beam;
            }
        }
        /// <summary>
        /// Maps display text to stored code: "Rigid Link" gives "rigid", while text with no key,
        /// such as "Continuous", gives "continuous".
        /// </summary>
        private string GetMemberTypeValue(string displayMT)
        {
            string value;
            MemberTypeDict.TryGetValue(displayMT, out value);
            if (value == null)
            {
                value = "continuous";
            }
            return value;
        }
    }
}
