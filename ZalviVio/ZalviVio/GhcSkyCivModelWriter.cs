/*
 * A Grasshopper component that writes the JSON model text to a file named after the current
 * document. The file goes to a given folder, or by default to a per-user folder built from the
 * Windows account name. Its output is a message giving the folder and file name. After writing, it
 * scans the canvas for a panel fed by that output and adds one beside the component if none
 * exists. The file name from the last solve stays readable through GetJsonFileName.
 */
using System;
using System.Windows.Forms;

using Grasshopper.Kernel;
using System.Drawing;

using Grasshopper.Kernel.Special;
using ZalviVio.Constants;
using System.IO;
using System.Security.Principal;
using Grasshopper.GUI.Canvas;
using Constants;

namespace ZalviVio
{
    public class GhcSkyCivModelWriter : GH_Component
    {
        TextBox pathTextBox = null;
        /// <summary>
        /// Set on each solve to the document name plus ".json"; it is null before the first solve.
        /// </summary>
        public string JsonFileName = null;
        /// <summary>
        /// Initializes a new instance of the GhcSkyCivModelWriter class.
        /// </summary>
        public GhcSkyCivModelWriter()
          : base("SkyCivModelWriter", "ModelWriter",
              "Writes the Model Json to the Local Filesystem. ",
              "SkyCiv", IconConstants.OUTPUT_SUBCATEGORY_NAME)
        {

        }




        public override void CreateAttributes()
        {
            // Swaps the default attributes for CustomModelWriterAttributes, which is given this
            // component.
            m_attributes = new CustomModelWriterAttributes(this);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Optional; when it is missing or empty, a per-user default folder is used.
            pManager.AddTextParameter("CustomPath", "CustomPath", "CustomPath", GH_ParamAccess.item);
            pManager[0].Optional = true;
            pManager.AddGenericParameter("JsonModel", "JsonModel", "JsonModel", GH_ParamAccess.item);
            

        }


        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Output", "Output", "Output", GH_ParamAccess.item);
        }




        /// <summary>
        /// Called by Grasshopper whenever this component needs to recompute its output
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            
            string model = null;
            // The model is read as text and written to the file unchanged.
            DA.GetData("JsonModel", ref model);

            string customPath = null;
            DA.GetData("CustomPath", ref customPath);

            if (customPath == null || customPath == "")
            {
                var account = WindowsIdentity.GetCurrent().Name;
                string username;
                if (account != null && account.Contains(@"\"))
                {
                    username = account.Split('\\')[1];
                }
                else
                {
                    username = account;
                }

                // The username fills the format's first placeholder.
                customPath = String.Format(PathConstants.MODEL_OUTPUT_JSON_PATH, username);

            }

            // Any '*' in the document's display name is removed, so "Bridge*" becomes "Bridge" and
            // then "Bridge.json".
            var fileName = Path.GetFileNameWithoutExtension(OnPingDocument().DisplayName);

            if (fileName.Contains("*")) {
                fileName = fileName.Replace("*", "");
            }

            JsonFileName = fileName + ".json";
            // Backslashes are turned into the platform separator only for creating the folder, and
            // creating a folder that already exists does nothing; Path.Combine uses the path as
            // given.
            Directory.CreateDirectory(customPath.Replace('\\', Path.DirectorySeparatorChar));
            var outputPath = Path.Combine(customPath, JsonFileName);
            // Each solve overwrites the file of the same name.
            File.WriteAllText(outputPath, model);
  
            string response = "File is written at " + customPath + "\n" + "\n" + "To view this model in realtime, visit 'File -> Import -> Link Local File' from SkyCiv Structural 3D and put in the path -->/grasshopper/" + JsonFileName;
            DA.SetData("Output", response);

            var output = Params.Output[0];
            bool hasSubscriber = false;
            // Looks for any panel on the canvas whose sources include this output, stopping at the
            // first match.
            foreach (var documentObject in OnPingDocument().Objects)
            {
                GH_Panel panel = documentObject as GH_Panel;
                if (panel != null)
                {
                    foreach (var subscriber in panel.Sources)
                    {
                        if (subscriber.InstanceGuid == output.InstanceGuid)
                        {
                            hasSubscriber = true;
                            break;

                        }
                    }


                }

                if (hasSubscriber)
                {
                    break;
                }
            }

            // A panel is added only when none is found, so repeated solves do not stack panels.
            if (!hasSubscriber)
            {
                GH_Panel panel = new GH_Panel();
                panel.CreateAttributes();
                var bound = Attributes.Bounds;
                float x = bound.Right;

           

                // Places the panel to the right of the component at x = right edge + half the
                // pivot's x, y = pivot y; for example, a right edge of 300 and a pivot of (200,
                // 100) give (400, 100).
                var shiftX = x + (Attributes.Pivot.X / 2);
                var shiftY = Attributes.Pivot.Y;
                var point = new System.Drawing.PointF(shiftX, shiftY);
                panel.Attributes.Pivot = point;

                // The panel is added to the document first and then linked to this output, so it
                // displays the message.
                OnPingDocument().AddObject(panel, false);
                panel.AddSource(output);

            }
            






        }

        /// <summary>
        /// Provides an Icon for every component that will be visible in the User Interface.
        /// Icons need to be 24x24 pixels.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => ZalviVio.Properties.Resources.model_writer;

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("5a5fd2ef-5626-4df8-95ae-52d92bf153af");

        /// <summary>
        /// Read-only access to JsonFileName.
        /// </summary>
        public string  GetJsonFileName { get { return JsonFileName; } }
    }
}
