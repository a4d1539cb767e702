/*
 * Builds one plate from a list of corners that may be node ids, Node objects or points, together
 * with a thickness, a material and optional plate attributes. Corners are resolved to Node objects
 * against the nodes that NodeUtil gathers for this document and component instance. The plate
 * itself is made by SkyCivSurfacePlates.NewPlate, so both plate components apply the same
 * thickness defaults. PlanarSurface is a separate static helper that draws a rectangle in a Rhino
 * document from the first three nodes of a list.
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
using ZalviVio.Util;
namespace ZalviVio.Components.Plates
{
    public class SkyCivNodePlates : GH_Component
    {
        public SkyCivNodePlates()
          : base("SkyCivNodePlates", "NodalPlate/NodePlate",
              "Component for creating plates from nodes.",
              "SkyCiv",
              IconConstants.GEOMETRY_SUBCATEGORY_NAME)
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                                 "Node Ids/List of Points",
                                 "Node Ids/List of Points",
                                 "Node Id List or List of Co-ordinates specified as List for a single plate i.e. If specified as node id list, it will be 1,2,3,4 or for co-ordinates, will be sent as list of points in the correct order.",
                                 GH_ParamAccess.list);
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
            // Only the attributes input may be left empty; without it, the default PlateAttrs made
            // in SolveInstance is used.
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "Plate",
                "Plate",
                "Plate",
                GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> corners = new List<IGH_Goo>();
            double thickness = 0;
            Material material = null;
            PlateAttrs attrs = new PlateAttrs();
            // The solve stops with no output as soon as the corners, thickness or material is
            // missing, and the short-circuit skips the reads after the first failure.
            if (!DA.GetDataList(0, corners) || !DA.GetData(1, ref thickness) || !DA.GetData(2, ref material)) return;
            DA.GetData(3, ref attrs);

            // A node id is looked up among the document's nodes; a Node or a point gives its own
            // coordinates.
            List<Node> nodes = NodeUtil.GetAllNodes(OnPingDocument(), InstanceGuid.ToString());
            // The casts are tried as int, then Node, then point. An item that none of them
            // accepts, or an id with no matching node, leaves null in its corner slot, and the
            // corner order follows the input order.
            Node[] coords = corners.Select(c => c.CastTo(out int id) ? nodes.Find(n => n.Index == id)
                : c.CastTo(out Node node) ? node
                : c.CastTo(out Point3d p) ? new Node(p.X, p.Y, p.Z) : null).ToArray();
            DA.SetData(0, SkyCivSurfacePlates.NewPlate(coords, thickness, material, attrs));
        }

        /// <summary>
        /// Places a plane at the first node, with its X axis toward the second node and its Y side
        /// toward the third, and adds a rectangle sized by the first and second side lengths. For
        /// example, (0,0,0), (4,0,0) and (4,3,0) give a 4 by 3 rectangle in the world XY plane.
        /// Nodes past the third are ignored, and fewer than three throws.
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


        /// <summary>
        /// Grasshopper identifies this component type by this value in saved definitions, so it has
        /// to stay the same.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("88516277-F820-42A5-94E9-FF61F639DB1B"); }
        }



    }
}
