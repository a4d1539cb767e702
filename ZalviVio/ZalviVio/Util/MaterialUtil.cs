/*
 * Loads the metric material database JSON and gathers the materials that the document's material
 * components define. GetMaterialJson reads the file from the primary database folder, or else from
 * the local one, and caches the text in a static field for later calls. GetAllMaterials walks the
 * document's objects and reads every output of the database and custom material components. It
 * builds one list in which each material name appears once, with indices running from 1 in the
 * order materials were first met. The Material objects are taken straight from the component
 * outputs, and their Index is set on those same objects.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using ZalviVio.Components.Mat;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.IO;
using File = System.IO.File;

namespace ZalviVio.Util
{
    public class MaterialUtil
    {
        /// <summary>
        /// Holds a file name only. It is appended directly to each database root, so a root has to
        /// end with a path separator for the combined path to point inside it.
        /// </summary>
        const string MATERIAL_METRIC_JSON = "materials_metric.json";

        /// <summary>
        /// Static cache shared by all callers. It stays null when neither file exists, so the
        /// lookup is repeated on each call until a file is found.
        /// </summary>
        public static string material_json_content = null;

        public static string GetMaterialJson() {
            string data = null;
            if (material_json_content == null)
            {
                // Get database json
                StreamReader reader = null;
                // The DB_PATH copy wins when both files exist, and LOCAL_DB_PATH is only a
                // fallback.
                if (File.Exists(Constants.PathConstants.DB_PATH + MATERIAL_METRIC_JSON))
                {
                    reader = File.OpenText(Constants.PathConstants.DB_PATH + MATERIAL_METRIC_JSON);
                    data = reader.ReadToEnd();
                }
                else if (File.Exists(Constants.PathConstants.LOCAL_DB_PATH + MATERIAL_METRIC_JSON))
                {
                    reader = File.OpenText(Constants.PathConstants.LOCAL_DB_PATH + MATERIAL_METRIC_JSON);
                    data = reader.ReadToEnd();
                }
                // reader is still null when neither file was found, hence the null-conditional
                // close.
                reader?.Close();

                material_json_content = data;
            }
            else
            {
                data = material_json_content;
            }
            return data;
        }

        /// <summary>
        /// Results follow document object order, then output, then branch, then item order. Any
        /// Index the kept materials already had is overwritten.
        /// </summary>
        public static List<Material> GetAllMaterials(GH_Document document)
        {
            List<Material> materials = new List<Material>();

            // List all objects in the loaded document
            foreach (var obj in document.Objects)
            {
                // Database and custom components are read in plain document order. Whichever of
                // two same-named materials comes first in the document is kept, whatever its
                // component type.
                if (obj is SkyCivMaterialDB)
                {
                    // Cast object to our component (or some other grasshopper component)
                    SkyCivMaterialDB component = obj as SkyCivMaterialDB;

                    if (component != null)
                    {
                        // Get the Materials output and evaluate the results
                        for (int o = 0; o <= component.Params.Output.Count - 1; o++)
                        {
                            // Every output is scanned, not just the first one. Outputs that are
                            // not generic object params, or that hold no data, are skipped.
                            Param_GenericObject output = component.Params.Output[o] as Param_GenericObject;

                            if (output != null && !output.VolatileData.IsEmpty)
                            {
                                for (int i = 0; i < output.VolatileData.PathCount; i++)
                                {
                                    // Get all the data within the branch
                                    List<IGH_Goo> values = (List<IGH_Goo>)output.VolatileData.get_Branch(i);

                                    for (int ii = 0; ii <= values.Count - 1; ii++)
                                    {
                                        // Only items that wrap a Material are read, and other goo
                                        // types in the branch are ignored.
                                        if (values[ii] is GH_ObjectWrapper &&
                                            ((GH_ObjectWrapper)values[ii]).Value is Material)
                                        {
                                            Material material = ((GH_ObjectWrapper)values[ii]).Value as Material;
                                            if (material != null)
                                            {
                                                // Check if the material is already imported
                                                var existingMaterial = materials.Find(x => x.Name == material.Name);

                                                // Names are compared with ordinary string equality,
                                                // so the first material with a given name wins.
                                                // Later ones are dropped and their Index is left
                                                // untouched. For example, the names A, B, A give A
                                                // index 1, B index 2, and the second A is skipped.
                                                if (existingMaterial == null)
                                                {
                                                    // Set index of material
                                                    material.Index = materials.Count + 1;

                                                    // Add the material in the list
                                                    materials.Add(material);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (obj is SkyCivMaterialCustom)
                {
                    // Cast object to our component (or some other grasshopper component)
                    SkyCivMaterialCustom component = obj as SkyCivMaterialCustom;

                    if (component != null)
                    {
                        // Get the Materials output and evaluate the results
                        for (int o = 0; o <= component.Params.Output.Count - 1; o++)
                        {
                            // Custom materials go through the same read and share one
                            // name list with the database materials, so a custom material named
                            // like an earlier database one is dropped.
                            Param_GenericObject output = component.Params.Output[o] as Param_GenericObject;

                            if (output != null && !output.VolatileData.IsEmpty)
                            {
                                for (int i = 0; i < output.VolatileData.PathCount; i++)
                                {
                                    // Get all the data within the branch
                                    List<IGH_Goo> values = (List<IGH_Goo>)output.VolatileData.get_Branch(i);

                                    for (int ii = 0; ii <= values.Count - 1; ii++)
                                    {
                                        if (values[ii] is GH_ObjectWrapper &&
                                            ((GH_ObjectWrapper)values[ii]).Value is Material)
                                        {
                                            Material material = ((GH_ObjectWrapper)values[ii]).Value as Material;
                                            if (material != null)
                                            {
                                                // Check if the material is already imported
                                                var existingMaterial = materials.Find(x => x.Name == material.Name);

                                                // The count is shared with the database materials. A
                                                // custom material met after two kept database
                                                // materials gets Index 3.
                                                if (existingMaterial == null)
                                                {
                                                    // Set index of material
                                                    material.Index = materials.Count + 1;

                                                    // Add the material in the list
                                                    materials.Add(material);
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

            // Empty when no material component in the document has output.
            return materials;
        }
    }
}
