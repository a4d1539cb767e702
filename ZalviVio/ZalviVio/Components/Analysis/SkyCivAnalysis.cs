/*
 * Sends a structural model as JSON to a remote analysis API, saves the returned results to files
 * beside the Grasshopper document, and presents them both as component outputs and in a results
 * window. SolveInstance proceeds only when _isRunning is already true on entry. It loads
 * credentials from stored settings or a config file, builds an ordered list of server functions
 * with GenerateAnalysisRequestObject, and posts it synchronously through PostForAnalysis.
 * PerformAnalysis then writes the _analysis, _mod_input and _result_output files from the parsed
 * response. SolveInstance reads the _analysis file back to list load combinations and expanded
 * result types, closes the progress form that DisplayProgressBar opened on a separate task, and
 * opens a modal tabbed grid with Excel export. The fields analysisFileName and _progressBarForm
 * carry state between these steps.
 */
using ZalviVio.Constants;
using ZalviVio.Forms;
using Grasshopper.Kernel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using CalvaDor.Constant.APIConstants;
using CalvaDor.Models;
using CalvaDor.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ClosedXML.Excel;
using static CalvaDor.Constant.APIConstants.Enums;
using ZalviVio.Models;
using File = System.IO.File;

namespace ZalviVio.Components.Analysis
{
    /* This component is for making a REST request to
     * SKyCiv get a solution. This component represents 
     *HTTP request, Response , Deserialization, Serialization
     JSON elements
     */
    public class SkyCivAnalysis : BaseComponent
    {
        // API url
        public static readonly string apiUrl = Environment.GetEnvironmentVariable("CALVADOR_API_URL") ?? "https://api.skyciv.com:8085/v3";


        private BackgroundWorker worker;
        /// <summary>
        /// The two arrays are paired by index: analysisTypeArr[i] is the API type string for the
        /// label analysisValArr[i]. InitializeAnalysisMapping depends on both arrays having the
        /// same length and order.
        /// </summary>
        string[] analysisTypeArr = new string[] { "linear", "buckling", "nonlinear", "dynamic", "response_spectrum" };
        string[] analysisValArr = new string[] { "Linear Static", "Linear Static + Buckling", "Non Linear Static + P.Delta", "Dynamic Frequency", "Response Spectrum" };

        /// <summary>
        /// PerformAnalysis sets this to the path of the written _analysis.json file, and
        /// SolveInstance reads that file back. It stays EMPTY until a solve result has been
        /// written.
        /// </summary>
        string analysisFileName = GlobalConstants.EMPTY;
        /// <summary>
        /// Holds the path of the last _mod_input.json file written by PerformAnalysis.
        /// </summary>
        string ModifiedIpJsonFileName = GlobalConstants.EMPTY;

        /// <summary>
        /// Each implementation of GH_Component must provide a public constructor without any arguments.
        /// Call the base class constructor with the appropriate Name, NickName, Description and Category.
        /// </summary>
        public SkyCivAnalysis()
          : base(
            "SkyCivAnalysis",
            "Analysis",
            "Component  for performing the analysis on the model.",
            "SkyCiv",
            global::Constants.IconConstants.ANALYSIS
            )
        {
            this.Attributes = new CustomComponentAttributes(this);
            // Builds the label-to-type map once per instance. Every SolveInstance call looks up
            // analysisMapping, so it must exist before the first solve.
            InitializeAnalysisMapping(analysisTypeArr,analysisValArr);

        }

        public override void CreateAttributes()
        {
            m_attributes = new CustomComponentAttributes(this);
        }

        // Fields for progress status
        private int progress = 0;
        private string status = "Waiting...";

