// Stand-in for Grasshopper's parameters (Grasshopper.Kernel.IGH_Param, GH_Param<T>,
// GH_PersistentParam<T>, Grasshopper.Kernel.Parameters, and the value list and panel of
// Grasshopper.Kernel.Special): wires, data collection from sources or persistent data, and
// conversion of incoming data to the parameter's type.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        Type Type { get; }
    }

    // What the iterator needs of an output, whatever its goo type.
    internal interface IGH_ParamStore
    {
        System.Collections.IList EnsureBranch(GH_Path path);
        IGH_Goo CastItem(object data);
    }

    public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_ParamStore where T : class, IGH_Goo
    {
        protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subCategory) { Access = access; }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public IList<IGH_Param> Recipients { get; } = new List<IGH_Param>();
        public GH_Structure<T> VolatileData { get; } = new GH_Structure<T>();
        IGH_Structure IGH_Param.VolatileData => VolatileData;
        public int VolatileDataCount => VolatileData.DataCount;
        public Type Type => typeof(T);
        /// <summary>
        /// Every parameter here reports Guid.Empty, unlike Grasshopper, where each parameter class
        /// has its own fixed component GUID.
        /// </summary>
        public override Guid ComponentGuid => Guid.Empty;

        public override void CreateAttributes() => m_attributes = new GH_FloatingParamAttributes(this);
        public override GH_Document OnPingDocument() => Owner?.OnPingDocument() ?? Document;

        public void AddSource(IGH_Param source)
        {
            Sources.Add(source);
            source.Recipients.Add(this);
        }
        public void RemoveSource(IGH_Param source)
        {
            Sources.Remove(source);
            source.Recipients.Remove(this);
        }
        public void RemoveAllSources()
        {
            foreach (var s in Sources.ToList()) RemoveSource(s);
        }

        public override void ClearData()
        {
            base.ClearData();
            VolatileData.Clear();
        }

        // From the sources (merged by path, each item converted to T) or, with no source, from
        // the parameter's own data.
        public override void CollectData()
        {
            VolatileData.Clear();
            if (Sources.Count == 0) { CollectOwnData(); return; }
            // Incoming items are only cast. No flatten, graft, reverse or simplify is applied
            // after collecting, unlike a Grasshopper parameter, which applies these data mappings.
            foreach (var source in Sources)
            {
                var data = source.VolatileData;
                for (int i = 0; i < data.PathCount; i++)
                {
                    var branch = VolatileData.EnsurePath(data.Paths[i]);
                    foreach (IGH_Goo goo in data.get_Branch(i)) branch.Add(Cast(goo));
                }
            }
        }
        protected virtual void CollectOwnData() { }
        public override void ComputeData() => CollectData();

        // Converts a value to T; a failure is reported on the owning object and gives null.
        internal T Cast(object data)
        {
            var goo = GH_Convert.ToGoo(data);
            if (goo == null) return null;
            if (GH_GooCast.TryConvert(goo, out T t)) return t;
            var to = typeof(T).IsInterface ? "Goo" : ((IGH_Goo)Activator.CreateInstance(typeof(T))).TypeName;
            (Owner ?? this).AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Data conversion failed from " + goo.TypeName + " to " + to);
            return null;
        }

        System.Collections.IList IGH_ParamStore.EnsureBranch(GH_Path path) => VolatileData.EnsurePath(path);
        IGH_Goo IGH_ParamStore.CastItem(object data) => Cast(data);

        internal override IEnumerable<GH_ActiveObject> Upstream => Sources.Select(GH_Document.TopLevel);
        internal override IEnumerable<GH_ActiveObject> Downstream => Recipients.Select(GH_Document.TopLevel);
        internal override void ExpireDownStream()
        {
            if (Owner != null) Owner.ExpireDownStream();
            else base.ExpireDownStream();
        }
    }

    public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory, GH_ParamAccess.item) { }

        public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();

        public void SetPersistentData(params object[] values)
        {
            PersistentData.Clear();
            foreach (var v in values)
            {
                var t = Cast(v);
                if (t != null) PersistentData.Append(t);
            }
        }

        public void SetPersistentData(IGH_Structure data)
        {
            PersistentData.Clear();
            for (int i = 0; i < data.PathCount; i++)
            {
                var branch = PersistentData.EnsurePath(data.Paths[i]);
                foreach (var v in data.get_Branch(i)) branch.Add(Cast(v));
            }
        }

        protected override void CollectOwnData()
        {
            for (int i = 0; i < PersistentData.PathCount; i++)
                VolatileData.AppendRange(PersistentData.get_Branch(i), PersistentData.Paths[i]);
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public class Param_GenericObject : GH_PersistentParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Generic Data", "Generic", "Contains a collection of generic data", "Params", "Primitive") { }
    }

    public class Param_String : GH_PersistentParam<GH_String>
    {
        public Param_String() : base("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive") { }
    }

    public class Param_Number : GH_PersistentParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of floating point numbers", "Params", "Primitive") { }
    }

    public class Param_Boolean : GH_PersistentParam<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Bool", "Contains a collection of boolean values", "Params", "Primitive") { }
    }

    public class Param_Point : GH_PersistentParam<GH_Point>
    {
        public Param_Point() : base("Point", "Pt", "Contains a collection of three-dimensional points", "Params", "Geometry") { }
    }

    public class Param_Vector : GH_PersistentParam<GH_Vector>
    {
        public Param_Vector() : base("Vector", "Vec", "Contains a collection of three-dimensional vectors", "Params", "Geometry") { }
    }
}

namespace Grasshopper.Kernel.Special
{
    public enum GH_ValueListMode { CheckList, DropDown, Sequence, Cycle }

    public class GH_ValueListItem
    {
        public GH_ValueListItem(string name, string expression) { Name = name; Expression = expression; }
        public string Name { get; set; }
        public string Expression { get; set; }
        public bool Selected { get; set; }
    }

    // Its data is the selected item (the first one when none is selected) as text: the item's
    // name. (The plug-in's expressions are all the quoted name.)
    public class GH_ValueList : GH_Param<IGH_Goo>
    {
        public GH_ValueList() : base("Value List", "List", "Provides a list of preset values to choose from", "Params", "Input", GH_ParamAccess.item) { }
        public List<GH_ValueListItem> ListItems { get; } = new List<GH_ValueListItem>();
        public GH_ValueListMode ListMode { get; set; } = GH_ValueListMode.DropDown;
        public GH_ValueListItem FirstSelectedItem => ListItems.FirstOrDefault(i => i.Selected) ?? ListItems.FirstOrDefault();
        public void SelectItem(int index)
        {
            for (int i = 0; i < ListItems.Count; i++) ListItems[i].Selected = i == index;
        }
        protected override void CollectOwnData()
        {
            // Expression is never read, and at most one item is output even in CheckList mode.
            // Grasshopper evaluates the selected item's expression, and in CheckList mode it
            // outputs every checked item.
            var item = FirstSelectedItem;
            if (item != null) VolatileData.Append(new GH_String(item.Name));
        }
    }

    // Shows what its sources send (kept as they are), or its own text when it has no source.
    public class GH_Panel : GH_Param<IGH_Goo>
    {
        public GH_Panel() : base("Panel", "Panel", "A panel for custom notes and text values", "Params", "Input", GH_ParamAccess.item) { }
        public string UserText { get; set; }
        protected override void CollectOwnData()
        {
            if (UserText != null) VolatileData.Append(new GH_String(UserText));
        }
    }
}
