// Stand-in for the cloud analysis service: answers the request's functions in order, keeping each
// session's model and results.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AnalysisService
{
    public static class Service
    {
        class Session { public JObject Model; public List<ResultSet> Results; }
        static readonly Dictionary<string, Session> Sessions = new Dictionary<string, Session>();

        public static JObject Reply(int status, string msg, JArray functions) =>
            new JObject { ["response"] = new JObject { ["status"] = status, ["msg"] = msg }, ["functions"] = functions };

        /// <summary>
        /// The reply to one request body: one entry per function, in request order. A request
        /// without auth.username and auth.key is refused, and every entry carries the refusal.
        /// </summary>
        public static JObject Handle(string body)
        {
            JObject request;
            try { request = JObject.Parse(body); }
            catch (JsonException e) { return Reply(1, "The request body is not a JSON object: " + e.Message, new JArray()); }
            var functions = (request["functions"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            var auth = request["auth"] as JObject;
            // Only checks that username and key are present, so any values pass, unlike the public
            // service, which checks the key against the account.
            if (string.IsNullOrEmpty((string)auth?["username"]) || string.IsNullOrEmpty((string)auth?["key"]))
            {
                const string refused = "Request refused: auth.username and auth.key are required.";
                return Reply(1, refused, new JArray(functions.Select(f => Entry((string)f["function"], 1, refused))));
            }
            string sessionId = (string)auth["session_id"];
            Session session;
            lock (Sessions)
                if (sessionId == null || !Sessions.TryGetValue(sessionId, out session)) session = new Session();
            var entries = new JArray();
            foreach (JObject f in functions)
            {
                string name = (string)f["function"];
                JObject entry;
                try { entry = Run(name, f["arguments"] as JObject ?? new JObject(), session); }
                catch (Exception e) { entry = Entry(name, 1, e.Message); }
                entries.Add(entry);
            }
            var failed = entries.FirstOrDefault(e => (int)e["status"] != 0);
            return Reply(failed == null ? 0 : 1, failed == null ? "" : (string)failed["msg"], entries);
        }

        /// <summary>An entry always carries data (null unless set) and, for session start, session_id: the plug-in reads them whatever the status.</summary>
        static JObject Entry(string function, int status, string msg)
        {
            var entry = new JObject { ["function"] = function, ["status"] = status, ["msg"] = msg, ["data"] = null };
            if (function == "S3D.session.start") entry["session_id"] = null;
            return entry;
        }

        static JObject Run(string name, JObject args, Session session)
        {
            switch (name)
            {
                case "S3D.session.start":
                    string id = Guid.NewGuid().ToString("N");
                    lock (Sessions) Sessions[id] = session;
                    var started = Entry(name, 0, "Session started.");
                    started["session_id"] = id;
                    return started;
                case "S3D.model.set":
                    JToken model = args["s3d_model"];
                    session.Model = model?.Type == JTokenType.String ? JObject.Parse((string)model) : model as JObject
                        ?? throw new InvalidOperationException("s3d_model is missing.");
                    session.Results = null;
                    return Entry(name, 0, "Model set.");
                case "S3D.model.mesh":
                    // The public service meshes the model's plates here; this stub returns success
                    // and leaves the model as it was.
                    return Entry(name, 0, "Plates are not meshed by this stand-in; the model is unchanged.");
                case "S3D.model.solve":
                    var solver = new Solver(session.Model ?? throw new InvalidOperationException("No model: call S3D.model.set first."));
                    session.Results = solver.Solve();
                    string type = (string)args["analysis_type"] ?? "linear";
                    var solved = Entry(name, 0, type == "linear" ? "Linear static analysis done." : $"Solved as linear static: this stand-in does not run '{type}' analysis.");
                    solved["data"] = new JObject(session.Results.Select((r, i) => new JProperty(i.ToString(), r.ToJson())));
                    solved["comments"] = string.Join(" ", solver.Comments);
                    return solved;
                case "S3D.model.get":
                    var got = Entry(name, 0, "Model returned.");
                    got["data"] = session.Model ?? throw new InvalidOperationException("No model: call S3D.model.set first.");
                    return got;
                // The report here is JSON with reaction sums per result set and ignores file_type,
                // while the public service returns a report document in the requested file type.
                case "S3D.results.getAnalysisReport":
                    if (session.Results == null) throw new InvalidOperationException("No results: call S3D.model.solve first.");
                    var report = Entry(name, 0, "Report of the solve results.");
                    report["data"] = new JObject
                    {
                        ["job_name"] = (string)args["job_name"],
                        ["result_sets"] = new JArray(session.Results.Select(r => new JObject
                        {
                            ["name"] = r.Name,
                            ["reaction_sums"] = new JObject(new[] { "Fx", "Fy", "Fz", "Mx", "My", "Mz" }.Select((k, i) =>
                                new JProperty(k, Math.Round(r.Reactions.Values.Sum(v => v[i]), 6)))),
                        })),
                    };
                    return report;
                default:
                    return Entry(name, 1, $"Unknown function '{name}'.");
            }
        }
    }
}
