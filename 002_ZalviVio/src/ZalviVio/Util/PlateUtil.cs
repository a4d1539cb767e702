using ZalviVio.Components.Plates;
using Grasshopper.Kernel;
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
        /// Collects every Plate currently held in the output data of node-plate and surface-plate
        /// components on the canvas, skipping the caller's own component so it never reads its own
        /// outputs.
        /// </summary>
        public static List<Plate> GetAllPlates(GH_Document document, Guid instanceGuid)
        {
            List<Plate> allPlates = new List<Plate>();
            foreach (IGH_DocumentObject obj in document.Objects)
            {
                // makes sure we don't get our own connections
                if (instanceGuid == obj.InstanceGuid)
                {
                    continue;
                }

                // Only these two component types are scanned; plates produced by any other
                // component are not collected.
                if (obj is SkyCivNodePlates)
                {
                    SkyCivNodePlates component = obj as SkyCivNodePlates;
                    if (component != null)
                    {
                        for (int i = 0; i <= component.Params.Output.Count - 1; i++)
                        {
                            // Check output param
                            var res = component.Params.Output[i] as Param_GenericObject;
                            // Outputs that are not generic-object params are passed over without
                            // error.
                            if (res != null)
                            {
                                // check for empty results
                                if (!res.VolatileData.IsEmpty)
                                {
                                    for (int j = 0; j < res.VolatileDataCount; j++)
                                    {
                                        var pathCount = res.VolatileData.PathCount;
                                        for (int b = 0; b < pathCount; b++)
                                        {
                                            // The hard cast throws InvalidCastException if a
                                            // branch is not a List<IGH_Goo>, so branch storage
                                            // must have that type.
                                            var resultData = (List<IGH_Goo>)res.VolatileData.get_Branch(b);
                                            for (var h = 0; h <= resultData.Count - 1; h++)
                                            {
                                                if (resultData[h].CastTo(out Plate plate))
                                                {
                                                    allPlates.Add(plate);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (obj is SkyCivSurfacePlates)
                {
                    // Same scan as the node-plate branch, applied to surface-plate components.
                    SkyCivSurfacePlates component = obj as SkyCivSurfacePlates;
                    if (component != null)
                    {
                        for (int i = 0; i <= component.Params.Output.Count - 1; i++)
                        {
                            // Check output param
                            var res = component.Params.Output[i] as Param_GenericObject;
                            if (res != null)
                            {
                                // check for empty results
                                if (!res.VolatileData.IsEmpty)
                                {
                                    for (int j = 0; j < res.VolatileDataCount; j++)
                                    {
                                        var pathCount = res.VolatileData.PathCount;
                                        for (int b = 0; b < pathCount; b++)
                                        {
                                            var resultData = (List<IGH_Goo>)res.VolatileData.get_Branch(b);
                                            for (var h = 0; h <= resultData.Count - 1; h++)
                                            {
                                                if (resultData[h].CastTo(out Plate plate))
                                                {
                                                    allPlates.Add(plate);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Returns an empty list, never null, when no plates are found.
            return allPlates;
        }
    }
}
