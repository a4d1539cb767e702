// Stand-in for Grasshopper.Kernel.Data: data trees (branches of goo under paths).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path : IEquatable<GH_Path>
    {
        public int[] Indices { get; }
        public GH_Path(params int[] indices) { Indices = indices.Length == 0 ? new[] { 0 } : indices; }
        public static implicit operator GH_Path(int index) => new GH_Path(index);
        public bool Equals(GH_Path other) => other != null && Indices.SequenceEqual(other.Indices);
        public override bool Equals(object obj) => Equals(obj as GH_Path);
        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);
        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }

    public interface IGH_Structure
    {
        int PathCount { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList<GH_Path> Paths { get; }
        IList get_Branch(int index);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        void Clear();
    }

    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        private readonly List<GH_Path> _paths = new List<GH_Path>();
        private readonly List<List<T>> _branches = new List<List<T>>();

        public IList<List<T>> Branches => _branches;
        public IList<GH_Path> Paths => _paths;
        public int PathCount => _paths.Count;
        public int DataCount => _branches.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;
        public List<T> get_Branch(int index) => _branches[index];
        // The branch at path, or null.
        public List<T> this[GH_Path path] => _paths.IndexOf(path) is int i && i >= 0 ? _branches[i] : null;
        public List<T> get_DataList(int index) => _branches[index];
        IList IGH_Structure.get_Branch(int index) => _branches[index];

        public void Clear() { _paths.Clear(); _branches.Clear(); }

        public List<T> EnsurePath(GH_Path path)
        {
            int i = _paths.IndexOf(path);
            if (i >= 0) return _branches[i];
            // A new path is added at the end, so Paths and get_Branch indices follow the order in
            // which paths were first used, unlike Grasshopper's GH_Structure, which keeps its
            // paths sorted.
            _paths.Add(path);
            _branches.Add(new List<T>());
            return _branches[_branches.Count - 1];
        }

        public void Append(T data) => Append(data, new GH_Path(0));
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

        public IEnumerable<T> AllData(bool skipNulls) => _branches.SelectMany(b => b).Where(x => !skipNulls || x != null);
        IEnumerable<IGH_Goo> IGH_Structure.AllData(bool skipNulls) => AllData(skipNulls).Cast<IGH_Goo>();

        public IEnumerator<T> GetEnumerator() => AllData(false).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
