// Stand-in for Grasshopper's GH_Document and its solver, and for IGH_DataAccess (the iteration
// over input data that calls SolveInstance and collects its outputs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        private readonly List<IGH_DocumentObject> _objects = new List<IGH_DocumentObject>();
        private bool _solving;

        // Objects in the order they were added.
        public IList<IGH_DocumentObject> Objects => _objects.AsReadOnly();
        public string FilePath { get; set; }
        public string DisplayName => FilePath == null ? "unnamed" : Path.GetFileNameWithoutExtension(FilePath);
        // While false (the runner loading a definition) no solution runs.
        public bool Enabled { get; set; } = true;

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            if (obj is GH_DocumentObject d) d.Document = this;
            _objects.Add(obj);
            return true;
        }

        internal static GH_ActiveObject TopLevel(IGH_Param p)
        {
            var a = (GH_ActiveObject)p;
            return a.Owner ?? a;
        }

        // Expires everything (or nothing) and then solves every expired object in document order,
        // each one's sources first. An object added during the solution (a value list a component
        // creates and wires to its own input while it solves) is solved later in the same pass, so
        // that component sees the list's data from the next solution on. A call made while a
        // solution runs is ignored.
        public void NewSolution(bool expireAllObjects)
        {
            if (!Enabled || _solving) return;
            _solving = true;
            try
            {
                if (expireAllObjects)
                    foreach (var o in _objects.OfType<GH_ActiveObject>().ToList()) { o.Phase = GH_SolutionPhase.Blank; o.ClearData(); }
                for (int i = 0; i < _objects.Count; i++)
                    if (_objects[i] is GH_ActiveObject a) Solve(a);
            }
            finally { _solving = false; }
        }

        private static void Solve(GH_ActiveObject obj)
        {
            if (obj.Phase != GH_SolutionPhase.Blank) return;
            obj.Phase = GH_SolutionPhase.Computing;
            foreach (var up in obj.Upstream.ToList()) Solve(up);
            obj.ComputeData();
            obj.Phase = GH_SolutionPhase.Computed;
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetData(string name, object data);
        bool SetDataList(int index, IEnumerable data);
        bool SetDataList(string name, IEnumerable data);
    }

    // Longest-list matching: item and list inputs iterate over the branches (the last branch of a
    // shorter input repeats); within a branch, item inputs iterate over the items (the last item
    // of a shorter list repeats). Tree inputs are handed over whole. Item outputs get one item per
    // iteration at its position in the branch's output branch (a second SetData in the same
    // iteration replaces it); list outputs get one branch per iteration.
    internal class GH_StructureIterator : IGH_DataAccess
    {
        private readonly GH_Component _c;
        private readonly int _branch, _item;
        private readonly GH_Path _itemPath, _listPath;

        private GH_StructureIterator(GH_Component c, int branch, int item, int items)
        {
            _c = c; _branch = branch; _item = item;
            _itemPath = new GH_Path(branch);
            _listPath = items > 1 ? new GH_Path(branch, item) : _itemPath;
        }

        internal static void Run(GH_Component c, Action<IGH_DataAccess> solve)
        {
            var matched = c.Params.Input.Where(p => p.Access != GH_ParamAccess.tree).ToList();
            int branches = Math.Max(1, matched.Select(p => p.VolatileData.PathCount).DefaultIfEmpty(0).Max());
            for (int b = 0; b < branches; b++)
            {
                int items = Math.Max(1, matched.Where(p => p.Access == GH_ParamAccess.item)
                    .Select(p => BranchOf(p, b)?.Count ?? 0).DefaultIfEmpty(0).Max());
                for (int i = 0; i < items; i++) solve(new GH_StructureIterator(c, b, i, items));
            }
        }

        private static IList BranchOf(IGH_Param p, int b)
        {
            var data = p.VolatileData;
            return data.PathCount == 0 ? null : data.get_Branch(Math.Min(b, data.PathCount - 1));
        }

        private int Find(List<IGH_Param> ps, string name) => ps.FindIndex(p => p.Name == name);

        private bool Convert<T>(IGH_Goo goo, out T target)
        {
            if (GH_GooCast.TryConvert(goo, out target)) return true;
            _c.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid cast: " + goo.TypeName + " » " + typeof(T).Name);
            return false;
        }

        public bool GetData<T>(string name, ref T destination) => GetData(Find(_c.Params.Input, name), ref destination);
        public bool GetData<T>(int index, ref T destination)
        {
            if (index < 0 || index >= _c.Params.Input.Count) return false;
            var p = _c.Params.Input[index];
            if (p.Access != GH_ParamAccess.item) return false;
            var branch = BranchOf(p, _branch);
            if (branch == null || branch.Count == 0) return false;
            var goo = (IGH_Goo)branch[Math.Min(_item, branch.Count - 1)];
            if (goo == null || !Convert(goo, out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(Find(_c.Params.Input, name), list);
        public bool GetDataList<T>(int index, List<T> list)
        {
            if (index < 0 || index >= _c.Params.Input.Count) return false;
            var branch = BranchOf(_c.Params.Input[index], _branch);
            if (branch == null || branch.Count == 0) return false;
            foreach (IGH_Goo goo in branch)
            {
                if (goo == null) list.Add(default);
                else if (Convert(goo, out T value)) list.Add(value);
            }
            return true;
        }

        public bool GetDataTree<T>(string name, out GH_Structure<T> tree) where T : IGH_Goo => GetDataTree(Find(_c.Params.Input, name), out tree);
        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            tree = new GH_Structure<T>();
            if (index < 0 || index >= _c.Params.Input.Count) return false;
            var data = _c.Params.Input[index].VolatileData;
            if (data is GH_Structure<T> same) { tree = same; return true; }
            for (int i = 0; i < data.PathCount; i++)
            {
                var branch = tree.EnsurePath(data.Paths[i]);
                foreach (IGH_Goo goo in data.get_Branch(i))
                    branch.Add(goo != null && Convert(goo, out T value) ? value : default);
            }
            return true;
        }

        public bool SetData(string name, object data) => SetData(Find(_c.Params.Output, name), data);
        public bool SetData(int index, object data)
        {
            if (index < 0 || index >= _c.Params.Output.Count) return false;
            var p = _c.Params.Output[index];
            if (p.Access != GH_ParamAccess.item) return SetDataList(index, new[] { data });
            var target = Target(p, _itemPath);
            while (target.Count <= _item) target.Add(null);
            target[_item] = Cast(p, data);
            return true;
        }

        public bool SetDataList(string name, IEnumerable data) => SetDataList(Find(_c.Params.Output, name), data);
        public bool SetDataList(int index, IEnumerable data)
        {
            if (index < 0 || index >= _c.Params.Output.Count) return false;
            var p = _c.Params.Output[index];
            var target = Target(p, _listPath);
            target.Clear();
            if (data != null) foreach (var d in data) target.Add(Cast(p, d));
            return true;
        }

        private static IList Target(IGH_Param p, GH_Path path) => ((IGH_ParamStore)p).EnsureBranch(path);
        private static object Cast(IGH_Param p, object data) => ((IGH_ParamStore)p).CastItem(data);
    }
}
