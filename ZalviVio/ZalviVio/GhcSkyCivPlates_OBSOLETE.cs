/*
 * Parses a material-and-thickness string, flattens a tree of meshes and turns each mesh face into
 * a plate definition holding the face's vertex indices and coordinates. SolveInstance reads both
 * inputs and walks every face of every mesh in tree order. It skips a face whose point key matches
 * an earlier one and numbers the kept plates from 1. All kept plates leave together in one
 * CalvaDorPlates object on the single output, and no state is kept between runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using CalvaDor;
using CalvaDor.Models;
using Rhino.Geometry;
using ZalviVio.CalvaDor;
using Newtonsoft.Json;
using Constants;

namespace ZalviVio
{

    /// <summary>
    /// Turns the faces of input meshes into plate definitions sharing one material and thickness,
    /// dropping faces whose vertex positions repeat.
    /// </summary>
    public class GhcSkyCivPlates_OBSOLETE : GH_Component
    {

        /// <summary>
        /// Registers the name, nickname and description, and places the component on the SkyCiv tab
        /// under the geometry subcategory from IconConstants.
        /// </summary>
        public GhcSkyCivPlates_OBSOLETE()
          : base("SkyCivPlates", "SkyCiv Plates", "Component for plates",
                "SkyCiv", IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }



        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access hands the whole mesh tree to one SolveInstance call, which flattens it,
            // so the branch structure is not kept in the output.
            pManager.AddGenericParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.tree);
            // Item access on M&T means Grasshopper runs SolveInstance once per M&T item, each time
            // with the full mesh tree.
            pManager.AddGenericParameter("M&T", "M&T", "M&T", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            // One CalvaDorPlates object per run carries every plate.
            pManager.AddGenericParameter("Plate", "Plate", "Plate", GH_ParamAccess.item);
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
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {



            var calvaDorPlates = new CalvaDorPlates();

            // Plate keys start at 1 and rise only when a face is kept, so dropped duplicates leave
            // no gaps in the numbering.
            int i = 1;           


            string material_thickness = null;
            DA.GetData("M&T", ref material_thickness);
            // Part 0 must hold a material name with an id in parentheses and part 1 a number
            // followed by "("; for example "Steel(3)::0.2(x)" gives material "Steel", id 3 and
            // thickness 0.2.
            string[] materialThicknessArray = material_thickness.Split(new string[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
            string materialString = materialThicknessArray[0];
            int begin = materialString.IndexOf("(") + 1;
            int end = materialString.IndexOf(")");
            // The id goes through short.Parse, so a value outside -32768 to 32767 throws an
            // OverflowException before it is widened to int.
            int materialId = short.Parse(materialString.Substring(materialString.IndexOf("(") + 1, end - begin));
            string materialVal = materialString.Substring(0, materialString.IndexOf("("));
            string thicknessString = materialThicknessArray[1];
            int beginning = thicknessString.IndexOf("(") + 1;
            int endSt = thicknessString.IndexOf(")");
            // Thickness is the text before the first "(" read by double.Parse under the current
            // culture, so its decimal separator must match the machine's settings.
            double thickness = double.Parse(thicknessString.Substring(0, thicknessString.IndexOf("(")));



            GH_Structure<IGH_Goo> meshContainingTree = new GH_Structure<IGH_Goo>();
            DA.GetDataTree("Mesh", out meshContainingTree);
            int meshContainingPathsCount = meshContainingTree.Branches.Count;

            List<Rhino.Geometry.Mesh> meshList = new List<Rhino.Geometry.Mesh>();

            for (int j = 0; j < meshContainingPathsCount; j++)
            {
                List<IGH_Goo> eachList = meshContainingTree.Branches[j];
                GH_Path path = meshContainingTree.Paths[j];
                for (int p = 0; p < eachList.Count; p++)
                {

                    // Every item is cast to GH_Mesh, so the tree must hold only meshes; a branch's
                    // path plays no part.
                    GH_Mesh meshGoo = (GH_Mesh)eachList[p];
                    meshList.Add(meshGoo.Value);


                }
            }



            List<MeshFace> meshFaces = new List<MeshFace>();

            Dictionary<string, CalvaDorPlateDefinition> skyCivPlates = new Dictionary<string, CalvaDorPlateDefinition>();
            List<string> nodeLists = new List<string>();

            List<Point3d> verticesList = new List<Point3d>();

            Dictionary<Point3d, int> verticesListDict = new Dictionary<Point3d, int>();
            int point3dId = 1;

            foreach (var mesh in meshList)
            {
                foreach (Point3f pointF3 in mesh.Vertices)
                {
                    Point3d point3D = (Point3d)(pointF3);
                    verticesList.Add(point3D);
                    if (!verticesListDict.ContainsKey(point3D))
                    {
                        verticesListDict.Add(point3D, point3dId);
                        point3dId = point3dId + 1;
                    }

                }
            }


            foreach (var mesh in meshList)
            {
                foreach (MeshFace face in mesh.Faces)
                {


                    CalvaDorPlateDefinition skcPlate = new CalvaDorPlateDefinition();
                    // Keys are vertex indices local to this mesh, not positions shared across
                    // meshes.
                    Dictionary<int, Node> nodes = new Dictionary<int, Node>();

                    StringBuilder nodesBuilder = new StringBuilder();

                    // Mesh vertices are single-precision Point3f values, widened to double when
                    // passed to Node.
                    Node nodeA = new Node(mesh.Vertices[face.A].X, mesh.Vertices[face.A].Y, mesh.Vertices[face.A].Z);
                    Node nodeB = new Node(mesh.Vertices[face.B].X, mesh.Vertices[face.B].Y, mesh.Vertices[face.B].Z);
                    Node nodeC = new Node(mesh.Vertices[face.C].X, mesh.Vertices[face.C].Y, mesh.Vertices[face.C].Z);

                    // A face that repeats an index, for example A equal to B, would make Add throw
                    // without these checks; the first coordinate for that index stays.
                    if (!nodes.ContainsKey(face.A))
                    {
                        nodes.Add(face.A, nodeA);
                    }

                    if (!nodes.ContainsKey(face.B))
                    {
                        nodes.Add(face.B, nodeB);
                    }

                    if (!nodes.ContainsKey(face.C))
                    {
                        nodes.Add(face.C, nodeC);
                    }

                    // Rhino marks a face as a triangle when C equals D and as a quad otherwise, so
                    // exactly one of this branch and the quad branch runs.
                    if (face.IsTriangle)
                    {
                        // Nodes becomes the comma-joined local indices; a face on vertices 0, 1
                        // and 2 gives "0,1,2".
                        nodesBuilder = nodesBuilder.Append(face.A)
                       .Append(",")
                       .Append(face.B)
                       .Append(",")
                       .Append(face.C);

                        skcPlate.Triangle = true;

                    }

                    if (face.IsQuad)
                    {

                        // D is read only for quads, so a triangle plate leaves NodeCoordinatesD
                        // unset.
                        Node nodeD = new Node(mesh.Vertices[face.D].X, mesh.Vertices[face.D].Y, mesh.Vertices[face.D].Z);
                        nodesBuilder = nodesBuilder.Append(face.A)
                        .Append(",")
                        .Append(face.B)
                        .Append(",")
                        .Append(face.C)
                        .Append(",")
                        .Append(face.D);

                        if (!nodes.ContainsKey(face.D))
                        {
                            nodes.Add(face.D, nodeD);
                        }


                        skcPlate.NodeCoordinatesD = nodeD;
                        skcPlate.Quad = true;
                    }




                    skcPlate.NodeCoordinatesA = nodeA;
                    skcPlate.NodeCoordinatesB = nodeB;
                    skcPlate.NodeCoordinatesC = nodeC;





                    // Duplicate check compares the faces' vertex positions, so only a face on the
                    // same points as an earlier one is dropped.
                    string pointsKey = string.Join(";", nodes.Values.Select(n => n.X + " " + n.Y + " " + n.Z));
                    // The key lists coordinates in the node dictionary's order, A, B, C then D, so
                    // the same points in another order, such as B, C, A, make a different key and
                    // that face is kept; the lookup scans every earlier key.
                    if (nodeLists.FindIndex(x => x.Equals(pointsKey)) == -1)
                    {
                        nodeLists.Add(pointsKey);
                        skcPlate.Nodes = nodesBuilder.ToString();
                        skcPlate.NodeDict = nodes;
                        // Material and thickness are the same for every plate because they come
                        // from the single M&T item of this run.
                        skcPlate.Thickness = thickness;
                        skcPlate.MaterialId = materialId;
                        skcPlate.Material = materialVal;
                        // Keys run "1", "2" and so on across all meshes in tree order, not per
                        // mesh.
                        skyCivPlates.Add(i.ToString(), skcPlate);
                        i = i + 1;
                        meshFaces.Add(face); ;


                    }


                }


            }





            calvaDorPlates.PlateDict = skyCivPlates;

            // The whole dictionary goes out as one item, even when no face was kept.
            DA.SetData("Plate", calvaDorPlates);
        }


        /// <summary>
        /// Provides an Icon for the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                // The icon bitmap comes from the project's embedded resources.
                return Properties.Resources.plate;

            }
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper matches saved components to this class by this fixed id when a file is
            // opened.
            get { return new Guid("b331067a-da15-40ac-901c-b30bb5d4fe84"); }
        }



    }

}
