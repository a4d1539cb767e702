using System.Drawing;
using CalvaDor.Models;
using Grasshopper.Kernel;
using System;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino;

using System.Net.Http;
using System.Windows.Forms;
using ZalviVio.Models;
using System.Linq;
using Point3d = Rhino.Geometry.Point3d;
using Grasshopper.GUI.Canvas;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using static Newtonsoft.Json.Formatting;
using ZalviVio.Util;
using System.Net.Http.Headers;
using Rhino.Geometry.Collections;

namespace ZalviVio.Components.Meshing
{
    /// <summary>
    /// Grasshopper component that only declares inputs and an output for surface meshing; it has no
    /// SolveInstance of its own, so nothing is computed here.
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
        /// Hidden exposure keeps the component off the toolbar panels while existing documents can
        /// still load it.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access, so each solve receives every plate id, plate or surface at once rather
            // than one per iteration.
            pManager.AddGenericParameter("Plate ID/Plate/Surface", "PID/Plates/Surface", "Plate id in a string/number form or plate object  or surface .", GH_ParamAccess.list);

            pManager.AddTextParameter("Type of Elements", "Elements", "Elements to choose from Unstructured Qudrilaterals/Structured Quadrilaterials .", GH_ParamAccess.item);

            pManager.AddTextParameter("Meshing Method", "Method", "ElementsMeshing method to choose from Frontal/Frontal Alternate/Adaptive/Parallelogram Packing/Delaunay .", GH_ParamAccess.item);

            // Granularity is a single number per solve; its description states values are at most
            // 1.
            pManager.AddNumberParameter("Granularity", "Granularity", "Physical Size of the mesh to generate either Coarse or Fine meshing. Values will always be <=1.", GH_ParamAccess.item);


        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.AddGenericParameter("Mesh", "Mesh", "Meshed Surfaces", GH_ParamAccess.list);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // A null icon makes Grasshopper fall back to its default component image.
                return null;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("114CB1B9-54E5-4A72-8CE8-B9B524FA570D"); }
        }
    }
}
