/*
 * Turns surfaces and meshes into plates that share one thickness, one material and one attribute
 * set. Every item of the input tree is visited regardless of branch. A mesh yields one plate per
 * face and a surface yields one plate on its vertices, and all plates go into one flat output
 * list. NewPlate, which the node plate component also calls, is where the thickness defaults and
 * attribute values are copied onto each Plate.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.UI;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Constants;
using ZalviVio.Models;

namespace ZalviVio.Components.Plates
{
    public class SkyCivSurfacePlates : GH_Component
    {
        public SkyCivSurfacePlates()
          : base("SkyCivSurfacePlates", "SurfacePlate/MeshPlate",
              "Component for creating plates from surfaces or meshed surfaces.",
              "SkyCiv",
              IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                      "Surface/Mesh",
                      "Surface/Mesh",
                      "Surfaces or meshed surfaces from which the plates are to be created.",
                      GH_ParamAccess.tree);
            pManager.AddGenericParameter(
                      "Plate Thickness",
                      "PT",
                      "Thickness of the plate.",
                      GH_ParamAccess.item);
            pManager.AddGenericParameter(
                    "Material",
                    "M",
                    "Material of the plate.",
                    GH_ParamAccess.item);
            pManager.AddGenericParameter(
                "Attrs",
                "Attrs",
                "Plate Attributes",
                GH_ParamAccess.item);
            // Without attributes, the default PlateAttrs made in SolveInstance is passed to every
            // plate.
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "Plate",
                "Plate",
                "List of plate object(s) created. The base index starts from 1. ",
                GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double thickness = 0;
            Material material = null;
            PlateAttrs attrs = new PlateAttrs();
            // Missing geometry, thickness or material ends the solve with no output.
            if (!DA.GetDataTree(0, out GH_Structure<IGH_Goo> surfaces) || !DA.GetData(1, ref thickness) || !DA.GetData(2, ref material)) return;
            DA.GetData(3, ref attrs);

            // One plate per mesh face, on its 3 or 4 vertices, and one per surface, on its corner
            // vertices; other items are passed over.
            List<Plate> plates = new List<Plate>();
            // AllData(true) skips null items, and the output list keeps no trace of the input
            // branches.
            foreach (IGH_Goo goo in surfaces.AllData(true))
            {
                if (goo is GH_Mesh mesh)
                {
                    foreach (MeshFace f in mesh.Value.Faces)
                    {
                        // Rhino stores a triangle with its fourth index equal to the third, so
                        // checking IsQuad takes three corners for triangles and avoids a repeated
                        // node.
                        int[] corners = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
                        // Corners are built from the mesh's single-precision vertices in face
                        // order, so a mesh with 10 faces adds 10 plates.
                        plates.Add(NewPlate(corners.Select(v => new Node(mesh.Value.Vertices[v].X, mesh.Value.Vertices[v].Y, mesh.Value.Vertices[v].Z)).ToArray(), thickness, material, attrs));
                    }
                }
                else if (goo is GH_Surface surface)
                {
                    // A surface item holds a Brep, and its vertices become the plate corners in
                    // the Brep's own vertex order.
                    plates.Add(NewPlate(surface.Value.Vertices.Select(v => new Node(v.Location.X, v.Location.Y, v.Location.Z)).ToArray(), thickness, material, attrs));
                }
            }
            DA.SetDataList(0, plates);
        }

        /// <summary>
        /// A plate on the corners with the given thickness, material and attributes. An attribute
        /// thickness of 0 means not given and takes the plate thickness.
        /// </summary>
        internal static Plate NewPlate(Node[] corners, double thickness, Material material, PlateAttrs attrs)
        {
            // For example, thickness 200 with a membrane thickness of 0 and a bending thickness of
            // 150 in the attributes gives 200 and 150. The material contributes only its Index,
            // and the diaphragm text is lowercased.
            return new Plate
            {
                NodeCoordArr = corners,
                Thickness = thickness,
                MaterialId = material.Index,
                rotZ = attrs.RotationZ,
                Offset = attrs.Offset,
                Diaphragm = attrs.Diaphragm.ToLower(),
                MembraneThickness = attrs.MembraneThickness == 0 ? thickness : attrs.MembraneThickness,
                ShearThickness = attrs.ShearThickness == 0 ? thickness : attrs.ShearThickness,
                BendingThickness = attrs.BendingThickness == 0 ? thickness : attrs.BendingThickness,
                DrillStiffFact = attrs.DrillStiffFact
            };
        }

        /// <summary>
        /// Works the same way as the helper in the node plate component. It adds a rectangle to doc
        /// on the plane through the first three nodes, sized by their first two side lengths, then
        /// redraws the views; fewer than three nodes throws.
        /// </summary>
        public static Rhino.Commands.Result PlanarSurface(RhinoDoc doc, List<Node> nodeList)
        {


            Rhino.Geometry.Point3d[] coords = nodeList.Select(x => new Point3d(x.X, x.Y, x.Z)).ToArray();

            Plane plane = new Plane(coords[0], coords[1], coords[2]);

            Rhino.Geometry.PlaneSurface srf =
                new PlaneSurface(plane, new Interval(0, coords[0].DistanceTo(coords[1])), new Interval(0, coords[1].DistanceTo(coords[2])));


            doc.Objects.Add(srf);
            doc.Views.Redraw();
            return Rhino.Commands.Result.Success;


        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {

                return global::ZalviVio.Properties.Resources.plate;
            }
        }


        public override Guid ComponentGuid
        {
            // Grasshopper identifies this component type by this value in saved definitions, so it
            // has to stay the same.
            get { return new Guid("3D91ABDB-C4EE-4778-B320-05795651A94D"); }
        }


    }

}
