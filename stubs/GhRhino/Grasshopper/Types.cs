// Stand-in for Grasshopper.Kernel.Types: the goo wrappers, their TypeName strings and the CastTo /
// CastFrom rules that GetData and the parameters use to convert data.
using System;
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        bool CastFrom(object source);
        bool CastTo<T>(out T target);
        IGH_Goo Duplicate();
        object ScriptVariable();
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public abstract string TypeName { get; }
        public virtual bool IsValid => m_value != null;
        /// <summary>
        /// This is a shallow copy, so a goo over a Curve, Brep or Mesh shares the same geometry
        /// object with its duplicate. Grasshopper's geometry goo copy the geometry in Duplicate, so
        /// changing one does not touch the other.
        /// </summary>
        public virtual IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();
        public virtual object ScriptVariable() => m_value;
        public override string ToString() => m_value == null ? "Null" : m_value.ToString();

        // From a raw value of type T, or from any goo that casts to T.
        public virtual bool CastFrom(object source)
        {
            if (source is T v) { m_value = v; return true; }
            var goo = source as IGH_Goo ?? GH_Convert.ToGoo(source);
            if (goo != null && goo.CastTo(out T w)) { m_value = w; return true; }
            return false;
        }

        public virtual bool CastTo<Q>(out Q target)
        {
            if (m_value is Q q) { target = q; return true; }
            target = default;
            return false;
        }

        // Helper for the value goo below: hands back x as Q.
        protected static bool Give<Q>(object x, out Q target)
        {
            target = (Q)x;
            return true;
        }
    }

    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
        public override string TypeName => "Goo";
        // Stores the source itself, goo or not.
        public override bool CastFrom(object source) { m_value = source; return true; }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
        public override string TypeName => "Text";
        public override bool CastTo<Q>(out Q target)
        {
            var t = typeof(Q);
            if (t == typeof(double) && TryDouble(m_value, out var d)) return Give(d, out target);
            if (t == typeof(int) && int.TryParse(m_value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return Give(i, out target);
            if (t == typeof(bool) && bool.TryParse(m_value, out var b)) return Give(b, out target);
            return base.CastTo(out target);
        }
        internal static bool TryDouble(string s, out double d) =>
            double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out d) ||
            double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
    }

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
        public override string TypeName => "Number";
        public override bool CastTo<Q>(out Q target)
        {
            var t = typeof(Q);
            if (t == typeof(int)) return Give(Convert.ToInt32(m_value), out target);
            if (t == typeof(string)) return Give(m_value.ToString(CultureInfo.CurrentCulture), out target);
            if (t == typeof(bool)) return Give(m_value != 0, out target);
            return base.CastTo(out target);
        }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
        public override string TypeName => "Integer";
        public override bool CastTo<Q>(out Q target)
        {
            var t = typeof(Q);
            if (t == typeof(double)) return Give((double)m_value, out target);
            if (t == typeof(string)) return Give(m_value.ToString(CultureInfo.CurrentCulture), out target);
            if (t == typeof(bool)) return Give(m_value != 0, out target);
            return base.CastTo(out target);
        }
    }

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override string TypeName => "Boolean";
        public override bool CastTo<Q>(out Q target)
        {
            var t = typeof(Q);
            if (t == typeof(string)) return Give(m_value.ToString(), out target);
            if (t == typeof(int)) return Give(m_value ? 1 : 0, out target);
            if (t == typeof(double)) return Give(m_value ? 1.0 : 0.0, out target);
            return base.CastTo(out target);
        }
    }

    public class GH_Point : GH_Goo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
        public override string TypeName => "Point";
        public override string ToString() => FormattableString.Invariant($"{{{m_value.X}, {m_value.Y}, {m_value.Z}}}");
    }

    public class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
        public override string TypeName => "Vector";
        public override string ToString() => FormattableString.Invariant($"{{{m_value.X}, {m_value.Y}, {m_value.Z}}}");
    }

    public class GH_Line : GH_Goo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line value) : base(value) { }
        public override string TypeName => "Line";
        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q) == typeof(Curve) || typeof(Q) == typeof(LineCurve)) return Give(new LineCurve(m_value), out target);
            return base.CastTo(out target);
        }
    }

    public class GH_Arc : GH_Goo<Arc>
    {
        public GH_Arc() { }
        public GH_Arc(Arc value) : base(value) { }
        public override string TypeName => "Arc";
    }

    public class GH_Curve : GH_Goo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }
        public override string TypeName => "Curve";
    }

    public class GH_Brep : GH_Goo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep value) : base(value) { }
        public override string TypeName => "Brep";
    }

    public class GH_Surface : GH_Goo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep value) : base(value) { }
        public GH_Surface(Surface surface) : base(surface?.ToBrep()) { }
        public override string TypeName => "Surface";
    }

    public class GH_Mesh : GH_Goo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }
        public override string TypeName => "Mesh";
    }
}

namespace Grasshopper.Kernel.Types
{
    // The conversion GetData and the parameters apply: the goo itself when it is a T; else the
    // goo's CastTo<T>; else, for a goo type T, a new T that casts from the goo.
    internal static class GH_GooCast
    {
        internal static bool TryConvert<T>(IGH_Goo goo, out T target)
        {
            if (goo is T t) { target = t; return true; }
            if (goo.CastTo(out target)) return true;
            var type = typeof(T);
            if (typeof(IGH_Goo).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
            {
                var fresh = (IGH_Goo)Activator.CreateInstance(type);
                if (fresh.CastFrom(goo)) { target = (T)fresh; return true; }
            }
            target = default;
            return false;
        }
    }
}
