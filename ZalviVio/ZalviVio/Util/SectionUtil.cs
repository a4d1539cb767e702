/*
 * Finds section data in two ways: by reading stored JSON files for section families and section
 * properties, and by collecting Section objects already output on the canvas. Both file readers
 * try a primary folder first and a local folder second. They return null when neither file exists
 * and close the reader whichever path opened it. GetAllSections follows the point-load scan: it
 * skips the caller by Guid, looks only at database and custom section components, and reads their
 * first output's data from the last solve.
 */
using ZalviVio.Components.Members;
using ZalviVio.Components.Sections;
using ZalviVio.Constants;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Rhino.Geometry;
using CalvaDor.Models;
using System;
using System.Collections.Generic;
using System.IO;
using static ZalviVio.Constants.ParamNameConstants;
using static ZalviVio.Constants.PathConstants;
using File = System.IO.File;

namespace ZalviVio.Util
{
    public class SectionUtil
    {
        /// <summary>
        /// The path is the folder followed by the family and ".json". For family "X" it tries
        /// DB_PATH + "X.json", then LOCAL_DB_PATH + "X.json". A null result means neither file
        /// exists.
        /// </summary>
        public static string GetSectionFamilyJson(string family)
        {
            string json = null;
            StreamReader r = null;

            // we search 2 places:
            //  1. the DB_PATH folder
            //  2. the LOCAL_DB_PATH folder

            if (File.Exists(DB_PATH + family + ".json"))
            {
                r = File.OpenText(DB_PATH + family + ".json");
                json = r.ReadToEnd();
            }
            else if (File.Exists(LOCAL_DB_PATH + family + ".json"))
            {
                r = File.OpenText(LOCAL_DB_PATH + family + ".json");
                json = r.ReadToEnd();
            }

            // The reader stays null when no file was found, so this call then does nothing.
            r?.Close();

            return json;
        }

        public static string GetSectionPropertiesJson(string family, string code, string shape)
        {
            string json = null;
            StreamReader r = null;

            // Family, code and shape are joined with underscores, so family A, code B and shape C
            // give "A_B_C.json".
            var fileName = SECTION_PROPERTIES_DB_PATH + family + "_" + code + "_" + shape + ".json";
            if (File.Exists(fileName))
            {
                r = File.OpenText(fileName);
                json = r.ReadToEnd();
            }
            else if (File.Exists(LOCAL_DB_PATH + "\\sectionproperties\\" + family + "_" + code + "_" + shape + ".json"))
            {
                r = File.OpenText(LOCAL_DB_PATH + "\\sectionproperties\\" + family + "_" + code + "_" + shape + ".json");
                json = r.ReadToEnd();
            }

            r?.Close();

            return json;
        }

        public static List<Section> GetAllSections(GH_Document document, Guid instanceGuid)
        {
            List<Section> allSections = new List<Section>();
            foreach (IGH_DocumentObject obj in document.Objects)
            {
                // makes sure we don't get our own connections
                if (instanceGuid.Equals(obj.InstanceGuid))
                {
                    continue;
                }

                if (obj is SkyCivSectionDB || obj is SkyCivSectionCustom )
                {
                    // Held as dynamic so Params can be read from either section component type
                    // through one code path.
                    dynamic component = null;

                    if (obj is SkyCivSectionDB){
                        component = obj as SkyCivSectionDB;
                    }
                    else
                    {
                        // This branch is reached only for SkyCivSectionCustom, because the outer
                        // test admits just these two types.
                        component = obj as SkyCivSectionCustom;
                    }

                    if (component != null)
                    {
                        var output = component.Params.Output[0] as Param_GenericObject;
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
                                        var goo = resultData[h];
                                        // Null items are skipped, and CastTo keeps only goo that
                                        // converts to a Section. Any other output values are
                                        // dropped without an error.
                                        if (goo != null && goo.CastTo<Section>(out Section section))
                                        {
                                            allSections.Add(section);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return allSections;
        }
    }
}
