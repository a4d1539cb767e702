/*
 * Meshes plates and surfaces into a regular grid of elements. Each input is reduced to its corner
 * points, and those corners are interpolated on a grid n cells per side, with n taken from the
 * granularity. Plates arrive as objects or as ids looked up in the plates PlateUtil gathers from
 * the document, and surfaces give the locations of their brep vertices. Three corners give a grid
 * of triangles; otherwise corners 0 to 3 span a bilinear patch that the element type text splits
 * into quads or triangle pairs. Each input that yields corners adds one Mesh to the output list.
 */
using System.Drawing;
using CalvaDor.Models;
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino;

using System.Windows.Forms;
using ZalviVio.Models;
using System.Linq;
using Point3d = Rhino.Geometry.Point3d;
using Grasshopper.GUI.Canvas;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using static Newtonsoft.Json.Formatting;
using ZalviVio.Util;
using Rhino.Geometry.Collections;

namespace ZalviVio.Components.Meshing
{
    /// <summary>
    /// Grasshopper component that meshes plates and surfaces into a regular grid of elements.
    /// </summary>
    public class SkyCivMeshComponent : GH_Component
    {
        public SkyCivMeshComponent()
          : base("SkyCivMeshComponent", "Mesher",
              "Component to perform meshing using SkyCiv's powerful mesher.",
              "SkyCiv", global::Constants.IconConstants.MESH_SUBCATEGORY_NAME)
        {
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar panel; it can still be placed by
        /// searching on the canvas.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Plate ID/Plate/Surface", "PID/Plates/Surface", "Plate id in a string/number form or plate object  or surface .", GH_ParamAccess.list);

            pManager.AddTextParameter("Type of Elements", "Elements", "Elements to choose from Unstructured Qudrilaterals/Structured Quadrilaterials .", GH_ParamAccess.item);

            pManager.AddTextParameter("Meshing Method", "Method", "ElementsMeshing method to choose from Frontal/Frontal Alternate/Adaptive/Parallelogram Packing/Delaunay .", GH_ParamAccess.item);

            pManager.AddNumberParameter("Granularity", "Granularity", "Physical Size of the mesh to generate either Coarse or Fine meshing. Values will always be <=1.", GH_ParamAccess.item);


        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddGenericParameter("Mesh", "Mesh", "Meshed Surfaces", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> items = new List<IGH_Goo>();
            string elements = "";
            double granularity = 1;
            // The meshing method (input 2) is required, but this plain grid mesher has no method to
            // choose.
            if (!DA.GetDataList(0, items) || !DA.GetData(1, ref elements) || !DA.GetData(3, ref granularity)) return;

            // Granularity is the element size as a share of the plate's sides: 0.25 gives 4 by 4
            // quads, or 16 triangles on a triangular plate. Quadrilateral element types give quads
            // on 4-corner plates, anything else two triangles per grid cell.
            int n = (int)Math.Ceiling(1 / granularity);
            // The search ignores case, so "Structured Quadrilaterals" and "unstructured quads"
            // both pick quads; any text without "Quad" gives triangle pairs.
            bool quads = elements.IndexOf("Quad", StringComparison.OrdinalIgnoreCase) >= 0;
            List<Mesh> meshes = new List<Mesh>();
            // Gathered once before the loop so every id lookup uses the same list.
            List<Plate> docPlates = PlateUtil.GetAllPlates(OnPingDocument(), InstanceGuid);
            foreach (IGH_Goo item in items)
            {
                // Plate ids (from 1, as in the assembled model) and plates give their corners,
                // surfaces their corner vertices; other items are passed over.
                Plate plate = item.CastTo(out int plateId) ? docPlates.ElementAtOrDefault(plateId - 1) : item.CastTo(out Plate given) ? given : null;
                Point3d[] c = plate != null ? plate.NodeCoordArr.Select(p => new Point3d(p.X, p.Y, p.Z)).ToArray()
                    : (item as GH_Surface)?.Value.Vertices.Select(x => x.Location).ToArray();
                // An id outside the plate list gives a null plate and, since an id is not a
                // surface, a null corner array, so that item is skipped.
                if (c == null) continue;

                bool tri = c.Length == 3;
                Mesh mesh = new Mesh();
                // Maps grid position (i, j) to the index of its vertex in the mesh so neighbouring
                // faces share vertices; triangular plates fill only the entries with i + j ≤ n.
                // Granularities that do not divide 1 round up, so 0.3 gives n = 4, the same as
                // 0.25.
                int[,] id = new int[n + 1, n + 1];
                for (int i = 0; i <= n; i++)
                {
                    // Triangle rows shrink by one: for n = 2 the rows hold 3, 2 and 1 vertices, 6
                    // in all.
                    for (int j = 0; j <= (tri ? n - i : n); j++)
                    {
                        double u = (double)i / n, v = (double)j / n;
                        // Triangles place vertices at c0 + u·(c1−c0) + v·(c2−c0); four-corner
                        // input blends the c0→c1 and c3→c2 edges by v, so (u, v) = (0, 0) is c0
                        // and (1, 1) is c2.
                        id[i, j] = mesh.Vertices.Add(tri ? c[0] + (c[1] - c[0]) * u + (c[2] - c[0]) * v
                            : (c[0] * (1 - u) + c[1] * u) * (1 - v) + (c[3] * (1 - u) + c[2] * u) * v);
                    }
                }
                for (int i = 0; i < n; i++)
                {
                    for (int j = 0; j < (tri ? n - i : n); j++)
                    {
                        if (tri)
                        {
                            mesh.Faces.AddFace(id[i, j], id[i + 1, j], id[i, j + 1]);
                            // The second triangle is added only when the cell lies wholly inside
                            // the triangle: for n = 2, row 0 gives 3 triangles and row 1 gives 1,
                            // n² in all.
                            if (i + j < n - 1) mesh.Faces.AddFace(id[i + 1, j], id[i + 1, j + 1], id[i, j + 1]);
                        }
                        else if (quads)
                        {
                            // Corners are listed in grid order around the cell so every quad has
                            // the same winding.
                            mesh.Faces.AddFace(id[i, j], id[i + 1, j], id[i + 1, j + 1], id[i, j + 1]);
                        }
                        else
                        {
                            // Each cell splits along its diagonal from (i, j) to (i + 1, j + 1).
                            mesh.Faces.AddFace(id[i, j], id[i + 1, j], id[i + 1, j + 1]);
                            mesh.Faces.AddFace(id[i, j], id[i + 1, j + 1], id[i, j + 1]);
                        }
                    }
                }
                meshes.Add(mesh);
            }
            DA.SetDataList(0, meshes);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("114CB1B9-54E5-4A72-8CE8-B9B524FA570D"); }
        }
    }
}
