/*
 * Gathers the JSON keys, fixed values and function names used to build requests to the analysis
 * service and to read its replies. It also holds an enum of report file types whose Description
 * attribute holds the lower-case text to send.
 */
using System.ComponentModel;

namespace CalvaDor.Constant.APIConstants
{
    public class Enums
    {
        /// <summary>
        /// Enum.ToString gives the member name, "PDF" or "HTML", so code that needs the text sent
        /// under file_type must read the Description attribute instead, which matches the PDF
        /// constant below.
        /// </summary>
        public enum FileType
        {
            [Description("pdf")]
            PDF,
            [Description("html")]
            HTML
        }
    }

    /// <summary>
    /// Keys, values and function names of the service's request and reply.
    /// </summary>
    public static class GlobalConstants
    {
        public const string EMPTY = "";
        public const string ZERO = "0";
        public const string VALUE_TRUE = "true";
        public const string CONFIG_JSON = "settings.json";
        public const string FUNCTIONS = "functions";
        public const string FUNCTION = "function";
        public const string STATUS = "status";
        public const string MSG = "msg";
        public const string DATA = "data";
        /// <summary>
        /// RESPONSE, STATUS and MSG name the reply's top-level "response" object and its fields,
        /// while FUNCTIONS, FUNCTION and SESSION_ID name the per-function entries. SkyCivWebClient
        /// writes these keys as literals, so renaming a constant here does not change how replies
        /// are read.
        /// </summary>
        public const string RESPONSE = "response";
        public const string SESSION_ID = "session_id";
        public const string COMMENTS = "comments";
        public const string NAME = "name";
        public const string KEEP_OPEN = "keep_open";
        public const string S3D_MODEL = "s3d_model";
        public const string GRANULARITY = "granularity";
        public const string METHOD = "method";
        public const string ANALYSIS_TYPE = "analysis_type";
        public const string ANALYSIS_TYPE_LINEAR = "linear";
        public const string REPAIR_MODEL = "repair_model";
        public const string FORCE_PLATE_MESH = "force_plate_mesh";
        public const string FORMAT = "format";
        public const string JSON = "json";
        public const string JOB_NAME = "job_name";
        public const string FILE_TYPE = "file_type";
        public const string PDF = "pdf";
        public const string LOAD_COMBINATIONS = "load_combinations";
        public const string REACTIONS = "reactions";
        public const string MEMBER_DISPLACEMENTS = "member_displacements";
        public const string MEMBER_FORCES = "member_forces";
        public const string FUNCTION_S3D_SESSION_START = "S3D.session.start";
        public const string FUNCTION_S3D_MODEL_SET = "S3D.model.set";
        public const string FUNCTION_S3D_MODEL_MESH = "S3D.model.mesh";
        public const string FUNCTION_S3D_MODEL_SOLVE = "S3D.model.solve";
        public const string FUNCTION_S3D_MODEL_GET = "S3D.model.get";
        public const string FUNCTION_S3D_REPORT_ANALYSIS = "S3D.results.getAnalysisReport";
    }
}
