/*
 * Gathers the point-load definitions that already exist on a Grasshopper canvas, so one component
 * can see loads made by others. GetAllPointLoads walks the document's objects once and skips the
 * caller by its instance Guid. For the nodal and member point-load components, with or without
 * vectors, it reads the first output's volatile data branch by branch and item by item. It keeps
 * the items whose type name matches POINT_LOAD. Only data from each component's last solve is
 * read, so the result depends on when this is called.
 */
using ZalviVio.Components.PointLoads;
using ZalviVio.CalvaDor;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;
using static ZalviVio.Constants.ParamNameConstants;

namespace ZalviVio.Util
{
    public class PLUtil
    {
        /// <summary>
        /// Loads come back in canvas object order, then branch order, then item order. The list is
        /// empty when no matching component has output.
        /// </summary>
        public static List<CalvaDorPointLoadDefinition> GetAllPointLoads(GH_Document document, Guid instanceGuid)
        {
            List<CalvaDorPointLoadDefinition> allPointLoads = new List<CalvaDorPointLoadDefinition>();
            foreach (IGH_DocumentObject obj in document.Objects)
            {
                // makes sure we don't get our own connections
                if (instanceGuid == obj.InstanceGuid)
                {
                    continue;
                }

                if (obj is SkyCivNodalPL || obj is SkyCivNodalPLVec || obj is SkyCivMemberPL || obj is SkyCivMemberPLVec)
                {
                    // Held as dynamic so one code path can read Params from whichever of the four
                    // types matched. That member lookup is bound at run time.
                    dynamic component = null;

                    if (obj is SkyCivNodalPL)
                    {
                        component = obj as SkyCivNodalPL;
                    }
                    else if (obj is SkyCivNodalPLVec)
                    {
                        component = obj as SkyCivNodalPLVec;
                    }
                    else if (obj is SkyCivMemberPL)
                    {
                        component = obj as SkyCivMemberPL;
                    }
                    else if (obj is SkyCivMemberPLVec)
                    {
                        component = obj as SkyCivMemberPLVec;
                    }

                    if (component != null)
                    {
                        // Check output param
                        var output = component.Params.Output[0] as Param_GenericObject;
                        // If the first output is not a generic-object parameter, that component
                        // adds nothing.
                        if (output != null)
                        {
                            // check for empty results
                            if (!output.VolatileData.IsEmpty)
                            {
                                var pathCount = output.VolatileData.PathCount;
                                for (int b = 0; b < pathCount; b++)
                                {
                                    var resultData = (List<IGH_Goo>)output.VolatileData.get_Branch(b);
                                    for (var h = 0; h <= resultData.Count - 1; h++)
                                    {
                                        // The type-name check picks out point loads before the
                                        // direct cast below.
                                        if (resultData[h].TypeName == POINT_LOAD)
                                        {
                                            var pointLoad = (CalvaDorPointLoadDefinition)resultData[h];
                                            allPointLoads.Add(pointLoad);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return allPointLoads;
        }
    }
}
