using ZalviVio.Components;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using static ZalviVio.Constants.ParamNameConstants;
using static ZalviVio.Constants.PathConstants;

namespace ZalviVio.Util
{
    public class PlateUtil
    {
        /// <summary>
        /// Collects the Plates wired into the first SkyCivAssemble on the canvas, merged by path as
        /// its Plates input merges them, so a plate's place, from 1, is its id in the assembled
        /// model. A plate component that has not solved yet gives no plates.
        /// </summary>
        public static List<Plate> GetAllPlates(GH_Document document, Guid instanceGuid)
        {
            List<Plate> allPlates = new List<Plate>();
            foreach (IGH_DocumentObject obj in document.Objects)
            {
                if (obj is SkyCivAssemble assemble)
                {
                    GH_Structure<IGH_Goo> merged = new GH_Structure<IGH_Goo>();
                    foreach (IGH_Param source in assemble.Params.Input[1].Sources)
                    {
                        for (int b = 0; b < source.VolatileData.PathCount; b++)
                        {
                            merged.AppendRange((List<IGH_Goo>)source.VolatileData.get_Branch(b), source.VolatileData.Paths[b]);
                        }
                    }
                    foreach (IGH_Goo goo in merged.AllData(true))
                    {
                        if (goo.CastTo(out Plate plate))
                        {
                            allPlates.Add(plate);
                        }
                    }
                    break;
                }
            }
            // Returns an empty list, never null, when no plates are found.
            return allPlates;
        }
    }
}
