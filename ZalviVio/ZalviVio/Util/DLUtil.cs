/*
 * Gathers the distributed loads that the document's distributed-load components currently output,
 * so one component can see loads defined elsewhere in the definition. GetAllDLs walks the
 * document's objects and skips the caller, matched by its instance id. For both load component
 * types it reads every branch of the first output. It keeps the items whose type name marks them
 * as distributed loads. Nothing is cached, so each call reads the outputs' present data.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using CalvaDor.Models;
using System;
using System.Collections.Generic;

namespace ZalviVio.Util
{
    public class DLUtil
    {
        /// <summary>
        /// Results follow document object order, then branch, then item order, and duplicate loads
        /// are kept.
        /// </summary>
        public static List<DL> GetAllDLs(GH_Document document, Guid instanceGuid) {
            List<DL> dls = new List<DL>();

            // List all objects in the loaded document
            foreach (var obj in document.Objects)
            {
                // Skip current instance
                if (instanceGuid == obj.InstanceGuid)
                {
                    continue;
                }

                if (obj is Components.DistributedLoads.SkyCivDistributedLoad
                        || obj is Components.DistributedLoads.SkyCivDLVec) {
                    // Declared dynamic so that one block of code serves both component types, with
                    // Params resolved at run time.
                    dynamic component;
                    if (obj is Components.DistributedLoads.SkyCivDistributedLoad)
                    {
                        component = obj as Components.DistributedLoads.SkyCivDistributedLoad;
                    }
                    else
                    {
                        component = obj as Components.DistributedLoads.SkyCivDLVec;
                    }

                    if (component != null)
                    {
                        // Get the loads output and evaluate the results
                        Param_GenericObject output = component.Params.Output[0] as Param_GenericObject;

                        // An output that is not a generic object param, or that holds no data, is
                        // skipped.
                        if (output != null && !output.VolatileData.IsEmpty)
                        {
                            int pathCount = output.VolatileData.PathCount;

                            for (int p = 0; p < pathCount; p++)
                            {
                                // Get all the data within the branch
                                List<IGH_Goo> values = (List<IGH_Goo>)output.VolatileData.get_Branch(p);

                                for (int ii = 0; ii <= values.Count - 1; ii++)
                                {
                                    // The goo's type name decides which items are taken as
                                    // distributed loads, and the DL cast below relies on it. Other
                                    // items in the branch are ignored.
                                    if (values[ii].TypeName == "Distributed Load")
                                    {
                                        // Add the load in the list
                                        DL dl = (DL)values[ii];
                                        dls.Add(dl);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Empty when no distributed-load component in the document has output.
            return dls;
        }
    }
}
