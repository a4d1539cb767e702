// Stand-in for Grasshopper.Kernel: document objects, components, their parameter managers, runtime
// messages, menus and the plug-in description. Solving lives in Document.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Models Grasshopper's kernel objects just far enough for components to register parameters,
    /// solve and expire. A component's constructor registers its inputs and outputs through the two
    /// managers, which also set each parameter's owner, so ownership and the parameter server exist
    /// before any solve. ComputeData clears the outputs and collects the inputs. It stops with a
    /// warning when a required input is empty; otherwise it hands SolveInstance to
    /// GH_StructureIterator. Upstream and Downstream follow parameter wires to each owning
    /// component, and expiry and solution ordering both use them.
    /// </summary>
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }
    public enum GH_ParameterSide { Input, Output }
    public enum GH_SolutionPhase { Blank, Computing, Computed }

    [Flags]
    public enum GH_Exposure
    {
        hidden = 0, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32,
        senary = 64, septenary = 128, obscure = 65536
    }

    public interface IGH_InstanceDescription
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
    }

    public interface IGH_DocumentObject : IGH_InstanceDescription
    {
        IGH_Attributes Attributes { get; set; }
        Guid ComponentGuid { get; }
        GH_Exposure Exposure { get; }
        void CreateAttributes();
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        bool AppendMenuItems(ToolStripDropDown menu);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        void ClearData();
        void CollectData();
        void ComputeData();
    }

    public interface IGH_Component : IGH_ActiveObject
    {
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
    }

    public interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }

    public abstract class GH_InstanceDescription : IGH_InstanceDescription
    {
        protected GH_InstanceDescription() { }
        protected GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; internal set; } = Guid.NewGuid();
    }

    public abstract class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        protected IGH_Attributes m_attributes;
        internal GH_Document Document;

        protected GH_DocumentObject() { }
        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        // Created on first use, as Grasshopper does.
        public IGH_Attributes Attributes
        {
            get { if (m_attributes == null) CreateAttributes(); return m_attributes; }
            set => m_attributes = value;
        }
        public abstract void CreateAttributes();
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public virtual GH_Document OnPingDocument() => Document;

        // Expires this object and everything downstream; with recompute, starts a solution.
        public virtual void ExpireSolution(bool recompute)
        {
            ExpireDownStream();
            if (recompute) OnPingDocument()?.NewSolution(false);
        }
        internal virtual void ExpireDownStream() { }

        /// <summary>
        /// Nothing is written or read here and true is returned, unlike Grasshopper, whose base
        /// stores and restores the object's name and identifiers.
        /// </summary>
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;

        // The context menu: only the object's own items (the host's standard items are left out).
        public bool AppendMenuItems(ToolStripDropDown menu)
        {
            AppendAdditionalMenuItems(menu);
            return true;
        }
        protected virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) => Menu_AppendItem(menu, text, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) => Menu_AppendItem(menu, text, click, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) => Menu_AppendItem(menu, text, click, enabled, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text, null, click) { Enabled = enabled, Checked = @checked };
            menu?.Items.Add(item);
            return item;
        }
    }

    public abstract class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> _messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject() { }
        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public bool Locked { get; set; }
        public GH_SolutionPhase Phase { get; set; }
        // The component a parameter belongs to (null for a free parameter or a component).
        internal GH_ActiveObject Owner;

        // A message is kept once, however often it is added.
        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            var m = new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text);
            if (!_messages.Contains(m)) _messages.Add(m);
        }
        // All messages in the order they were added (for the runner).
        public IList<KeyValuePair<GH_RuntimeMessageLevel, string>> AllRuntimeMessages => _messages.ToList();

        public virtual void ClearData() => _messages.Clear();
        public abstract void CollectData();
        public abstract void ComputeData();

        // The objects whose data this one reads, and those that read this one's data.
        internal abstract IEnumerable<GH_ActiveObject> Upstream { get; }
        internal abstract IEnumerable<GH_ActiveObject> Downstream { get; }

        internal override void ExpireDownStream()
        {
            Phase = GH_SolutionPhase.Blank;
            ClearData();
            foreach (var d in Downstream.Distinct().ToList()) d.ExpireSolution(false);
        }
    }

    public abstract class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component() { Params = new GH_ComponentParamServer(this); RegisterParams(); }
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterParams();
        }
        private void RegisterParams()
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }

        public override void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);

        // Restores each output's name and saved data from the chunk "param_output" + index, as the
        // host's own Read does for a saved file.
        public override bool Read(GH_IReader reader)
        {
            for (int i = 0; i < Params.Output.Count; i++)
            {
                var chunk = reader.FindChunk("param_output" + i);
                if (chunk == null) continue;
                Params.Output[i].Name = Params.Output[i].NickName = chunk.GetString("Name");
                if (chunk.ItemExists("Data")) (Params.Output[i] as Param_GenericObject)?.SetPersistentData(chunk.GetString("Data"));
            }
            return true;
        }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }

        protected override void AppendAdditionalMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params) p.ClearData();
        }

        public override void CollectData()
        {
            foreach (var p in Params.Input) p.CollectData();
        }

        // Collects the inputs; a required input without data stops the solve with a warning;
        // otherwise SolveInstance runs once per iteration (see GH_StructureIterator).
        public override void ComputeData()
        {
            foreach (var p in Params.Output) p.ClearData();
            CollectData();
            bool missing = false;
            foreach (var p in Params.Input.Where(p => !p.Optional && p.VolatileDataCount == 0))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Input parameter " + p.NickName + " failed to collect data");
                missing = true;
            }
            if (missing) return;
            BeforeSolveInstance();
            try
            {
                GH_StructureIterator.Run(this, SolveInstance);
            }
            catch (Exception ex)
            {
                // Besides the runtime error, the full exception is also printed to standard error,
                // which Grasshopper does not do.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + ex.Message);
                Console.Error.WriteLine("[solution exception] " + Name + ": " + ex);
            }
            AfterSolveInstance();
        }

        internal override IEnumerable<GH_ActiveObject> Upstream => Params.Input.SelectMany(p => p.Sources).Select(GH_Document.TopLevel);
        internal override IEnumerable<GH_ActiveObject> Downstream => Params.Output.SelectMany(p => p.Recipients).Select(GH_Document.TopLevel);

        public class GH_InputParamManager
        {
            private readonly GH_Component _owner;
            internal GH_InputParamManager(GH_Component owner) { _owner = owner; }
            public IGH_Param this[int index] => _owner.Params.Input[index];

            private int Add(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access)
            {
                p.Name = name; p.NickName = nickname; p.Description = description; p.Access = access;
                _owner.Params.RegisterInputParam(p);
                return _owner.Params.Input.Count - 1;
            }
            private int Add<T>(GH_PersistentParam<T> p, string name, string nickname, string description, GH_ParamAccess access, object[] defaults) where T : class, IGH_Goo
            {
                p.SetPersistentData(defaults);
                return Add(p, name, nickname, description, access);
            }

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_GenericObject(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_String(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) =>
                Add(new Param_String(), name, nickname, description, access, new object[] { @default });
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Number(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) =>
                Add(new Param_Number(), name, nickname, description, access, new object[] { @default });
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Boolean(), name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) =>
                Add(new Param_Boolean(), name, nickname, description, access, new object[] { @default });
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Point(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Vector(), name, nickname, description, access);
        }

        public class GH_OutputParamManager
        {
            private readonly GH_Component _owner;
            internal GH_OutputParamManager(GH_Component owner) { _owner = owner; }
            public IGH_Param this[int index] => _owner.Params.Output[index];

            private int Add(IGH_Param p, string name, string nickname, string description, GH_ParamAccess access)
            {
                p.Name = name; p.NickName = nickname; p.Description = description; p.Access = access;
                _owner.Params.RegisterOutputParam(p);
                return _owner.Params.Output.Count - 1;
            }
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_GenericObject(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_String(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Number(), name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Point(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Vector(), name, nickname, description, access);
        }
    }

    public class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        private readonly IGH_Component _owner;
        internal GH_ComponentParamServer(IGH_Component owner) { _owner = owner; }

        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        private void Own(IGH_Param p) { if (p is GH_ActiveObject a) a.Owner = (GH_ActiveObject)_owner; }

        // An index past the end appends.
        public bool RegisterInputParam(IGH_Param p) => RegisterInputParam(p, Input.Count);
        public bool RegisterInputParam(IGH_Param p, int index) { Own(p); Input.Insert(Math.Min(index, Input.Count), p); return true; }
        public bool RegisterOutputParam(IGH_Param p) => RegisterOutputParam(p, Output.Count);
        public bool RegisterOutputParam(IGH_Param p, int index) { Own(p); Output.Insert(Math.Min(index, Output.Count), p); return true; }

        public bool UnregisterInputParameter(IGH_Param p)
        {
            p.RemoveAllSources();
            return Input.Remove(p);
        }
        /// <summary>
        /// The body is empty, so no change is announced, whereas Grasshopper's version notifies
        /// listeners that the parameter layout changed.
        /// </summary>
        public void OnParametersChanged() { }

        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
    }

    public static class GH_Convert
    {
        public static Rectangle ToRectangle(RectangleF rec) => Rectangle.Round(rec);

        // A plain value as goo; anything without a goo type is wrapped, keeping the reference.
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo g: return g;
                case string s: return new GH_String(s);
                case double d: return new GH_Number(d);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case Rhino.Geometry.Point3d p: return new GH_Point(p);
                case Rhino.Geometry.Vector3d v: return new GH_Vector(v);
                case Rhino.Geometry.Line l: return new GH_Line(l);
                case Rhino.Geometry.Arc a: return new GH_Arc(a);
                case Rhino.Geometry.Curve c: return new GH_Curve(c);
                case Rhino.Geometry.Brep br: return new GH_Brep(br);
                case Rhino.Geometry.Mesh m: return new GH_Mesh(m);
                default: return new GH_ObjectWrapper(data);
            }
        }
    }

    public class GH_DocFilePathEventArgs : EventArgs { }
}