        // Flag to track if the function is running
        public bool _isRunning = false;
        /// <summary>
        /// File name appended to PathConstants.DB_PATH and then LOCAL_DB_PATH when SolveInstance
        /// looks for saved settings.
        /// </summary>
        public string CONFIG_JSON = GlobalConstants.CONFIG_JSON;

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            //get json model
            pManager.AddGenericParameter("JsonModel", "JsonModel", "JsonModel", GH_ParamAccess.item);
            // With the default "linear" and the optional flag on the next line, an unconnected
            // input still produces a valid analysis type.
            pManager.AddTextParameter("AnalysisType", "AT", "Analysis Type i.e. linear, buckling, nonlinear, dynamic, " +
                "response_spectrum. You can also use Value list for auto adjusted values.", GH_ParamAccess.item,"linear");
            // Index 1 is AnalysisType, the second input registered above.
            pManager[1].Optional = true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // SolveInstance writes these outputs by name through SetData and SetDataList, so
            // renaming a parameter here means renaming it there too.
            pManager.AddTextParameter("AnalysisJSON", "AJ", "Result JSON from analysis.", GH_ParamAccess.item);
            pManager.AddGenericParameter("LoadCombinations", "LC", "Available load combinations.", GH_ParamAccess.list);
            pManager.AddGenericParameter("ResultTypes", "RT", "Available result types.", GH_ParamAccess.list);
        }


        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Any exception, including those rethrown by PostForAnalysis and PerformAnalysis or
            // raised by file access, becomes an error message. The finally block then closes the
            // progress form and clears _isRunning.
            try
            {

                string selectedAnalysisType = GlobalConstants.ANALYSIS_TYPE_LINEAR;
                // Receives the display labels from analysisValArr. Each of these labels is also a
                // key of analysisMapping, so a value picked from the list resolves to its API type
                // below.
                CustomValueLists("AnalysisType", "AnalysisType", 1, analysisValArr, false, false);
                string jsonModel = null;
                // If nothing is connected, jsonModel stays null, and it is passed into the request
                // as it stands.
                DA.GetData("JsonModel", ref jsonModel);


                string analysisType = GlobalConstants.ANALYSIS_TYPE_LINEAR;
                DA.GetData("AnalysisType", ref analysisType);


                // The method returns with no outputs unless _isRunning is already true when it
                // starts. Nothing in this method sets the flag before this check, and the finally
                // block resets it to false, so each analysis needs the flag set true again by code
                // outside this method.
                if(!_isRunning)
                    return;

                _isRunning = true;

                // analysisMapping is keyed by the display labels, such as "Linear Static +
                // Buckling", and by the plain type strings like "buckling". Any other text leaves
                // selectedAnalysisType at the linear default.
                if (analysisType != null && analysisMapping.ContainsKey(analysisType))
                {
                    selectedAnalysisType = analysisMapping[analysisType];
                }


                // Settings kept in DataStorage under "settingsFormData" take priority. A config
                // file is read only when none are stored.
                SettingsFormData settingsFormData = (SettingsFormData)DataStorage.Retrieve("settingsFormData");
                if (settingsFormData == null)
                {
                    string configJson = null;
                    // DB_PATH is checked before LOCAL_DB_PATH, so when the file exists in both
                    // places the DB_PATH copy is used.
                    if(File.Exists(PathConstants.DB_PATH+CONFIG_JSON))
                    {
                        configJson = Path.Combine(PathConstants.DB_PATH, GlobalConstants.CONFIG_JSON);
                    }
                    else if(File.Exists(PathConstants.LOCAL_DB_PATH + CONFIG_JSON))
                    {
                        configJson = Path.Combine(PathConstants.LOCAL_DB_PATH, GlobalConstants.CONFIG_JSON);
                    }
                    if (configJson != null)
                    {
                        var extractedSetting = File.ReadAllText(configJson);
                        settingsFormData = JsonConvert.DeserializeObject<SettingsFormData>(extractedSetting);
                    }
                    if(settingsFormData == null)
                    {
                        // Returns before the progress bar opens and before any request is made, so
                        // no outputs are set. The message appears on the component.
                        this.Message = "Please set the settings using SkyCivSettings component and come back.";
                        return;
                    }
                }
                // Blocks until the progress form is shown. It must come before the blocking HTTP
                // call below, which holds this thread for up to the timeout.
                DisplayProgressBar();
                // Generate request object
                APIInputData apiInputData = new APIInputData();
                apiInputData.JsonModel = jsonModel;
                apiInputData.AnalysisType = selectedAnalysisType;
                apiInputData.UserName = settingsFormData.UserName;
                // Fixed source tag, copied into Auth.Source by GenerateAnalysisRequestObject.
                apiInputData.Source = "grasshopper";
                apiInputData.Key = settingsFormData.ApiKey;


                SkyCivRequestObject generatedRequestBody = GenerateAnalysisRequestObject(apiInputData);
                CalvaDorResponse calvaDorResponse = null;


                // PostForAnalysis treats the 5 as minutes through TimeSpan.FromMinutes, so a slow
                // solve can block here for up to five minutes.
                calvaDorResponse = PostForAnalysis(generatedRequestBody, 5);
                // Completed is set once the response has been parsed, even when the server reports
                // an error. Success is therefore decided by the status value: any other than ZERO
                // shows the reply's message.
                if (calvaDorResponse.Completed)
                {
                    // PerformAnalysis runs before the status check but writes files only when
                    // Status equals ZERO. A failed run therefore writes nothing, and the next line
                    // reports Msg and returns.
                    PerformAnalysis(calvaDorResponse);
                    if (!GlobalConstants.ZERO.Equals(calvaDorResponse.Status)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, calvaDorResponse.Msg); return; }
                    // Read json from path as string
                    string json = File.ReadAllText(analysisFileName);
                    // Both lists are kept free of duplicates with Contains checks, so entries stay
                    // in order of first appearance across all load cases.
                    List<string> loadCases = new List<string>();
                    List<string> resultTypes = new List<string>();

                    // Parse the JSON string
                    JObject jsonObject = JObject.Parse(json);
                    if (jsonObject != null)
                    {
                        // JObject.ToString re-serializes the whole analysis JSON with indentation
                        // for the AnalysisJSON output.
                        DA.SetData("AnalysisJSON", jsonObject.ToString());
                        // Each top-level property is one load case whose value must be an object
                        // holding a name field. A non-object value fails the cast, and the
                        // exception is caught below.
                        foreach (var loadCaseProp in jsonObject.Properties())
                        {
                            JObject loadCaseData = (JObject)loadCaseProp.Value;

                            // Always add load case name
                            if (!loadCases.Contains(loadCaseData[GlobalConstants.NAME].ToString()))
                                loadCases.Add(loadCaseData[GlobalConstants.NAME].ToString());

                            // Only properties whose value is an object count as result sets.
                            // Scalar properties such as name are skipped by the Type check.
                            foreach (var resultProp in loadCaseData.Properties())
                            {
                                JToken resultToken = resultProp.Value;

                                if (resultToken.Type == JTokenType.Object)
                                {
                                    string resultName = resultProp.Name;

                                    // One reactions object is expanded into six component names.
                                    // For example, two load cases that both contain reactions
                                    // still add reactions_fx through reactions_mz only once.
                                    if (resultName == GlobalConstants.REACTIONS)
                                    {
                                        // Add expanded reactions
                                        string[] expanded = {
                                            "reactions_fx", "reactions_fy", "reactions_fz",
                                            "reactions_mx", "reactions_my", "reactions_mz"
                                        };
                                        foreach (var exp in expanded)
                                        {
                                            if (!resultTypes.Contains(exp))
                                                resultTypes.Add(exp);
                                        }
                                    }
                                    else if (resultName == GlobalConstants.MEMBER_DISPLACEMENTS)
                                    {
                                        // Member displacements expand into one name per axis: x, y
                                        // and z.
                                        string[] expanded = {
                                            "member_displacements_x", "member_displacements_y", "member_displacements_z"
                                        };
                                        foreach (var exp in expanded)
                                        {
                                            if (!resultTypes.Contains(exp))
                                                resultTypes.Add(exp);
                                        }
                                    }
                                    else if (resultName == GlobalConstants.MEMBER_FORCES)
                                    {
                                        // Member forces expand into six names that follow the
                                        // sub-keys read by LoadMemberForcesTabs: axial, two
                                        // shears, two moments and torsion.
                                        string[] expanded = {
                                            "member_axial_force", "member_shear_force_y", "member_shear_force_z",
                                            "member_bending_moment_y", "member_bending_moment_z", "member_torsion"
                                        };
                                        foreach (var exp in expanded)
                                        {
                                            if (!resultTypes.Contains(exp))
                                                resultTypes.Add(exp);
                                        }
                                    }
                                    else
                                    {
                                        // Any other object-valued result is listed under its own
                                        // property name.
                                        if (!resultTypes.Contains(resultProp.Name))
                                            resultTypes.Add(resultProp.Name);
                                    }
                                }
                            }

                        }
                        DA.SetDataList("LoadCombinations", loadCases);
                        DA.SetDataList("ResultTypes", resultTypes);
                        // Shown on the component only when parsing succeeded.
                        this.Message = "Done!";
                    }

                    Console.WriteLine("Completed  the Analysis");
                    // The progress form reference is set on a background task before the request
                    // is sent (DisplayProgressBar waits until the form is shown).
                    if (_progressBarForm != null)
                    {
                        // The form was created on the pool thread that runs its ShowDialog loop,
                        // so Close is marshalled there with Invoke when needed. Closing it ends
                        // that dialog and its task. The results grid that follows is modal and
                        // blocks this thread until the user closes it.
                        if (_progressBarForm.InvokeRequired)
                        {
                            _progressBarForm.Invoke((Action)(() => _progressBarForm.Close()));
                        }
                        else
                        {
                            _progressBarForm.Close();
                        }
                        // Display analysis results in an editable grid
                        ShowAnalysisResultsTabbedGridWithOptions(json);
                    }                   

                }

            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
            finally
            {
                // The finally block also runs after the early returns, such as the settings
                // message or a non-zero status, so the progress form is closed in those cases as
                // well.
                if (_progressBarForm != null)
                {
                    _progressBarForm.Close();

                }
                // Cleared on every exit, so the next solve does nothing until the flag is set
                // again.
                _isRunning = false;

            }

        }

        public Rectangle _buttonBounds;

        /// <summary>
        /// Maps both display labels and plain type strings to the plain type string.
        /// </summary>
        private Dictionary<string, string> analysisMapping;

        /// <summary>
        /// For the pair "Dynamic Frequency"/"dynamic", the map gains "Dynamic Frequency"→"dynamic"
        /// and "dynamic"→"dynamic", giving ten keys for five pairs. The indexer overwrites a
        /// repeated key instead of throwing.
        /// </summary>
        private void InitializeAnalysisMapping(string[] analysisTypeArr, string[] analysisValArr)
        {
            analysisMapping = new Dictionary<string, string>();

            for (int i = 0; i < analysisValArr.Length; i++)
            {
                analysisMapping[analysisValArr[i]] = analysisTypeArr[i];
                analysisMapping[analysisTypeArr[i]] = analysisTypeArr[i];
            }
        }


        /// <summary>
        /// Functions are added in a fixed order: session start, model set, mesh (only when
        /// PlatesIncluded), solve, get, and report. PostForAnalysis and PerformAnalysis find each
        /// function's result by its function name, not by its position.
        /// </summary>
        public SkyCivRequestObject GenerateAnalysisRequestObject(APIInputData inputData)
        {
            SkyCivRequestObject skyCivRequestObject = new SkyCivRequestObject();

            // A ModelObject, when present, is serialized and used. A null or EMPTY serialization
            // falls back to the raw JsonModel string.
            var modelObj = inputData.ModelObject;
            string JsonModel = null;
            if (modelObj != null)
            {
                JsonModel = JsonConvert.SerializeObject(modelObj);
            }
            if (JsonModel == null || JsonModel.Equals(GlobalConstants.EMPTY))
            {
                JsonModel = inputData.JsonModel;
            }
            // Use user provided values or fall back to defaults
            string UserName = inputData.UserName;
            // Values are copied as given and may be null. This method applies no defaults of its
            // own.
            string AnalysisType = inputData.AnalysisType;
            string Key = inputData.Key;
            string JobName = inputData.JobName;
            string MeshGranularity = inputData.MeshGranularity;
            string MeshingMethod = inputData.MeshingMethod;


            // Setup authentication
            skyCivRequestObject.Auth.Username = UserName;
            skyCivRequestObject.Auth.Key = Key;
            skyCivRequestObject.Auth.Source = inputData.Source;
            if (inputData.SessionId != null || !GlobalConstants.EMPTY.Equals(inputData.SessionId))
            {
                skyCivRequestObject.Auth.SessionId = inputData.SessionId;
            }

            // Prepare functions (actions to be performed on server)
            List<Function> functionFields = new List<Function>();

            // Start session
            Dictionary<string, string> sessionArgs = new Dictionary<string, string> { { GlobalConstants.KEEP_OPEN, GlobalConstants.VALUE_TRUE } };
            // Passes KEEP_OPEN as VALUE_TRUE to the session-start function. PostForAnalysis reads
            // the session id from this function's response entry.
            functionFields.Add(new Function(GlobalConstants.FUNCTION_S3D_SESSION_START, sessionArgs));

            // Set model
            Dictionary<string, string> modelArgs = new Dictionary<string, string> { { GlobalConstants.S3D_MODEL, JsonModel } };
            // Sends the model JSON string under the S3D_MODEL argument.
            functionFields.Add(new Function(GlobalConstants.FUNCTION_S3D_MODEL_SET, modelArgs));

            // Mesh structure (if needed)
            Dictionary<string, string> meshArgs = new Dictionary<string, string>
    {
        { GlobalConstants.GRANULARITY, MeshGranularity },
        { GlobalConstants.METHOD, MeshingMethod }
    };
            // meshArgs is always built but is sent only when the input reports plates.
            if (inputData.PlatesIncluded)
            {
                functionFields.Add(new Function(GlobalConstants.FUNCTION_S3D_MODEL_MESH, meshArgs));
            }


            // Solve
            Dictionary<string, string> solveArgs = new Dictionary<string, string>
    {
        { GlobalConstants.ANALYSIS_TYPE, AnalysisType },
        { GlobalConstants.REPAIR_MODEL, GlobalConstants.VALUE_TRUE },
        { GlobalConstants.FORCE_PLATE_MESH, GlobalConstants.VALUE_TRUE },
        { GlobalConstants.FORMAT, GlobalConstants.JSON } 
    };
            // Model repair and forced plate meshing are both requested as true, and the result
            // format is JSON, which SolveInstance later parses from the _analysis file.
            functionFields.Add(new Function(GlobalConstants.FUNCTION_S3D_MODEL_SOLVE, solveArgs));

            // Get results
            functionFields.Add(new Function(GlobalConstants.FUNCTION_S3D_MODEL_GET, new Dictionary<string, string>()));

            // Generate PDF report
            string numberOfLC = inputData.NumberOfLC;
            // The report function receives the job name, PDF file type and load-combination count.
            // PerformAnalysis writes this function's data to the _result_output file.
            Dictionary<string, string> reportArgs = new Dictionary<string, string>
    {
        { GlobalConstants.JOB_NAME, JobName },
        { GlobalConstants.FILE_TYPE, GlobalConstants.PDF },
        { GlobalConstants.LOAD_COMBINATIONS, numberOfLC }
    };

            Report report = new Report();
            report.JobName = JobName;
            report.FileType = global::CalvaDor.Constant.APIConstants.Enums.FileType.PDF; 

            // Added last, after the get function.
            functionFields.Add(new Function(GlobalConstants.FUNCTION_S3D_REPORT_ANALYSIS, reportArgs));

            skyCivRequestObject.Functions = functionFields;

            return skyCivRequestObject;
        }

        /// <summary>
        /// Performs analysis
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public CalvaDorResponse PostForAnalysis(SkyCivRequestObject request, int timeout)
        {
            // Blocks the calling thread on the POST and on reading the body. A new HttpClient is
            // created and disposed for each call. The timeout argument is in minutes.
            try
            {
                // Create an HttpClient instance
                using (HttpClient client = new HttpClient())
                {
                    // Filled from the functions array of the response. Completed is set only after
                    // every field has been resolved.
                    CalvaDorResponse calvaDorResponse = new CalvaDorResponse();
                    // Serialize the request object
                    string jsonRequest = JsonConvert.SerializeObject(request);

                    // Create content with json type
                    StringContent content = new StringContent(jsonRequest);

                    // Set timeout
                    client.Timeout = TimeSpan.FromMinutes(timeout);

                    // Make the POST request and wait for the response
                    HttpResponseMessage response = client.PostAsync(apiUrl, content).ConfigureAwait(false).GetAwaiter().GetResult();

                    // Read the response content as a string
                    string responseContent = response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                    // Parse the response into a JObject
                    JObject respJsonObject = JObject.Parse(responseContent);

                    // The raw parsed response is kept because PerformAnalysis walks the functions
                    // array again to write files.
                    calvaDorResponse.RespJsonObject = respJsonObject;
                    calvaDorResponse.responseMessage = response;

                    string responseData = "https://dev.skyciv.com/structural"; //File link starts with this URL
                    string status = null;
                    // Records whether a solve entry was found. Without one, the top-level response
                    // status is used instead.
                    bool isFunctionSelected = false;
                    string solveMsg = GlobalConstants.EMPTY;
                    string dataMsg = GlobalConstants.EMPTY;
                    string solveData = GlobalConstants.EMPTY;
                    string reportMsg = GlobalConstants.EMPTY;
                    string reportData = GlobalConstants.EMPTY;

                    // Get function object - Result
                    for (int i = 0; i < respJsonObject[GlobalConstants.FUNCTIONS].Count(); i++)
                    {
                        // Function  response will be in the History section where status will be true/false
                        if (respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.FUNCTION] != null)
                        {
                            // Entries are matched by function name. If several solve entries
                            // exist, the last one wins. A solve entry missing status, msg or data
                            // makes ToString throw, and that exception propagates.
                            if (GlobalConstants.FUNCTION_S3D_MODEL_SOLVE.Equals(respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.FUNCTION].ToString()))
                            {
                                JToken funct = respJsonObject[GlobalConstants.FUNCTIONS][i];

                                status = funct[GlobalConstants.STATUS].ToString(); // Store -1, 0 or 1 status.
                                solveData = funct[GlobalConstants.STATUS].ToString();
                                solveMsg = funct[GlobalConstants.MSG].ToString();  // Error Msg.
                                responseData = funct[GlobalConstants.DATA].ToString(); // Payload JSON responses.
                                dataMsg = responseData;
                                isFunctionSelected = true;
                            }

                            // The report entry's status and message are kept only for choosing an
                            // error message below.
                            if (GlobalConstants.FUNCTION_S3D_REPORT_ANALYSIS.Equals(respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.FUNCTION].ToString()))
                            {
                                reportMsg = respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.MSG].ToString();  // Error Msg.
                                reportData = respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.STATUS].ToString();
                            }
                            // Last session ID
                            if (GlobalConstants.FUNCTION_S3D_SESSION_START.Equals(respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.FUNCTION].ToString()))
                            {
                                // Taken from the session-start entry and exposed as LastSessionId.
                                string sessionId = respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.SESSION_ID].ToString();

                                // Store sessionId in the external object for future use.
                                calvaDorResponse.LastSessionId = sessionId;
                            }
                        }
                    }
                    if (!isFunctionSelected)
                    {
                        // Fallback used when the response contains no solve entry.
                        status = respJsonObject[GlobalConstants.RESPONSE][GlobalConstants.STATUS].ToString();
                    }
                    calvaDorResponse.Status = status;
                    // On success, ResponseData becomes the solve entry's data string, which
                    // PerformAnalysis writes to the _analysis file.
                    if (GlobalConstants.ZERO.Equals(status))
                    {
                        responseData = dataMsg;
                        calvaDorResponse.ResponseData = responseData;
                    }
                    // Print error message if any
                    else
                    {

                        // An error message is chosen by priority: a non-zero solve status, then a
                        // non-zero report status, then the top-level response message. For
                        // example, with no solve entry, a top-level status of "1" and a report
                        // status of "1", Msg and Status come from the report.
                        if (solveData != null && !GlobalConstants.ZERO.Equals(solveData) && !GlobalConstants.EMPTY.Equals(solveData))
                        {
                            calvaDorResponse.Msg = solveMsg;
                            calvaDorResponse.Status = solveData;
                        }
                        else if (reportData != null && !GlobalConstants.ZERO.Equals(reportData) && !GlobalConstants.EMPTY.Equals(reportData))
                        {
                            calvaDorResponse.Msg = reportMsg;
                            calvaDorResponse.Status = reportData;
                        }
                        else
                        {
                            var message = respJsonObject[GlobalConstants.RESPONSE][GlobalConstants.MSG].ToString();

                            calvaDorResponse.Msg = message;
                        }
                    }

                    // Set whenever parsing finished, regardless of the server status. Callers must
                    // check Status to decide success.
                    calvaDorResponse.Completed = true;

                    return calvaDorResponse;
                }



            }

            catch (Exception ex)
            {

                // Rethrown to SolveInstance, whose catch block shows ex.Message on the component.
                throw ex;
            }
        }


        /// <summary>
        /// The form is created and shown modally on a thread-pool task so it runs its own message
        /// loop without blocking SolveInstance. _progressBarForm is assigned on that task, not
        /// here; this returns once the form is shown (or could not be).
        /// </summary>
        private void DisplayProgressBar()
        {
            // The finally block also signals the event, so Wait returns even if constructing or
            // showing the form throws, or the dialog closes before Shown fires.
            var shown = new ManualResetEventSlim();
            Task.Run(() =>
            {
                try
                {
                    _progressBarForm = new ProgressBarForm();
                    _progressBarForm.Shown += (s, e) => shown.Set();
                    _progressBarForm.ShowDialog();
                }
                finally { shown.Set(); }
            });
            // Returns once the form has appeared. _progressBarForm may still be null here if the
            // task failed.
            shown.Wait();
        }

        /// <summary>
        /// Assigned on the progress task's thread. SolveInstance closes it through Invoke when
        /// needed.
        /// </summary>
        ProgressBarForm _progressBarForm;

        /// <summary>
        /// A RunWorkerCompleted handler: it closes and forgets the progress form, shows a cancel,
        /// error or result message, then resets _progress.
        /// </summary>
        private void AnalysisCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Close the progress form
            _progressBarForm?.Close();
            _progressBarForm = null;

            // Display the final result
            if (e.Cancelled)
            {
                MessageBox.Show("Analysis was cancelled.");
            }
            else if (e.Error != null)
            {
                MessageBox.Show("Error occurred during analysis: " + e.Error.Message);
            }
            else
            {
                MessageBox.Show(e.Result.ToString());
            }

            // Reset the progress
            _progress = 0;
        }

        /// <summary>
        /// Counter cleared by AnalysisCompleted.
        /// </summary>
        int _progress = 0;

        /// <summary>
        /// Writes the analysis, modified input and result output json files next to the document
        /// (in the temp folder while it is unsaved); a failure is thrown to the caller.
        /// </summary>
        /// <param name="calvaDorResponse"></param>
        private void PerformAnalysis(CalvaDorResponse calvaDorResponse)
        {
            // The catch block rethrows without changing the stack trace, so failures reach
            // SolveInstance.
            try
            {
                // Perform analysis
                string status = null;
                string responseData = null;
                JObject respJsonObject = null;

                status = calvaDorResponse.Status;
                responseData = calvaDorResponse.ResponseData;
                respJsonObject = calvaDorResponse.RespJsonObject;


                // Output files are named after the open document and placed beside it, or in the
                // temp folder while it is unsaved. For a document named "Bridge", the files are
                // Bridge_analysis.json, Bridge_mod_input.json and Bridge_result_output.json.
                string directory = Path.GetDirectoryName(OnPingDocument().FilePath) ?? Path.GetTempPath();
                // Output files are named after the document's display name with its extension
                // removed.
                string filename = Path.GetFileNameWithoutExtension(OnPingDocument().DisplayName);
                // Asterisks are removed because Windows does not allow them in file names.
                if (filename.Contains("*")) { filename = filename.Replace("*", GlobalConstants.EMPTY); }

                string jsonFilename = filename + ".json";

                // Check if directory exists
                if (!Directory.Exists(directory))
                {
                    // Creates the output directory if it is missing, so the writes below do not
                    // fail on a missing folder.
                    Directory.CreateDirectory(directory); // Create the directory if it doesn't exist
                }

                // Base path. Each output path is derived by replacing ".json" with a suffix. Every
                // write overwrites any file already there from a previous run.
                string filePath = directory + Path.DirectorySeparatorChar + jsonFilename;

                // No file is written unless the overall status equals ZERO.
                if (status != null && GlobalConstants.ZERO.Equals(status))
                {
                    // Get generated input and out json.
                    for (int i = 0; i < respJsonObject[GlobalConstants.FUNCTIONS].Count(); i++)
                    {
                        // Function  response will be in the History section where status will be true/false
                        if (respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.FUNCTION] != null)
                        {
                            if (GlobalConstants.FUNCTION_S3D_MODEL_SOLVE.Equals(respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.FUNCTION].ToString()))
                            {
                                string solveMsg = respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.MSG].ToObject<string>() + respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.COMMENTS].ToString();

                                // For a base path ending in Bridge.json, the solve data goes to
                                // Bridge_analysis.json.
                                string analysisPath = filePath.Replace(".json", "_analysis.json");
                                File.WriteAllText(analysisPath, responseData);
                                // The only place analysisFileName changes. SolveInstance reads
                                // this file right after this method returns.
                                analysisFileName = analysisPath;
                            }
                            // Save IPJSON in a modelJson variable that can be used in further requests.
                            if (GlobalConstants.FUNCTION_S3D_MODEL_GET.Equals(respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.FUNCTION].ToString()))
                            {
                                var modelJson = respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.DATA].ToString();
                                // The data of the model get function is saved as _mod_input.json.
                                ModifiedIpJsonFileName = filePath.Replace(".json", "_mod_input.json");
                                File.WriteAllText(ModifiedIpJsonFileName, modelJson);

                            }

                            if (GlobalConstants.FUNCTION_S3D_REPORT_ANALYSIS.Equals(respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.FUNCTION].ToString()))
                            {
                                // A report entry without a status is treated as EMPTY, so its file
                                // is skipped.
                                var statusToCheck = respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.STATUS] != null ?
                                    respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.STATUS].ToString() : GlobalConstants.EMPTY;

                                if (statusToCheck != null && GlobalConstants.ZERO.Equals(statusToCheck))
                                {
                                    var reportJson = respJsonObject[GlobalConstants.FUNCTIONS][i][GlobalConstants.DATA].ToString();
                                    // The report data is written only when the report function
                                    // itself returned status ZERO.
                                    var outputPath = filePath.Replace(".json", "_result_output.json");
                                    File.WriteAllText(outputPath, reportJson);
                                }

                            }
                        }
                    }

                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Opens a modal window: a dropdown of load cases at the top, a tab set for the selected
        /// case, and an Excel export button at the bottom. It blocks the caller until the window
        /// closes.
        /// </summary>
        public void ShowAnalysisResultsTabbedGridWithOptions(string analysisJson)
        {
            //Parse JSON
            JObject jsonObject = JObject.Parse(analysisJson);

            // Main form
            var form = new System.Windows.Forms.Form
            {
                Text = "Analysis Results",
                Size = new Size(1000, 600)
            };

            // Load case dropdown
            var loadCaseDropdown = new ComboBox
            {
                Dock = DockStyle.Top,
                DropDownStyle = ComboBoxStyle.DropDownList
            };

            // BUILD DICTIONARY of load case number to full name
            Dictionary<string, string> loadCaseNameMap = new Dictionary<string, string>();

            // Each top-level property becomes one dropdown entry shaped "id - name", and its name
            // is recorded in loadCaseNameMap.
            foreach (var prop in jsonObject.Properties())
            {
                string caseId = prop.Name;
                string caseName = prop.Value["name"].Value<string>();
                loadCaseNameMap[caseId] = caseName; // store it for later

                // Populate dropdown with composite display string
                loadCaseDropdown.Items.Add(caseId + " - " + caseName);
            }
            // Select first item by default
            loadCaseDropdown.SelectedIndex = 0;

            // TabControl
            var tabControl = new TabControl
            {
                Dock = DockStyle.Fill
            };

            // Export Button
            var exportButton = new Button
            {
                Text = "Export to Excel",
                Dock = DockStyle.Bottom
            };

            // Mapping from tab names to DataGridView
            var gridsByTab = new Dictionary<string, DataGridView>();

            // Dropdown selection handler
            loadCaseDropdown.SelectedIndexChanged += (s, e) =>
            {
                // Recovers the case id from the display string, so "2 - Dead + Live" yields "2".
                // This works as long as case ids contain no spaces.
                string selectedCaseId = loadCaseDropdown.SelectedItem.ToString().Split(' ')[0]; // only first part
                LoadTabsForLoadCase(selectedCaseId);
            };

            // Initial tab load
            LoadTabsForLoadCase("0");

            // Export logic
            exportButton.Click += (s, e) => ExportGridsToExcel(gridsByTab);

            // tabControl is added first so that the docked dropdown and button take the top and
            // bottom edges, and the Fill control takes the remaining space.
            form.Controls.Add(tabControl);
            form.Controls.Add(loadCaseDropdown);
            form.Controls.Add(exportButton);
            // Modal, so SolveInstance waits here until the window is closed.
            form.ShowDialog();

            // Rebuilds all tabs for one case id. Only the reactions grid is registered in
            // gridsByTab, so Excel export writes that grid alone.
            void LoadTabsForLoadCase(string caseId)
            {
                tabControl.TabPages.Clear();
                gridsByTab.Clear();

                // Looks up the load case by the property name used as its id.
                var loadCase = jsonObject[caseId];

                // REACTIONS
                var reactionsGrid = CreateResultsGrid(new[] {
            "Node", "Fx (kN)", "Fy (kN)", "Fz (kN)", "Mx (kNm)", "My (kNm)", "Mz (kNm)" });

                // Reactions are read unconditionally, while displacements and forces below are
                // each optional.
                var reactions = loadCase[GlobalConstants.REACTIONS] as JObject;

                foreach (var prop in reactions.Properties())
                {
                    var data = prop.Value;
                    // Fx through Mz fill the six value columns in the same order as the headers
                    // above.
                    AddColorCodedRow(reactionsGrid, prop.Name,
                        data["Fx"].Value<double>(),
                        data["Fy"].Value<double>(),
                        data["Fz"].Value<double>(),
                        data["Mx"].Value<double>(),
                        data["My"].Value<double>(),
                        data["Mz"].Value<double>());
                }

                // Registered under "Reactions", which becomes the worksheet name on export.
                gridsByTab["Reactions"] = reactionsGrid;
                tabControl.TabPages.Add(new TabPage("Node Reactions") { Controls = { reactionsGrid } });

                // MEMBER DISPLACEMENTS
                var displacements = loadCase[GlobalConstants.MEMBER_DISPLACEMENTS] as JObject;
                if (displacements != null)
                {
                    // Adds a nested tab with one grid per axis.
                    LoadMemberDisplacementTabs(tabControl, displacements);
                }

                //  MEMBER FORCES
                var forces = loadCase[GlobalConstants.MEMBER_FORCES] as JObject;
                if (forces != null)
                {
                    // Adds a nested tab with one grid per force type.
                    LoadMemberForcesTabs(tabControl, forces);
                }
            }
        }


        /// <summary>
        /// The column name is the header with its spaces removed, so "Fx (kN)" becomes "Fx(kN)".
        /// The header text itself stays unchanged.
        /// </summary>
        private DataGridView CreateResultsGrid(string[] columnHeaders)
        {
            var grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };

            foreach (var header in columnHeaders)
            {
                grid.Columns.Add(header.Replace(" ", GlobalConstants.EMPTY), header);
            }

            return grid;
        }

        /// <summary>
        /// Cell 0 holds the node id and values fill cells 1 to n. The grid must have at least
        /// values.Length + 1 columns.
        /// </summary>
        private void AddColorCodedRow(DataGridView grid, string node, params double[] values)
        {
            var row = new DataGridViewRow();
            row.CreateCells(grid);
            row.Cells[0].Value = node;
            for (int i = 0; i < values.Length; i++)
                row.Cells[i + 1].Value = values[i];

            grid.Rows.Add(row);
        }

        private void AddColorCodedRow(DataGridView grid, string node, params JToken[] values)
        {
            var row = new DataGridViewRow();
            // Null tokens are read as 0.0.
            row.CreateCells(grid, new object[]
            {
        node,
        values.Select(v => v != null ? v.Value<double>() : 0.0).ToArray()
            });

            grid.Rows.Add(row);
        }

        /// <summary>
        /// Expects memberDisplacements[axis key][member id][position percent] to hold a number or
        /// an array, whose first element is used.
        /// </summary>
        private void LoadMemberDisplacementTabs(TabControl parentTabControl, JObject memberDisplacements)
        {
            (string Name, string Key)[] axes = {
        ("Displacement X", "displacement_x"),
        ("Displacement Y", "displacement_y"),
        ("Displacement Z", "displacement_z")
    };

            var innerTabControl = new TabControl { Dock = DockStyle.Fill };

            foreach ((string axisName, string key) in axes)
            {
                var grid = CreateResultsGrid(new[] { "Member", "Position (%)", axisName });
                // A missing axis key leaves its grid empty, but the tab is still added.
                var dataObj = memberDisplacements[key] as JObject;
                if (dataObj != null)
                {
                    foreach (var memberProp in dataObj.Properties())
                    {
                        string memberId = memberProp.Name;
                        foreach (var posProp in memberProp.Value.Children<JProperty>())
                        {
                            // Position keys such as "50.0" are parsed with the invariant number format.
                            double pos = double.Parse(posProp.Name, CultureInfo.InvariantCulture);
                            // An array value contributes only its first element.
                            double val = posProp.Value.Type == JTokenType.Array ?
                                         posProp.Value[0].Value<double>() : posProp.Value.Value<double>();

                            var row = new DataGridViewRow();
                            row.CreateCells(grid, memberId, pos, val);

                            // Displacements with an absolute value above 25 are highlighted. For
                            // example, -30.2 is tinted and 25 is not.
                            if (Math.Abs(val) > 25)
                                row.Cells[2].Style.BackColor = Color.LightSalmon;

                            grid.Rows.Add(row);
                        }
                    }
                }

                // Each axis gets its own inner tab. These grids are not added to gridsByTab.
                innerTabControl.TabPages.Add(new TabPage(axisName) { Controls = { grid } });
            }

            var memberTab = new TabPage("Member Displacements");
            memberTab.Controls.Add(innerTabControl);
            parentTabControl.TabPages.Add(memberTab);
        }


        /// <summary>
        /// Has the same structure as the displacement tabs, with six force types, unit column
        /// headers and a threshold of 50.
        /// </summary>
        private void LoadMemberForcesTabs(TabControl parentTabControl, JObject memberForces)
        {
            var forceTypes = new[]
            {
        ("Axial Force", "axial_force", "N (kN)"),
        ("Shear Force Y", "shear_force_y", "Vy (kN)"),
        ("Shear Force Z", "shear_force_z", "Vz (kN)"),
        ("Bending Moment Y", "bending_moment_y", "My (kNm)"),
        ("Bending Moment Z", "bending_moment_z", "Mz (kNm)"),
        ("Torsion", "torsion", "T (kNm)")
    };

            var innerTabControl = new TabControl { Dock = DockStyle.Fill };

            foreach (var (name, key, unit) in forceTypes)
            {
                var grid = CreateResultsGrid(new[] { "Member", "Position (%)", unit });
                var dataObj = memberForces[key] as JObject;

                if (dataObj != null)
                {
                    foreach (var member in dataObj.Properties())
                    {
                        string memberId = member.Name;
                        foreach (var pos in member.Value.Children<JProperty>())
                        {
                            double position = double.Parse(pos.Name, CultureInfo.InvariantCulture);
                            double value = pos.Value.Type == JTokenType.Array
                                    ? pos.Value[0].Value<double>()
                                    : pos.Value.Value<double>();

                            var row = new DataGridViewRow();
                            row.CreateCells(grid, memberId, position, value);

                            // Values with an absolute value above 50 are highlighted. For example,
                            // 62.5 and -51 are tinted, while 50 is not.
                            if (Math.Abs(value) > 50)
                                row.Cells[2].Style.BackColor = Color.OrangeRed;

                            grid.Rows.Add(row);
                        }
                    }
                }

                innerTabControl.TabPages.Add(new TabPage(name) { Controls = { grid } });
            }

            var forcesTab = new TabPage("Member Forces");
            forcesTab.Controls.Add(innerTabControl);
            parentTabControl.TabPages.Add(forcesTab);
        }


        /// <summary>
        /// Writes one worksheet per dictionary entry, named by its key. Headers go in row 1 and
        /// data from row 2 onward.
        /// </summary>
        private void ExportGridsToExcel(Dictionary<string, DataGridView> grids)
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = "Excel Files|*.xlsx",
                Title = "Save Analysis Results"
            };

            // If the user cancels the dialog, nothing is written.
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;

            using (var workbook = new XLWorkbook())
            {
                foreach (var entry in grids)
                {
                    string tabName = entry.Key;
                    DataGridView grid = entry.Value;

                    var worksheet = workbook.Worksheets.Add(tabName);

                    // Write headers with bold formatting
                    for (int col = 0; col < grid.Columns.Count; col++)
                    {
                        // Header cells are bold with a light gray fill.
                        worksheet.Cell(1, col + 1).Value = grid.Columns[col].HeaderText;
                        worksheet.Cell(1, col + 1).Style.Font.Bold = true;
                        worksheet.Cell(1, col + 1).Style.Fill.BackgroundColor = XLColor.LightGray;
                    }

                    // Write data rows
                    for (int row = 0; row < grid.Rows.Count; row++)
                    {
                        for (int col = 0; col < grid.Columns.Count; col++)
                        {
                            var cellValue = grid.Rows[row].Cells[col].Value;

                            if (cellValue == null)
                            {
                                // Null cells, such as those of the grid's blank entry row, are
                                // written as EMPTY.
                                worksheet.Cell(row + 2, col + 1).Value = GlobalConstants.EMPTY;
                            }
                            else if (double.TryParse(cellValue.ToString(), out double number))
                            {
                                // Text that parses as a double is stored as a number, so Excel
                                // treats it numerically.
                                worksheet.Cell(row + 2, col + 1).Value = number;
                            }
                            else
                            {
                                worksheet.Cell(row + 2, col + 1).Value = cellValue.ToString();
                            }

                            // Apply color formatting for large forces/displacements
                            if (cellValue != null && double.TryParse(cellValue.ToString(), out double val))
                            {
                                // Every numeric cell in any column, the first column included,
                                // whose absolute value exceeds 50 gets an OrangeRed fill.
                                if (Math.Abs(val) > 50)
                                {
                                    worksheet.Cell(row + 2, col + 1).Style.Fill.BackgroundColor = XLColor.OrangeRed;
                                }
                            }
                        }
                    }

                    // Auto-fit columns
                    worksheet.Columns().AdjustToContents();
                }

                // Saved to the path chosen in the dialog. The using block disposes the workbook
                // afterward.
                workbook.SaveAs(saveFileDialog.FileName);
            }
        }
        
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.analysis;
            }
        }

        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component by this GUID in saved definitions, so it must
            // stay constant.
            get { return new Guid("071C2E48-7385-4601-BD3A-89D83788A79B"); }
        }
    }

}
