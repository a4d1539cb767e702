// Stand-in for the cloud analysis service: linear static 3D frame analysis by the direct stiffness
// method (6 DOF per node, Euler-Bernoulli members), one result set per load case and combination.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AnalysisService
{
    /// <summary>
    /// One load case or combination in the model's units. Forces per station are, in local member
    /// axes: axial (compression positive, as the plug-in labels it), shear y, shear z, torsion,
    /// moment y, moment z, each the action of the B side on the A side at the cut.
    /// </summary>
    public class ResultSet
    {
        public static readonly string[] ForceKeys = { "axial_force", "shear_force_y", "shear_force_z", "torsion", "bending_moment_y", "bending_moment_z" };
        public string Name;
        public Dictionary<string, double[]> Reactions = new Dictionary<string, double[]>();
        public Dictionary<string, SortedDictionary<double, double[]>> Displacements = new Dictionary<string, SortedDictionary<double, double[]>>();
        public Dictionary<string, SortedDictionary<double, double[]>> Forces = new Dictionary<string, SortedDictionary<double, double[]>>();

        public static ResultSet Combine(string name, IEnumerable<(ResultSet set, double factor)> parts)
        {
            var sum = new ResultSet { Name = name };
            foreach (var (set, f) in parts)
            {
                foreach (var r in set.Reactions)
                    Add(sum.Reactions, r.Key, r.Value, f);
                foreach (var (from, to) in new[] { (set.Displacements, sum.Displacements), (set.Forces, sum.Forces) })
                    foreach (var m in from)
                    {
                        if (!to.ContainsKey(m.Key)) to[m.Key] = new SortedDictionary<double, double[]>();
                        foreach (var s in m.Value) Add(to[m.Key], s.Key, s.Value, f);
                    }
            }
            return sum;
        }

        static void Add<K>(IDictionary<K, double[]> to, K key, double[] v, double f)
        {
            if (!to.ContainsKey(key)) to[key] = new double[v.Length];
            for (int i = 0; i < v.Length; i++) to[key][i] += f * v[i];
        }

        public JObject ToJson()
        {
            var reactions = new JObject();
            foreach (var r in Reactions)
                reactions[r.Key] = new JObject(new[] { "Fx", "Fy", "Fz", "Mx", "My", "Mz" }.Select((k, i) => new JProperty(k, Round(r.Value[i]))));
            JObject Table(Dictionary<string, SortedDictionary<double, double[]>> data, int i) => new JObject(data.Select(m =>
                new JProperty(m.Key, new JObject(m.Value.Select(s => new JProperty(s.Key.ToString("0.0##", CultureInfo.InvariantCulture), Round(s.Value[i])))))));
            return new JObject
            {
                ["name"] = Name,
                ["reactions"] = reactions,
                ["member_displacements"] = new JObject(new[] { "x", "y", "z" }.Select((k, i) => new JProperty("displacement_" + k, Table(Displacements, i)))),
                ["member_forces"] = new JObject(ForceKeys.Select((k, i) => new JProperty(k, Table(Forces, i)))),
            };
        }

        static double Round(double v) => Math.Round(v, 6);
    }

    public class Solver
    {
        class Mem { public string Id; public int A, B; public double L, EA, GJ, EIy, EIz, W; public double[,] R, K; public SortedSet<double> Stations = new SortedSet<double>(); }
        /// <summary>A load on a member span, local axes: a point force or moment at A (A == B), or a linear load from A to B.</summary>
        class Span { public double A, B; public double[] QA, QB; public bool Moment; }
        class Case { public string Name; public double[] F; public Dictionary<Mem, List<Span>> Spans = new Dictionary<Mem, List<Span>>(); }

        // Unit codes of settings.units to metres, kN, kN/m2 and kN/m3.
        static readonly Dictionary<string, double> UnitToSI = new Dictionary<string, double>
        {
            ["m"] = 1, ["ft"] = 0.3048, ["mm"] = 0.001, ["in"] = 0.0254, ["cm"] = 0.01, ["mpa"] = 1000, ["ksi"] = 6894.757, ["kpa"] = 1,
            ["kg/m3"] = 0.00980665, ["lb/ft3"] = 0.1570875, ["kn"] = 1, ["kip"] = 4.4482216, ["kn-m"] = 1, ["kip-ft"] = 1.3558179,
        };

        /// <summary>
        /// Plates get no stiffness and no load anywhere in this solver, unlike the public service,
        /// which analyses plates together with members.
        /// </summary>
        public readonly List<string> Comments = new List<string> { "Plates are not analysed by this stand-in; only members carry load." };
        readonly JObject model;
        readonly double uL, uS, uE, uD, uF, uM, uT;
        readonly List<string> nodeIds;
        readonly double[][] xyz;
        readonly Dictionary<string, Mem> members = new Dictionary<string, Mem>();
        readonly List<Case> cases = new List<Case>();
        readonly Dictionary<string, string> supports = new Dictionary<string, string>();
        readonly Dictionary<string, double[]> springs = new Dictionary<string, double[]>();

        public static double Num(JToken t, double fallback = 0)
        {
            if (t == null || t.Type == JTokenType.Null || (t.Type == JTokenType.String && ((string)t).Trim() == "")) return fallback;
            return t.Type == JTokenType.String ? double.Parse((string)t, CultureInfo.InvariantCulture) : (double)t;
        }

        static IEnumerable<KeyValuePair<string, JObject>> Items(JToken t) =>
            (t as JObject)?.Properties().Where(p => p.Value is JObject).Select(p => new KeyValuePair<string, JObject>(p.Name, (JObject)p.Value))
            ?? Enumerable.Empty<KeyValuePair<string, JObject>>();

        public Solver(JObject model)
        {
            this.model = model;
            var units = model["settings"]?["units"] as JObject ?? new JObject();
            double U(string key, string metric)
            {
                string code = ((string)units[key] ?? metric).ToLowerInvariant();
                if (!UnitToSI.TryGetValue(code, out double f)) throw new InvalidOperationException($"Unit '{code}' ({key}) is not known to this stand-in.");
                return f;
            }
            uL = U("length", "m"); uS = U("section_length", "mm"); uE = U("material_strength", "mpa"); uD = U("density", "kg/m3");
            uF = U("force", "kn"); uM = U("moment", "kn-m"); uT = U("translation", "mm");
            bool yUp = ((string)model["settings"]?["vertical_axis"] ?? "Z").ToUpperInvariant() == "Y";

            nodeIds = Items(model["nodes"]).Select(n => n.Key).ToList();
            xyz = Items(model["nodes"]).Select(n => new[] { Num(n.Value["x"]) * uL, Num(n.Value["y"]) * uL, Num(n.Value["z"]) * uL }).ToArray();
            var materials = Items(model["materials"]).ToDictionary(p => p.Key, p => p.Value);
            var sections = Items(model["sections"]).ToDictionary(p => p.Key, p => p.Value);
            foreach (var p in Items(model["members"]))
            {
                JObject m = p.Value;
                var mem = new Mem { Id = p.Key, A = Node((string)m["node_A"], "member " + p.Key), B = Node((string)m["node_B"], "member " + p.Key) };
                if (!sections.TryGetValue((string)m["section_id"] ?? "", out JObject sec)) throw new InvalidOperationException($"Member {p.Key}: section {m["section_id"]} is not in the model.");
                if (!materials.TryGetValue((string)sec["material_id"] ?? "", out JObject mat))
                {
                    if (materials.Count == 0) throw new InvalidOperationException("The model has no materials.");
                    mat = materials.Values.First();
                    Note($"Section {m["section_id"]} names no material of the model; material {materials.Keys.First()} is used.");
                }
                double[] props = Sections.Properties((string)m["section_id"], sec, uS);
                double E = Num(mat["elasticity_modulus"]) * uE, G = E / (2 * (1 + Num(mat["poissons_ratio"])));
                mem.EA = E * props[0]; mem.EIy = E * props[1]; mem.EIz = E * props[2]; mem.GJ = G * props[3];
                mem.W = Num(mat["density"]) * uD * props[0];
                var x = Enumerable.Range(0, 3).Select(i => xyz[mem.B][i] - xyz[mem.A][i]).ToArray();
                mem.L = Math.Sqrt(Dot(x, x));
                if (mem.L < 1e-9) throw new InvalidOperationException($"Member {p.Key} has zero length.");
                mem.R = Axes(x.Select(v => v / mem.L).ToArray(), yUp, Num(m["rotation_angle"]) * Math.PI / 180);
                mem.K = LocalStiffness(mem);
                for (int s = 0; s <= 100; s += 10) mem.Stations.Add(s);
                // Releases are only noted: the local stiffness stays fully fixed at both ends,
                // unlike the public service, which frees the degrees of freedom that fixity_A and
                // fixity_B release.
                if (((string)m["fixity_A"] ?? "FFFFFF") != "FFFFFF" || ((string)m["fixity_B"] ?? "FFFFFF") != "FFFFFF")
                    Note("Member end releases (fixity_A/fixity_B) are not applied by this stand-in: member ends are rigid.");
                members[p.Key] = mem;
            }
            foreach (var s in Items(model["supports"]))
            {
                var ids = (string)s.Value["type"] == "line" ? ((string)s.Value["nodes"] ?? "").Split(',').Select(n => n.Trim()) : new[] { (string)s.Value["node"] };
                foreach (string id in ids)
                {
                    Node(id, "support " + s.Key);
                    supports[id] = ((string)s.Value["restraint_code"] ?? "RRRRRR").PadRight(6, 'R').ToUpperInvariant();
                    springs[id] = new[] { "tx", "ty", "tz", "rx", "ry", "rz" }.Select((k, i) => Num(s.Value[k]) * (i < 3 ? uF / uL : uM)).ToArray();
                }
            }
            ReadLoads();
        }

        int Node(string id, string user)
        {
            int i = nodeIds.IndexOf(id ?? "");
            if (i < 0) throw new InvalidOperationException($"The {user} names node {id}, which is not in the model.");
            return i;
        }

        void Note(string text) { if (!Comments.Contains(text)) Comments.Add(text); }

        Case CaseOf(JToken group)
        {
            string name = (string)group ?? "LG";
            Case c = cases.FirstOrDefault(k => k.Name == name);
            if (c == null) cases.Add(c = new Case { Name = name, F = new double[6 * nodeIds.Count] });
            return c;
        }

        Mem MemberOf(JToken id, string user)
        {
            if (!members.TryGetValue((string)id ?? "", out Mem m)) throw new InvalidOperationException($"The {user} names member {id}, which is not in the model.");
            return m;
        }

        void AddSpan(Case c, Mem m, Span s)
        {
            if (!c.Spans.ContainsKey(m)) c.Spans[m] = new List<Span>();
            c.Spans[m].Add(s);
            m.Stations.Add(Math.Round(s.A / m.L * 100, 3));
            m.Stations.Add(Math.Round(s.B / m.L * 100, 3));
        }

        void ReadLoads()
        {
            foreach (var (kind, scale) in new[] { ("point_loads", uF), ("moments", uM) })
                foreach (var p in Items(model[kind]))
                {
                    JObject l = p.Value;
                    Case c = CaseOf(l["load_group"]);
                    var v = new[] { Num(l["x_mag"]) * scale, Num(l["y_mag"]) * scale, Num(l["z_mag"]) * scale };
                    if (((string)l["type"] ?? "n") == "m")
                    {
                        Mem m = MemberOf(l["member"], kind + " " + p.Key);
                        double a = Num(l["position"]) / 100 * m.L;
                        AddSpan(c, m, new Span { A = a, B = a, QA = Local(m, v), Moment = kind == "moments" });
                    }
                    else
                    {
                        int n = Node((string)l["node"], kind + " " + p.Key);
                        for (int i = 0; i < 3; i++) c.F[6 * n + i + (kind == "moments" ? 3 : 0)] += v[i];
                    }
                }
            foreach (var p in Items(model["distributed_loads"]))
            {
                JObject l = p.Value;
                Mem m = MemberOf(l["member"], "distributed load " + p.Key);
                double f = uF / uL;
                var qa = new[] { Num(l["x_mag_A"]) * f, Num(l["y_mag_A"]) * f, Num(l["z_mag_A"]) * f };
                var qb = new[] { Num(l["x_mag_B"]) * f, Num(l["y_mag_B"]) * f, Num(l["z_mag_B"]) * f };
                bool local = ((string)l["axes"] ?? "global").ToLowerInvariant() == "local";
                double a = Num(l["position_A"]) / 100 * m.L, b = Num(l["position_B"], 100) / 100 * m.L;
                if (b > a) AddSpan(CaseOf(l["load_group"]), m, new Span { A = a, B = b, QA = local ? qa : Local(m, qa), QB = local ? qb : Local(m, qb) });
            }
            // Pressures and area loads only create their load case, which then solves with nothing
            // from them; the public service applies them to the structure.
            foreach (var p in Items(model["pressures"])) { CaseOf(p.Value["load_group"]); Note("Plate pressures are not applied by this stand-in."); }
            foreach (var p in Items(model["area_loads"])) { CaseOf(p.Value["LG"]); Note("Area loads are not applied by this stand-in."); }
            foreach (var p in Items(model["self_weight"]))
            {
                Case c = CaseOf(p.Value["LG"] ?? p.Value["load_group"]);
                var g = new[] { Num(p.Value["x"]), Num(p.Value["y"]), Num(p.Value["z"]) };
                // Self-weight goes onto members alone; the public service also applies it to
                // plates.
                foreach (Mem m in members.Values)
                {
                    var q = Local(m, g.Select(v => v * m.W).ToArray());
                    AddSpan(c, m, new Span { A = 0, B = m.L, QA = q, QB = q });
                }
            }
        }

        /// <summary>
        /// Rows are the local x, y, z axes. x runs from node A to node B; y is the vertical axis
        /// made square to x (for a vertical member, global X); z = x × y; then y and z turn by the
        /// rotation angle about x.
        /// </summary>
        static double[,] Axes(double[] x, bool yUp, double angle)
        {
            var up = yUp ? new double[] { 0, 1, 0 } : new double[] { 0, 0, 1 };
            double[] z = Cross(x, up), y;
            if (Math.Sqrt(Dot(z, z)) < 1e-6) { y = new double[] { 1, 0, 0 }; z = Cross(x, y); }
            else { z = z.Select(v => v / Math.Sqrt(Dot(z, z))).ToArray(); y = Cross(z, x); }
            double c = Math.Cos(angle), s = Math.Sin(angle);
            var r = new double[3, 3];
            for (int i = 0; i < 3; i++) { r[0, i] = x[i]; r[1, i] = c * y[i] + s * z[i]; r[2, i] = -s * y[i] + c * z[i]; }
            return r;
        }

        static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
        static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        static double[] Local(Mem m, double[] g) => Enumerable.Range(0, 3).Select(i => m.R[i, 0] * g[0] + m.R[i, 1] * g[1] + m.R[i, 2] * g[2]).ToArray();
        static double[] Global(Mem m, double[] l, int at = 0) => Enumerable.Range(0, 3).Select(i => m.R[0, i] * l[at] + m.R[1, i] * l[at + 1] + m.R[2, i] * l[at + 2]).ToArray();

        static double[,] LocalStiffness(Mem m)
        {
            var k = new double[12, 12];
            void S(int i, int j, double v) { k[i, j] = v; k[j, i] = v; }
            double L = m.L, L2 = L * L, L3 = L2 * L;
            S(0, 0, m.EA / L); S(6, 6, m.EA / L); S(0, 6, -m.EA / L);
            S(3, 3, m.GJ / L); S(9, 9, m.GJ / L); S(3, 9, -m.GJ / L);
            double z = m.EIz, y = m.EIy;
            S(1, 1, 12 * z / L3); S(1, 5, 6 * z / L2); S(1, 7, -12 * z / L3); S(1, 11, 6 * z / L2);
            S(5, 5, 4 * z / L); S(5, 7, -6 * z / L2); S(5, 11, 2 * z / L); S(7, 7, 12 * z / L3); S(7, 11, -6 * z / L2); S(11, 11, 4 * z / L);
            S(2, 2, 12 * y / L3); S(2, 4, -6 * y / L2); S(2, 8, -12 * y / L3); S(2, 10, -6 * y / L2);
            S(4, 4, 4 * y / L); S(4, 8, 6 * y / L2); S(4, 10, 2 * y / L); S(8, 8, 12 * y / L3); S(8, 10, 6 * y / L2); S(10, 10, 4 * y / L);
            return k;
        }

        int Dof(Mem m, int local) => 6 * (local < 6 ? m.A : m.B) + local % 6;

        /// <summary>
        /// Adds to q (local end loads) the work-equivalent of force p and moment mo at x, from the
        /// member's shape functions (linear for axial and torsion, cubic for bending).
        /// </summary>
        static void Equivalent(double[] q, double L, double x, double[] p, double[] mo)
        {
            double e = x / L, e2 = e * e, e3 = e2 * e;
            double[] H = { 1 - 3 * e2 + 2 * e3, L * (e - 2 * e2 + e3), 3 * e2 - 2 * e3, L * (e3 - e2) };
            double[] dH = { (6 * e2 - 6 * e) / L, 1 - 4 * e + 3 * e2, (6 * e - 6 * e2) / L, 3 * e2 - 2 * e };
            int[] v = { 1, 5, 7, 11 }, w = { 2, 4, 8, 10 };
            double[] sw = { 1, -1, 1, -1 };
            if (p != null) { q[0] += p[0] * (1 - e); q[6] += p[0] * e; }
            if (mo != null) { q[3] += mo[0] * (1 - e); q[9] += mo[0] * e; }
            for (int i = 0; i < 4; i++)
            {
                if (p != null) { q[v[i]] += p[1] * H[i]; q[w[i]] += sw[i] * p[2] * H[i]; }
                if (mo != null) { q[v[i]] += mo[2] * dH[i]; q[w[i]] -= sw[i] * mo[1] * dH[i]; }
            }
        }

        static readonly double[] GaussX = { -Math.Sqrt(0.6), 0, Math.Sqrt(0.6) }, GaussW = { 5.0 / 9, 8.0 / 9, 5.0 / 9 };

        /// <summary>Calls f(s, q·ds) at the 3 Gauss points of [a, b] for the span's linear load.</summary>
        static void Integrate(Span s, double b, Action<double, double[]> f)
        {
            double mid = (s.A + b) / 2, half = (b - s.A) / 2;
            for (int g = 0; g < 3; g++)
            {
                double x = mid + half * GaussX[g], t = (x - s.A) / (s.B - s.A);
                f(x, Enumerable.Range(0, 3).Select(i => (s.QA[i] + (s.QB[i] - s.QA[i]) * t) * half * GaussW[g]).ToArray());
            }
        }

        static double[] EndLoads(Mem m, List<Span> spans)
        {
            var q = new double[12];
            foreach (Span s in spans)
                if (s.B > s.A) Integrate(s, s.B, (x, p) => Equivalent(q, m.L, x, p, null));
                else Equivalent(q, m.L, s.A, s.Moment ? null : s.QA, s.Moment ? s.QA : null);
            return q;
        }

        /// <summary>
        /// Local force and moment at x that the B side puts on the A side, from the end forces at A
        /// and the span loads between A and x.
        /// </summary>
        static double[] Internal(double[] endA, List<Span> spans, double x)
        {
            double[] F = new double[3], M = { endA[3], endA[4], endA[5] };
            void Push(double d, double[] p) { for (int i = 0; i < 3; i++) F[i] += p[i]; M[1] -= d * p[2]; M[2] += d * p[1]; }
            Push(-x, new[] { endA[0], endA[1], endA[2] });
            foreach (Span s in spans)
                if (s.B > s.A) { if (s.A < x) Integrate(s, Math.Min(s.B, x), (at, p) => Push(at - x, p)); }
                else if (s.A <= x + 1e-9)
                {
                    if (s.Moment) for (int i = 0; i < 3; i++) M[i] += s.QA[i];
                    else Push(s.A - x, s.QA);
                }
            return new[] { -F[0], -F[1], -F[2], -M[0], -M[1], -M[2] };
        }

        /// <summary>Result sets: one per load case (load group), then one per load combination.</summary>
        public List<ResultSet> Solve()
        {
            if (cases.Count == 0) throw new InvalidOperationException("The model has no loads, so there is no load case to solve.");
            int n = 6 * nodeIds.Count;
            var used = new bool[nodeIds.Count];
            foreach (Mem m in members.Values) used[m.A] = used[m.B] = true;
            if (used.Contains(false)) Note("Nodes on no member are left out: " + string.Join(", ", nodeIds.Where((id, i) => !used[i])) + ".");
            var eq = Enumerable.Repeat(-1, n).ToArray();
            int count = 0;
            for (int d = 0; d < n; d++)
                if (used[d / 6] && !(supports.TryGetValue(nodeIds[d / 6], out string code) && code[d % 6] == 'F')) eq[d] = count++;
            var kg = members.Values.ToDictionary(m => m, m => GlobalStiffness(m));
            int bw = 0;
            foreach (Mem m in members.Values)
            {
                var e = Enumerable.Range(0, 12).Select(i => eq[Dof(m, i)]).Where(i => i >= 0).ToList();
                if (e.Count > 0) bw = Math.Max(bw, e.Max() - e.Min());
            }
            var band = new Band(count, bw);
            foreach (Mem m in members.Values)
                for (int i = 0; i < 12; i++)
                    for (int j = 0; j < 12; j++)
                        band.Add(eq[Dof(m, i)], eq[Dof(m, j)], kg[m][i, j]);
            foreach (var s in springs)
                for (int i = 0; i < 6; i++)
                    if (supports[s.Key][i] == 'S') band.Add(eq[6 * Node(s.Key, "support") + i], eq[6 * Node(s.Key, "support") + i], s.Value[i]);
            band.Factor();

            var results = new List<ResultSet>();
            foreach (Case c in cases)
            {
                var spans = members.Values.ToDictionary(m => m, m => c.Spans.TryGetValue(m, out var l) ? l : new List<Span>());
                var q = spans.ToDictionary(p => p.Key, p => EndLoads(p.Key, p.Value));
                var f = new double[count];
                for (int d = 0; d < n; d++) if (eq[d] >= 0) f[eq[d]] += c.F[d];
                foreach (Mem m in members.Values)
                    for (int b = 0; b < 4; b++)
                    {
                        var g = Global(m, q[m], 3 * b);
                        for (int i = 0; i < 3; i++) if (eq[Dof(m, 3 * b + i)] >= 0) f[eq[Dof(m, 3 * b + i)]] += g[i];
                    }
                double[] x = band.Solve(f), u = new double[n];
                for (int d = 0; d < n; d++) if (eq[d] >= 0) u[d] = x[eq[d]];

                var set = new ResultSet { Name = c.Name };
                var nodal = new double[n];
                foreach (Mem m in members.Values)
                {
                    var dl = new double[12];
                    for (int b = 0; b < 4; b++)
                    {
                        var l = Local(m, Enumerable.Range(0, 3).Select(i => u[Dof(m, 3 * b + i)]).ToArray());
                        Array.Copy(l, 0, dl, 3 * b, 3);
                    }
                    var end = new double[12];
                    for (int i = 0; i < 12; i++) { end[i] = -q[m][i]; for (int j = 0; j < 12; j++) end[i] += m.K[i, j] * dl[j]; }
                    for (int b = 0; b < 4; b++)
                    {
                        var g = Global(m, end, 3 * b);
                        for (int i = 0; i < 3; i++) nodal[Dof(m, 3 * b + i)] += g[i];
                    }
                    Stations(m, spans[m], dl, end, set);
                }
                foreach (string id in supports.Keys)
                {
                    int i = Node(id, "support");
                    if (used[i]) set.Reactions[id] = Enumerable.Range(0, 6).Select(k => (nodal[6 * i + k] - c.F[6 * i + k]) / (k < 3 ? uF : uM)).ToArray();
                }
                results.Add(set);
            }
            var caseSets = results.ToList();
            foreach (var combo in Items(model["load_combinations"]))
            {
                var factors = combo.Value.Properties().Concat(combo.Value.Properties().Select(p => p.Value).OfType<JObject>().SelectMany(o => o.Properties()))
                    .Where(p => p.Value.Type == JTokenType.Float || p.Value.Type == JTokenType.Integer);
                var parts = factors.Select(p => (caseSets.FirstOrDefault(s => s.Name == p.Name), (double)p.Value)).Where(p => p.Item1 != null);
                results.Add(ResultSet.Combine((string)combo.Value["name"] ?? "Combination " + combo.Key, parts));
            }
            return results;
        }

        double[,] GlobalStiffness(Mem m)
        {
            var t = new double[12, 12];
            for (int b = 0; b < 4; b++) for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) t[3 * b + i, 3 * b + j] = m.R[i, j];
            var k = new double[12, 12];
            for (int p = 0; p < 12; p++)
                for (int r = 0; r < 12; r++)
                {
                    double s = 0;
                    for (int a = 0; a < 12; a++) for (int b = 0; b < 12; b++) s += t[a, p] * m.K[a, b] * t[b, r];
                    k[p, r] = s;
                }
            return k;
        }

        /// <summary>
        /// Forces and global displacements at the member's stations. Displacements come from
        /// integrating the curvature M/EI and strain N/EA from end A on a fine grid, with the small
        /// drift at end B (from loads varying along the span) spread back linearly.
        /// </summary>
        void Stations(Mem m, List<Span> spans, double[] dl, double[] end, ResultSet set)
        {
            var grid = new SortedSet<double>(Enumerable.Range(0, 101).Select(i => m.L * i / 100).Concat(m.Stations.Select(s => s / 100 * m.L))).ToList();
            var disp = new double[grid.Count][];
            double[] Strain(double x) { var r = Internal(end, spans, x); return new[] { r[0] / m.EA, r[5] / m.EIz, -r[4] / m.EIy }; }
            double[] prev = Strain(0), pos = { dl[0], dl[1], dl[2] }, slope = { 0, dl[5], -dl[4] };
            disp[0] = pos.ToArray();
            for (int g = 1; g < grid.Count; g++)
            {
                // Simpson's rule on each step, for the slope and for the deflection (by parts).
                double h = grid[g] - grid[g - 1];
                double[] mid = Strain(grid[g] - h / 2), now = Strain(grid[g] - 1e-7);
                pos[0] += h * (prev[0] + 4 * mid[0] + now[0]) / 6;
                for (int i = 1; i < 3; i++) { pos[i] += h * slope[i] + h * h * (prev[i] + 2 * mid[i]) / 6; slope[i] += h * (prev[i] + 4 * mid[i] + now[i]) / 6; }
                disp[g] = pos.ToArray();
                prev = Strain(grid[g]);
            }
            var drift = Enumerable.Range(0, 3).Select(i => dl[6 + i] - disp[grid.Count - 1][i]).ToArray();
            var d = set.Displacements[m.Id] = new SortedDictionary<double, double[]>();
            var f = set.Forces[m.Id] = new SortedDictionary<double, double[]>();
            foreach (double s in m.Stations)
            {
                double x = s / 100 * m.L;
                int g = grid.FindIndex(v => Math.Abs(v - x) < 1e-9);
                var local = Enumerable.Range(0, 3).Select(i => disp[g][i] + drift[i] * x / m.L).ToArray();
                d[s] = Global(m, local).Select(v => v / uT).ToArray();
                var r = Internal(end, spans, x);
                f[s] = new[] { -r[0] / uF, r[1] / uF, r[2] / uF, r[3] / uM, r[4] / uM, r[5] / uM };
            }
        }

        /// <summary>Symmetric banded matrix (upper band) with an in-place Cholesky factor.</summary>
        class Band
        {
            readonly int n, bw;
            readonly double[,] a;
            readonly double[] diag;
            public Band(int n, int bw) { this.n = n; this.bw = bw; a = new double[n, bw + 1]; diag = new double[n]; }

            public void Add(int i, int j, double v) { if (i >= 0 && j >= i) a[i, j - i] += v; }

            public void Factor()
            {
                for (int i = 0; i < n; i++) diag[i] = a[i, 0];
                for (int i = 0; i < n; i++)
                    for (int j = i; j <= Math.Min(n - 1, i + bw); j++)
                    {
                        double s = a[i, j - i];
                        for (int k = Math.Max(0, j - bw); k < i; k++) s -= a[k, i - k] * a[k, j - k];
                        if (j == i)
                        {
                            if (!(s > 1e-10 * diag[i])) throw new InvalidOperationException("The model is unstable: the stiffness matrix is singular (check the supports and that every node is held).");
                            a[i, 0] = Math.Sqrt(s);
                        }
                        else a[i, j - i] = s / a[i, 0];
                    }
            }

            public double[] Solve(double[] f)
            {
                var x = (double[])f.Clone();
                for (int i = 0; i < n; i++)
                {
                    for (int k = Math.Max(0, i - bw); k < i; k++) x[i] -= a[k, i - k] * x[k];
                    x[i] /= a[i, 0];
                }
                for (int i = n - 1; i >= 0; i--)
                {
                    for (int j = i + 1; j <= Math.Min(n - 1, i + bw); j++) x[i] -= a[i, j - i] * x[j];
                    x[i] /= a[i, 0];
                }
                return x;
            }
        }
    }
}
