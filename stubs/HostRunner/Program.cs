// The start: a host runner standing in for Grasshopper's part. It loads the built plug-in by path,
// registers its components, builds a document from a definition file, solves it and prints what
// every object holds.
//
//   mono HostRunner.exe <plugin.dll> --list
//       the plug-in description and every component class the host can register (one per GUID)
//   mono HostRunner.exe <plugin.dll> <definition.json>
//       builds, solves and prints the result as JSON after a line "--- result ---"
//
// Definition (JSON):
// {
//   "filePath": "/tmp/x/model.gh",                  the document's FilePath (optional)
//   "components": [                                  added to the document in this order
//     { "id": "n", "type": "SkyCivCreateNodes",      a registered component class (name or full name)
//       "read": { "Key": "text", "N": 3, "Chunk": { ... } },  handed to Read before the object joins
//                                                    the document (objects become chunks)
//       "menu": ["Item text"],                       context-menu items clicked, in order
//       "press": ["BeamAddBounds"],                  canvas buttons clicked: a Rectangle member of the
//                                                    attributes or the component, after its layout
//       "inputs": { "Points": [[0,0,0],[1,0,0]] } }, persistent data by input name, nickname or index
//     { "id": "p", "param": "Point|Number|Text|Generic|Vector|Boolean", "value": ... },  a free parameter
//     { "id": "v", "valueList": ["A","B"], "select": "B" },   a free value list
//     { "id": "t", "panel": "text" }                 a free panel
//   ],
//   "wires": [ { "from": "n.Nodes", "to": "m.Nodes" }, { "from": "v", "to": "m.1" } ],
//   "after": [                                       done in order after the first solution
//     { "solve": true }, { "menu": "id", "item": "text" }, { "press": "id", "button": "Name" },
//     { "select": "id.Input", "item": "name" }       picks an item of the value list feeding that input
//   ],                                               (or of the free value list "id")
//   "dialogs": [ { "fields": ["1", "x"], "click": "Apply" } ]   answers for the dialogs, in the order
//                                                    they open: texts for the dialog's text boxes, combo
//                                                    boxes and check boxes (in control order), then the
//                                                    button to click; without an answer a dialog is closed;
//                                                    with {} it is left open for ten seconds
// }
// Values: a number (GH_Number), text, true/false, null, [x,y,z] (a point), a list [v, v, ...] (one
// branch), {"list": [...]}, {"tree": [[...], [...]]}, or {"int": 3}, {"point": [x,y,z]},
// {"vector": [x,y,z]}, {"line": [p, p]}, {"linecurve": [p, p]}, {"polyline": [p, ...]},
// {"nurbs": [p, ...]}, {"arc": [start, interior, end]}, {"brep": [3 or 4 corners]},
// {"surface": [3 or 4 corners]}, {"mesh": {"vertices": [p, ...], "faces": [[a,b,c], [a,b,c,d]]}}.
// An array of exactly three numbers is a point; three numbers as a list are {"list": [1, 2, 3]}.
//
// Order: each component is created, handed its read state, added, then its menu items and buttons
// are clicked (the document solves nothing yet); then inputs and wires are set; the document solves
// once (NewSolution(true)); then the after steps run (a click or selection recomputes only through
// the plug-in's or the value list's own ExpireSolution(true)). The result lists every document
// object in order (objects the plug-in added have id null) with its outputs (or, for a free
// parameter, its data) as branches of plain values, its Message and runtime messages; then what was
// added to the Rhino document and the dialogs seen. Menus, buttons and dialogs need an X display
// (xvfb-run -a).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;

