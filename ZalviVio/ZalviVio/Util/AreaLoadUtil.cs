/*
 * Collects every AreaLoad produced by the area-load components in a Grasshopper document, leaving
 * out the object whose instance guid is passed in. GetAllAreaLoads walks document.Objects and
 * reads the volatile data on each matching component's first output. It walks every branch of that
 * data and keeps the items whose type name is "Area Load". The result is ordered by document
 * object, then by branch, then by item.
 */
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using ZalviVio.Components;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using ZalviVio.Components.AreaLoads;
using ZalviVio.Components.PointLoads;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;

namespace ZalviVio.Util
{
    public class AreaLoadUtil
    {
        public static List<AreaLoad> GetAllAreaLoads(GH_Document document, Guid instanceGuid)
        {
            var allAreaLoads = new List<AreaLoad>();

            foreach (var obj in document.Objects)
            {
                // The object matching instanceGuid contributes nothing, even if it is an area-load
                // component.
                if (instanceGuid == obj.InstanceGuid)
                    continue;

                if (obj is SkyCivAreaLoad)
                {
                    var comp = obj as SkyCivAreaLoad;
                    if (comp != null)
                    {
                        var param = comp.Params.Output[0] as Param_GenericObject;

                        // A component whose first output is not a generic parameter, or whose
                        // output holds no data yet, is passed over.
                        if (param != null && !param.VolatileData.IsEmpty)
                        {
                            var pathCount = param.VolatileData.PathCount;
                            for (var j = 0; j < pathCount; j++)
                            {
                                var branch = param.VolatileData.get_Branch(j);
                                var values = (List<IGH_Goo>)branch;
                                for (int l = 0; l <= values.Count - 1; l++)
                                {
                                    // The type-name check guards the cast below, and any other goo
                                    // on the same output is ignored.
                                    if (values[l].TypeName == "Area Load")
                                    {
                                        var areaLoad = (AreaLoad)values[l];
                                        allAreaLoads.Add(areaLoad);
                                    }
                                }
                            }
                        }
                    }
                }

            }


            return allAreaLoads;
        }

    }
}
