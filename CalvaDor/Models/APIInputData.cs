/*
 * Holds the inputs for one request as plain settable properties: credentials and session, file and
 * job names, the model as an object or as JSON text, and analysis, meshing and plate options.
 */
namespace CalvaDor.Models
{
    public class APIInputData
    {
        public string UserName { get; set; }
        public string Key { get; set; }
        public string SessionId { get; set; }
        public string Source { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string JobName { get; set; }
        public bool RepairCheck { get; set; }
        public SkyCivModelObject ModelObject { get; set; }
        public string JsonModel { get; set; }
        /// <summary>
        /// NumberOfLC is kept as text and starts as "0", so it is never null unless set to null.
        /// </summary>
        public string NumberOfLC { get; set; } = "0";
        public string AnalysisType { get; set; }
        public string DesignCode { get; set; }
        public string MeshGranularity { get; set; }
        public string MeshingMethod { get; set; }
        public bool PlatesIncluded { get; set; }
    }
}