namespace HostRunner
{
    public static class Program
    {
        private static readonly Dictionary<string, Type> Registered = new Dictionary<string, Type>();
        private static readonly Dictionary<string, IGH_DocumentObject> Ids = new Dictionary<string, IGH_DocumentObject>();
        private static GH_Document _doc;

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: HostRunner.exe <plugin.dll> --list | <definition.json>");
                return 2;
            }
            try
            {
                var plugin = Assembly.LoadFrom(Path.GetFullPath(args[0]));
                var list = Register(plugin);
                if (args[1] == "--list")
                {
                    Console.WriteLine(list.ToString(Formatting.Indented));
                    return 0;
                }
                Run(JObject.Parse(File.ReadAllText(args[1])));
                return 0;
            }
            catch (DefinitionException ex)
            {
                Console.Error.WriteLine("definition error: " + ex.Message);
                return 2;
            }
        }

        // What the host finds in the plug-in: its GH_AssemblyInfo and one component class per GUID.
        private static JObject Register(Assembly plugin)
        {
            Type[] types;
            try { types = plugin.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
            var result = new JObject();
            foreach (var t in types.Where(t => t.IsSubclassOf(typeof(GH_AssemblyInfo)) && !t.IsAbstract))
            {
                var info = (GH_AssemblyInfo)Activator.CreateInstance(t);
                result["assemblyInfo"] = new JObject
                {
                    ["class"] = t.FullName, ["name"] = info.Name, ["description"] = info.Description, ["id"] = info.Id,
                    ["authorName"] = info.AuthorName, ["authorContact"] = info.AuthorContact
                };
            }
            var components = new JArray();
            var notes = new JArray();
            var byGuid = new Dictionary<Guid, Type>();
            foreach (var t in types.Where(t => t.IsSubclassOf(typeof(GH_Component)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
            {
                GH_Component c;
                try { c = (GH_Component)Activator.CreateInstance(t); }
                catch (Exception ex) { notes.Add(t.FullName + ": cannot be created: " + (ex.InnerException ?? ex).Message); continue; }
                if (byGuid.TryGetValue(c.ComponentGuid, out var first))
                {
                    notes.Add(t.FullName + ": ComponentGuid " + c.ComponentGuid + " is already taken by " + first.FullName + "; not registered");
                    continue;
                }
                byGuid[c.ComponentGuid] = t;
                Registered[t.Name] = t;
                Registered[t.FullName] = t;
                components.Add(new JObject
                {
                    ["class"] = t.FullName, ["name"] = c.Name, ["nickName"] = c.NickName, ["category"] = c.Category,
                    ["subCategory"] = c.SubCategory, ["exposure"] = c.Exposure.ToString(), ["guid"] = c.ComponentGuid
                });
            }
            result["components"] = components;
            result["notRegistered"] = notes;
            return result;
        }

        private static void Run(JObject def)
        {
            DialogWatcher.Start(def["dialogs"] as JArray);
            _doc = new GH_Document { FilePath = (string)def["filePath"], Enabled = false };
            var comps = (JArray)def["components"] ?? new JArray();
            int row = 0;
            foreach (JObject c in comps)
            {
                var obj = Create(c);
                obj.Attributes.Pivot = new PointF(0, 200 * row++);
                if (c["read"] is JObject read) obj.Read(Chunk("root", read));
                _doc.AddObject(obj, false);
                Ids[(string)c["id"] ?? throw new DefinitionException("a component without id")] = obj;
                foreach (var item in (JArray)c["menu"] ?? new JArray()) Menu(obj, (string)item);
                foreach (var button in (JArray)c["press"] ?? new JArray()) Press(obj, (string)button);
            }
            foreach (JObject c in comps)
            {
                var obj = Ids[(string)c["id"]];
                foreach (var input in (JObject)c["inputs"] ?? new JObject())
                    SetPersistent(Port((string)c["id"] + "." + input.Key, false), input.Value);
                if (c["value"] != null) SetPersistent((IGH_Param)obj, c["value"]);
            }
            foreach (JObject w in (JArray)def["wires"] ?? new JArray())
                Port((string)w["to"], false).AddSource(Port((string)w["from"], true));

            _doc.Enabled = true;
            _doc.NewSolution(true);
            foreach (JObject step in (JArray)def["after"] ?? new JArray())
            {
                if (step["solve"] != null) _doc.NewSolution(true);
                else if (step["menu"] != null) Menu(Object((string)step["menu"]), (string)step["item"]);
                else if (step["press"] != null) Press(Object((string)step["press"]), (string)step["button"]);
                else if (step["select"] != null) Select((string)step["select"], (string)step["item"]);
                else throw new DefinitionException("unknown step " + step.ToString(Formatting.None));
            }
            DialogWatcher.Stop();
            Console.WriteLine("--- result ---");
            Console.WriteLine(Result().ToString(Formatting.Indented));
        }

        private static IGH_DocumentObject Create(JObject c)
        {
            if (c["type"] != null)
            {
                if (!Registered.TryGetValue((string)c["type"], out var t)) throw new DefinitionException("no registered component " + c["type"]);
                return (IGH_DocumentObject)Activator.CreateInstance(t);
            }
            if (c["valueList"] != null)
            {
                var vl = new GH_ValueList();
                foreach (var name in c["valueList"]) vl.ListItems.Add(new GH_ValueListItem((string)name, "\"" + name + "\""));
                if (c["select"] != null) SelectItem(vl, (string)c["select"]);
                return vl;
            }
            if (c["panel"] != null) return new GH_Panel { UserText = (string)c["panel"] };
            switch ((string)c["param"])
            {
                case "Point": return new Param_Point();
                case "Number": return new Param_Number();
                case "Text": return new Param_String();
                case "Generic": return new Param_GenericObject();
                case "Vector": return new Param_Vector();
                case "Boolean": return new Param_Boolean();
                default: throw new DefinitionException("unknown object " + c.ToString(Formatting.None));
            }
        }

        private static IGH_DocumentObject Object(string id) =>
            Ids.TryGetValue(id, out var o) ? o : throw new DefinitionException("unknown id " + id);

        // "id" (a free parameter) or "id.Param", Param being a name, nickname or index.
        private static IGH_Param Port(string spec, bool output)
        {
            int dot = spec.IndexOf('.');
            var obj = Object(dot < 0 ? spec : spec.Substring(0, dot));
            if (obj is IGH_Param free) return free;
            var c = (IGH_Component)obj;
            var ps = output ? c.Params.Output : c.Params.Input;
            var key = dot < 0 ? "0" : spec.Substring(dot + 1);
            var p = ps.FirstOrDefault(x => x.Name == key) ?? ps.FirstOrDefault(x => x.NickName == key)
                ?? (int.TryParse(key, out var i) && i >= 0 && i < ps.Count ? ps[i] : null);
            return p ?? throw new DefinitionException("no " + (output ? "output " : "input ") + spec + " (has: " + string.Join(", ", ps.Select(x => x.Name)) + ")");
        }

        private static GH_LooseChunk Chunk(string name, JObject items)
        {
            var chunk = new GH_LooseChunk(name);
            foreach (var p in items)
            {
                switch (p.Value.Type)
                {
                    case JTokenType.Object: chunk.Chunks[p.Key] = Chunk(p.Key, (JObject)p.Value); break;
                    case JTokenType.Integer: chunk.SetInt32(p.Key, (int)p.Value); break;
                    case JTokenType.Float: chunk.SetDouble(p.Key, (double)p.Value); break;
                    case JTokenType.Boolean: chunk.SetBoolean(p.Key, (bool)p.Value); break;
                    default: chunk.SetString(p.Key, (string)p.Value); break;
                }
            }
            return chunk;
        }

        private static void Menu(IGH_DocumentObject obj, string text)
        {
            var menu = new ToolStripDropDown();
            obj.AppendMenuItems(menu);
            var item = menu.Items.OfType<ToolStripItem>().FirstOrDefault(i => i.Text == text)
                ?? throw new DefinitionException("no menu item '" + text + "' on " + obj.Name + " (has: " + string.Join(", ", menu.Items.OfType<ToolStripItem>().Select(i => i.Text)) + ")");
            Log("menu " + obj.Name + ": " + text);
            Guard(item.PerformClick);
        }

        // Lays the attributes out, then clicks the middle of the named rectangle with the left button.
        private static void Press(IGH_DocumentObject obj, string button)
        {
            var att = obj.Attributes;
            att.PerformLayout();
            object rect = Member(att, button) ?? Member(obj, button) ?? throw new DefinitionException("no button " + button + " on " + obj.Name);
            var r = rect is Rectangle ri ? (RectangleF)ri : (RectangleF)rect;
            Log("press " + obj.Name + ": " + button);
            Guard(() => att.RespondToMouseDown(null, new GH_CanvasMouseEvent(MouseButtons.Left, new PointF(r.X + r.Width / 2, r.Y + r.Height / 2))));
        }

        private static object Member(object target, string name)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, all);
                if (f != null) return f.GetValue(target);
                var p = t.GetProperty(name, all);
                if (p != null) return p.GetValue(target);
            }
            return null;
        }

        private static void Select(string spec, string item)
        {
            var p = Port(spec, false);
            var vl = (p as GH_ValueList) ?? p.Sources.OfType<GH_ValueList>().FirstOrDefault()
                ?? throw new DefinitionException("no value list at " + spec);
            SelectItem(vl, item);
            Log("select " + spec + ": " + item);
            vl.ExpireSolution(true);
        }

        private static void SelectItem(GH_ValueList vl, string item)
        {
            int i = vl.ListItems.FindIndex(x => x.Name == item);
            if (i < 0) throw new DefinitionException("no item '" + item + "' (has: " + string.Join(", ", vl.ListItems.Select(x => x.Name)) + ")");
            vl.SelectItem(i);
        }

        internal static void Log(string text)
        {
            Console.WriteLine("# " + text);
        }

        // A handler's exception is logged (the host would show it) and the run goes on.
        private static void Guard(Action handler)
        {
            try { handler(); }
            catch (Exception ex) { Log("exception: " + ex); }
        }

        private static void SetPersistent(IGH_Param p, JToken value)
        {
            var tree = new GH_Structure<IGH_Goo>();
            if (value is JObject o && o["tree"] != null)
            {
                int b = 0;
                foreach (var branch in o["tree"]) tree.AppendRange(branch.Select(Goo), new GH_Path(b++));
            }
            else if (value is JObject l && l["list"] != null) tree.AppendRange(l["list"].Select(Goo), new GH_Path(0));
            else if (value is JArray a && !IsPoint(a)) tree.AppendRange(a.Select(Goo), new GH_Path(0));
            else tree.Append(Goo(value), new GH_Path(0));
            try { ((dynamic)p).SetPersistentData((IGH_Structure)tree); }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException) { throw new DefinitionException(p.Name + " takes no values"); }
        }

        private static bool IsPoint(JArray a) => a.Count == 3 && a.All(x => x.Type == JTokenType.Integer || x.Type == JTokenType.Float);

        private static Point3d Pt(JToken t) => new Point3d((double)t[0], (double)t[1], (double)t[2]);

        private static IGH_Goo Goo(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Null: return null;
                case JTokenType.Integer:
                case JTokenType.Float: return new GH_Number((double)t);
                case JTokenType.Boolean: return new GH_Boolean((bool)t);
                case JTokenType.String: return new GH_String((string)t);
                case JTokenType.Array when IsPoint((JArray)t): return new GH_Point(Pt(t));
            }
            var p = ((JObject)t).Properties().Single();
            var v = p.Value;
            var pts = v.Type == JTokenType.Array && v.First?.Type == JTokenType.Array ? v.Select(Pt).ToList() : null;
            switch (p.Name)
            {
                case "int": return new GH_Integer((int)v);
                case "point": return new GH_Point(Pt(v));
                case "vector": return new GH_Vector(new Vector3d((double)v[0], (double)v[1], (double)v[2]));
                case "line": return new GH_Line(new Line(pts[0], pts[1]));
                case "linecurve": return new GH_Curve(new LineCurve(pts[0], pts[1]));
                case "polyline": return new GH_Curve(new PolylineCurve(pts));
                case "nurbs": return new GH_Curve(NurbsCurve.Create(false, 1, pts));
                case "arc": return new GH_Arc(new Arc(pts[0], pts[1], pts[2]));
                case "brep": return new GH_Brep(Corners(pts));
                case "surface": return new GH_Surface(Corners(pts));
                case "mesh":
                    var mesh = new Mesh();
                    foreach (var q in v["vertices"]) mesh.Vertices.Add(Pt(q));
                    foreach (var f in v["faces"])
                    {
                        if (f.Count() == 3) mesh.Faces.AddFace((int)f[0], (int)f[1], (int)f[2]);
                        else mesh.Faces.AddFace((int)f[0], (int)f[1], (int)f[2], (int)f[3]);
                    }
                    return new GH_Mesh(mesh);
                default: throw new DefinitionException("unknown value " + t.ToString(Formatting.None));
            }
        }

        private static Brep Corners(List<Point3d> p) => p.Count == 3
            ? Brep.CreateFromCornerPoints(p[0], p[1], p[2], 0.001)
            : Brep.CreateFromCornerPoints(p[0], p[1], p[2], p[3], 0.001);

        // Every document object in order (those the plug-in added have no id), then what was added
        // to the Rhino document and the dialogs that opened.
        private static JObject Result()
        {
            var objects = new JArray();
            foreach (var obj in _doc.Objects)
            {
                var o = new JObject
                {
                    ["id"] = Ids.FirstOrDefault(x => x.Value == obj).Key, ["type"] = obj.GetType().Name,
                    ["name"] = obj.Name, ["nickName"] = obj.NickName
                };
                if (obj is IGH_Component c)
                {
                    o["message"] = c.Message;
                    o["outputs"] = new JObject(c.Params.Output.Select(p => new JProperty(p.Name, Tree(p.VolatileData))));
                }
                else
                {
                    if (obj is GH_ValueList vl) o["items"] = new JArray(vl.ListItems.Select(i => i.Name));
                    o["data"] = Tree(((IGH_Param)obj).VolatileData);
                }
                if (obj is GH_ActiveObject a)
                    o["messages"] = new JArray(a.AllRuntimeMessages.Select(m => new JObject { ["level"] = m.Key.ToString(), ["text"] = m.Value }));
                objects.Add(o);
            }
            return new JObject
            {
                ["objects"] = objects,
                ["rhino"] = new JArray(Rhino.RhinoDoc.ActiveDoc.Objects.Select(r => new JObject { ["kind"] = r.Kind, ["geometry"] = Json(r.Geometry), ["layer"] = r.Attributes.LayerIndex })),
                ["dialogs"] = DialogWatcher.Seen
            };
        }

        private static JArray Tree(IGH_Structure s) =>
            new JArray(Enumerable.Range(0, s.PathCount).Select(i => new JArray(s.get_Branch(i).Cast<IGH_Goo>().Select(Value))));

        // Goo as its plain value; a wrapped object as its JSON.
        private static JToken Value(IGH_Goo goo)
        {
            switch (goo)
            {
                case null: return JValue.CreateNull();
                case GH_Point p: return new JArray(p.Value.X, p.Value.Y, p.Value.Z);
                case GH_Vector v: return new JArray(v.Value.X, v.Value.Y, v.Value.Z);
                case GH_Line l: return new JArray(new JArray(l.Value.FromX, l.Value.FromY, l.Value.FromZ), new JArray(l.Value.ToX, l.Value.ToY, l.Value.ToZ));
                default: return Json(goo.ScriptVariable());
            }
        }

        private static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) => e.ErrorContext.Handled = true
        });

        private static JToken Json(object value)
        {
            if (value == null) return JValue.CreateNull();
            try { return JToken.FromObject(value, Serializer); }
            catch (Exception) { return value.ToString(); }
        }
    }

    internal class DefinitionException : Exception
    {
        public DefinitionException(string message) : base(message) { }
    }
}
