/*
 * Builds one uniform pressure per plate from lists of plates and X, Y and Z magnitudes.
 * SolveInstance stops with an error when no magnitude list has values. Otherwise it pads the
 * magnitude and load-group lists to the plate count and pairs index i of each list with plate i.
 * PlateId, also used by the linear pressure component, turns each plate entry into an id against
 * the plates found for this document and component.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using GH_IO.Serialization;
using ZalviVio.Constants;
using ZalviVio.Properties;
using CalvaDor.Models;
using ZalviVio.Util;

namespace ZalviVio.Components.Pressures
{
    public class SkyCivUniformPlatePressures : BaseComponent
    {
        private bool UniformClicked = false;
        private bool LinearClicked = false;

        public SkyCivUniformPlatePressures() : base("SkyCivUniformPlatePressures", "UniformPlatePressures/UPP",
          "Component for applying pressures for Plate with Uniform Load Distribution.",
            "SkyCiv", global::Constants.IconConstants.LOADS_SUBCATEGORY_NAME)
        {
        }

        /// <summary>
        /// The plate list at 0 is the only required input, and axes at 5 has the registered default
        /// "Global".
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Plate ID/Plates/Surfaces", "PID/Plates/Surfaces",
            "Plate id list in a string/number form or plate object list or surface list.", GH_ParamAccess.list);
            pManager.AddNumberParameter("X Magnitude", "XMag",
                "Magnitudde of Pressure in X direction", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager.AddNumberParameter("Y Magnitude", "YMag",
                "Magnitudde of Pressure in Y direction", GH_ParamAccess.list);
            pManager[2].Optional = true;
            pManager.AddNumberParameter("Z Magnitude", "ZMag",
                "Magnitudde of Pressure in Z direction", GH_ParamAccess.list);
            pManager[3].Optional = true;
            pManager.AddGenericParameter(ParamNameConstants.LOAD_GROUPS, "LG", "Load Groups", GH_ParamAccess.list);
            pManager[4].Optional = true;
            pManager.AddTextParameter("Axes", "Axes",
                "Apply the load along the structure's global axes or the plate's local axes.Possible values are Global,Global Projected,Local.", GH_ParamAccess.item, "Global");
            pManager[5].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Plate Pressures", "PP", "Plate pressure objects", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<IGH_Goo> plates = new List<IGH_Goo>();
            List<double> x = new List<double>();
            List<double> y = new List<double>();
            List<double> z = new List<double>();
            List<string> loadGroup = new List<string>();
            string axes = "Global";

            if (!DA.GetDataList(0, plates)) return;
            DA.GetDataList(1, x);
            DA.GetDataList(2, y);
            DA.GetDataList(3, z);
            DA.GetDataList(4, loadGroup);
            DA.GetData(5, ref axes);

            // One empty axis is fine because it is padded with zeros, but with all three empty
            // there is no pressure to make.
            if (x.Count == 0 && y.Count == 0 && z.Count == 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "At least one of the magnitude needs to be specified.");
                return;
            }

            // One pressure per plate; a single magnitude applies to every plate.
            IdCount = plates.Count;
            // The padded lists are reassigned here and must hold at least IdCount entries for the
            // indexing in the loop below.
            x = ProcessListForDefaults(x, 0d);
            y = ProcessListForDefaults(y, 0d);
            z = ProcessListForDefaults(z, 0d);
            loadGroup = ProcessListForDefaults(loadGroup, "LG");

            // Fetched once so that every PlateId call searches the same list.
            List<Plate> docPlates = PlateUtil.GetAllPlates(OnPingDocument(), InstanceGuid);
            List<PlatePressure> pressures = new List<PlatePressure>();
            for (int i = 0; i < IdCount; i++)
            {
                // The axes label is lowercased, so "Local" is stored as "local".
                pressures.Add(new PlatePressure { PlateId = PlateId(plates[i], docPlates), XMag = x[i], YMag = y[i], ZMag = z[i], LoadGroup = loadGroup[i], Axes = axes.ToLower() });
            }
            DA.SetDataList(0, pressures);
        }

        /// <summary>
        /// Plate id of an id, or of a plate object by its place, from 1, among the plates wired
        /// into the assembly; 0 for anything else.
        /// </summary>
        internal static int PlateId(IGH_Goo item, List<Plate> plates)
        {
            // The int cast is tried first, so an entry that converts to a number is used as an id
            // directly. For a plate object, IndexOf gives its 0-based place, or -1 when the plate
            // is not in the list. Adding 1 makes the result 1-based and 0 for an unknown plate:
            // the third plate gives 3.
            return item.CastTo(out int id) ? id : item.CastTo(out Plate plate) ? plates.IndexOf(plate) + 1 : 0;
        }

        protected override System.Drawing.Bitmap Icon => Resources.plate_pressure;

        public override Guid ComponentGuid => new Guid("A08F9EC8-803A-4AAA-BAC8-2DB0EB1B5490");
    }
}
