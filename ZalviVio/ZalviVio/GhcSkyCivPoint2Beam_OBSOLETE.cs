using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel;
using GH_IO;
using GH_IO.Serialization;
using Newtonsoft.Json;
using CalvaDor;
using Rhino.Geometry;
using CalvaDor.Models;
using Constants;
using ZalviVioUtil;
using ZalviVio.Util;

namespace ZalviVio
{
    /// <summary>
    /// Builds one beam per line, from line curves or consecutive point pairs, and numbers members
    /// per component instance through shared static dictionaries.
    /// </summary>
    public class GhcSkyCivPoint2Beam_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Each implementation of GH_Component must provide a public 
        /// constructor without any arguments.
        /// Category represents the Tab in which the component will appear, 
        /// Subcategory the panel. If you use non-existing tab or panel names, 
        /// new tabs/panels will automatically be created.
        /// </summary>
        public GhcSkyCivPoint2Beam_OBSOLETE()
          : base("SkyCivPoint2Beam_OBSOLETE", "Point2Beam",
              "Component for Converting Points to Beam and Associate Cross Section",
              "SkyCiv", IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("CrossSection", "CS", "CrossSection", GH_ParamAccess.item);
            pManager.AddGenericParameter("Points", "Points", "Points",GH_ParamAccess.tree);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddGenericParameter("Beam", "Beam", "Beam", GH_ParamAccess.list);
        }

