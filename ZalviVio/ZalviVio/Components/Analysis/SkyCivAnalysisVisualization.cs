/*
 * Defines the input and output signature of a Grasshopper component for SkyCiv analysis results.
 * It takes the analysis JSON text, a load combination, a result type and an optional scale factor
 * (default 1.0), each as a single item, and declares points and vectors as list outputs.
 */
using System;
using System.Windows.Forms;
using ZalviVio;
using Grasshopper.Kernel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using Constants;

namespace ZalviVio.Components.Analysis
{
    public partial class SkyCivAnalysisVisualization : GH_Component
    {
        public string resultRun = "";
        private string cachedAnalysisJson = string.Empty;

        public SkyCivAnalysisVisualization()
            : base("SkyCiv Visualization", "SCV",
                  "Visualizes SkyCiv analysis results based on user inputs.",
                  "SkyCiv", IconConstants.ANALYSIS)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("AnalysisJSON", "AJ", "SkyCiv analysis result JSON.", GH_ParamAccess.item);
            // Generic parameters accept any Grasshopper data type, not only text or numbers.
            pManager.AddGenericParameter("LoadCombination", "LC", "Selected load combination.", GH_ParamAccess.item);
            pManager.AddGenericParameter("ResultType", "RT", "Type of result to visualize.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Scale Factor", "S", "Scale factor for visualization vectors", GH_ParamAccess.item, 1.0);
            // Inputs are indexed in registration order, so index 3 is the scale factor; reordering
            // the Add calls above would make a different input optional.
            pManager[3].Optional = true; // Scale parameter is optional
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Resultant points for visualization.", GH_ParamAccess.list);
            pManager.AddVectorParameter("Vectors", "V", "Resultant vectors for visualization.", GH_ParamAccess.list);
        }
    }
}