        /// <summary>
        /// The Exposure property controls where in the panel a component icon 
        /// will appear. There are seven possible locations (primary to septenary), 
        /// each of which can be combined with the GH_Exposure.obscure flag, which 
        /// ensures the component will only be visible on panel dropdowns.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
        /// to store data in output parameters.</param>
        /// 
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {

                List<CalvaDorBeam> skyCivBeams = new List<CalvaDorBeam>();


                string crossSection = null;
                DA.GetData("CrossSection", ref crossSection);
                int startNodeId = 0;
                int endNodeId = 0;
                int memberId = 0;

                List<Line> lines = new List<Line>();

                // Reusing the start id already recorded for this instance keeps member numbering
                // stable across recomputes.
                if(MemberSettings.memberStartIdDict.ContainsKey(InstanceGuid.ToString()))
                {
                    MemberSettings.memberStartIdDict.TryGetValue(InstanceGuid.ToString(), out memberId);
                    MemberSettings.memberEndIdDict.TryGetValue(InstanceGuid.ToString(), out endNodeId);

                }
                else
                {
                    if (MemberSettings.memberEndIdDict.Values.Count > 0)
                    {
                        // A new instance starts after the highest end id any other instance has
                        // recorded, so their members do not overlap.
                        memberId = MemberSettings.memberEndIdDict.Values.Max();
                    }

                    MemberSettings.memberStartIdDict.Add(InstanceGuid.ToString(), memberId);

                }

        

                // Beam end nodes are numbered by their index in this document-wide node list;
                // "not found" (-1) leaves the node out of the beam's node
                // dictionary.
                var nodesList = NodeUtil.GetAllNodesForPoint2Beam(OnPingDocument());

                GH_Structure<IGH_Goo> firstTree = new GH_Structure<IGH_Goo>();
                string pathName = "Points";
                List<Point3d> firstPoints = new List<Point3d>();                
                DA.GetDataTree(pathName, out firstTree);
                int firstPathCount = firstTree.Branches.Count;
                for (int i = 0; i < firstPathCount; i++)
                {
                    List<IGH_Goo> eachList = firstTree.Branches[i];
                    GH_Path path = firstTree.Paths[i];


                    for (int j = 0; j < eachList.Count; j++)
                    {
                        // Only line curves are taken; other curve types are skipped without a
                        // warning.
                        if(eachList[j] != null && eachList[j].TypeName == "Curve")
                        {
                            var curve = (GH_Curve)eachList[j];
                            if(curve.Value is LineCurve)
                            {
                                var line = ((LineCurve)curve.Value).Line;
                                lines.Add(line);
                            }
                        }

                        // Each point is paired with the next item, so points A, B, C give lines
                        // A-B and B-C; a null item gives no line, and a point followed by anything
                        // else starts no line.
                        if (eachList[j] != null && eachList[j].TypeName == "Point" && j + 1 < eachList.Count && eachList[j + 1] != null && eachList[j + 1].TypeName == "Point")
                        {
                            var firstPoint = (GH_Point)eachList[j];
                            var secondPoint = (GH_Point)eachList[j+1];
                            Point3d ptF1 = new Point3d(firstPoint.Value.X, firstPoint.Value.Y, firstPoint.Value.Z);
                            Point3d ptF2 = new Point3d(secondPoint.Value.X, secondPoint.Value.Y, secondPoint.Value.Z);
                            Line line = new Line(ptF1, ptF2);
                            lines.Add(line);
                        }

                     

                    }

                }



                foreach (Line line in lines)
                {
                    int startNode = 0;
                    int endNode = 0;
                    CalvaDorBeam calvaDorBeam = new CalvaDorBeam();
                    Dictionary<string, Node> nodeDictBeam = new Dictionary<string, Node>();
                    CalvaDorNodes calvaDorNodes = new CalvaDorNodes();
                    Node startNodeCoordinates = new Node(line.FromX, line.FromY, line.FromZ);
                    Node endNodeCoordinates = new Node(line.ToX, line.ToY, line.ToZ);
                    string indexOfStartNode = nodesList.FindIndex(x => x != null && x.Equals(startNodeCoordinates)).ToString();
                    // FindIndex returns -1 when there is no match, which parses to -1 and is
                    // stored as the member node.
                    int.TryParse(indexOfStartNode, out startNode);

                    if (!nodeDictBeam.ContainsValue(startNodeCoordinates) && startNode != -1)
                    {
                        nodeDictBeam.Add(startNode.ToString(), startNodeCoordinates);
                    }

                    string indexOfEndNode = nodesList.FindIndex(x => x != null && x.Equals(endNodeCoordinates)).ToString();
                    int.TryParse(indexOfEndNode, out endNode);
                    if (!nodeDictBeam.ContainsValue(endNodeCoordinates) && endNode != -1)
                    {
                        nodeDictBeam.Add(endNode.ToString(), endNodeCoordinates);
                    }


                    calvaDorNodes.nodes = nodeDictBeam;
                    calvaDorBeam.MemberId = memberId + 1;
                    memberId = memberId + 1;
                    calvaDorBeam.calvaDorNodes = calvaDorNodes;
                    Member calvaDorMember = new Member();
                    List<String> nodesForBeam = new List<string>(calvaDorNodes.nodes.Keys);
                    calvaDorMember.NodeA = startNode;
                    calvaDorMember.NodeB = endNode;
                    // The cross section string is split on "::" into at least five parts: material
                    // first, cross section id in the fifth part; fewer parts throw.
                    var parts = crossSection.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
                    string materialSection = parts[0];

                    int begin = materialSection.IndexOf("(") + 1;
                    int end = materialSection.IndexOf(")");
                    string materialId = materialSection.Substring(materialSection.IndexOf("(") + 1, end - begin);

                    string crossSectionSt = parts[4];
                    begin = crossSectionSt.IndexOf("(") + 1;
                    end = crossSectionSt.IndexOf(")");
                    string csId = crossSectionSt.Substring(crossSectionSt.IndexOf("(") + 1, end - begin);

                    string crossSectionx = crossSectionSt.Substring(0, begin - 1);
                    string[] crossSections = new string[] { parts[1], parts[2], parts[3], parts[4] };
                    // Int16.Parse throws above 32767 or on non-numeric text; the catch below
                    // rethrows it with the trace in the message.
                    calvaDorMember.SectionId = Int16.Parse(csId);



                    Dictionary<string, Member> skyCivMembers = new Dictionary<string, Member>();

                    // Members are keyed by the already-incremented id, matching MemberId on the
                    // beam.
                    skyCivMembers.Add(memberId.ToString(), calvaDorMember);
                    calvaDorBeam.Members = skyCivMembers;
                    calvaDorBeam.CrossSection = crossSections;
                    calvaDorBeam.MaterialSection = materialSection;

                    skyCivBeams.Add(calvaDorBeam);




                }

                endNodeId = memberId;

                // The end id is recorded on every run, so later runs with more lines raise it and
                // other instances number from the current maximum.
                MemberSettings.memberEndIdDict[InstanceGuid.ToString()] = memberId;


                var jsonStr = JsonConvert.SerializeObject(skyCivBeams);

                DA.SetDataList("Beam", skyCivBeams);
            }
            catch (Exception e)
            {
                // Wrapping loses the original exception type but keeps its message and stack trace
                // in the text.
                throw new Exception(string.Format("Exception: {0} Trace: {1}", e.Message, e.StackTrace));
            }
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return Properties.Resources.point_2_beam;


            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("cb8818e8-3f3b-4f3d-97df-35c1a7a7ed56"); }
        }


    }

}
