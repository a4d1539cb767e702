// Stand-in for RhinoCommon's Rhino.Geometry: plain math on the few geometry types the plug-in reads
// (points, vectors, lines, polylines, 3-point arcs, planar breps from corner points, meshes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Point3d p) : this(p.X, p.Y, p.Z) { }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
        public double DistanceTo(Point3d o) => (this - o).Length;
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point3d operator *(Point3d p, double t) => new Point3d(p.X * t, p.Y * t, p.Z * t);
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);
        public override bool Equals(object obj) => obj is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Point3f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Vector3d
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Vector3d v) : this(v.X, v.Y, v.Z) { }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool Unitize()
        {
            var l = Length;
            if (l == 0) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        // Rodrigues rotation about axis (through the origin).
        public bool Rotate(double angleRadians, Vector3d axis)
        {
            if (!axis.Unitize()) return false;
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
            var k = axis; var v = this;
            var cross = CrossProduct(k, v);
            var dot = k * v;
            this = v * c + cross * s + k * (dot * (1 - c));
            return true;
        }
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator *(Vector3d v, double t) => new Vector3d(v.X * t, v.Y * t, v.Z * t);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public override string ToString() => FormattableString.Invariant($"{X},{Y},{Z}");
    }

    public struct Line
    {
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public double FromX => From.X;
        public double FromY => From.Y;
        public double FromZ => From.Z;
        public double ToX => To.X;
        public double ToY => To.Y;
        public double ToZ => To.Z;
    }

    public struct Interval
    {
        public double T0 { get; set; }
        public double T1 { get; set; }
        public Interval(double t0, double t1) { T0 = t0; T1 = t1; }
    }

    public struct Plane
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Plane(Point3d origin, Vector3d normal)
        {
            var z = normal; z.Unitize();
            // Any x axis perpendicular to the normal.
            var x = Math.Abs(z.Z) < 0.9 ? Vector3d.CrossProduct(Vector3d.ZAxis, z) : Vector3d.CrossProduct(z, Vector3d.YAxis) * -1;
            x.Unitize();
            Origin = origin; ZAxis = z; XAxis = x; YAxis = Vector3d.CrossProduct(z, x);
        }
        public Plane(Point3d origin, Point3d xPoint, Point3d yPoint)
        {
            var x = xPoint - origin; x.Unitize();
            var z = Vector3d.CrossProduct(x, yPoint - origin); z.Unitize();
            Origin = origin; XAxis = x; ZAxis = z; YAxis = Vector3d.CrossProduct(z, x);
        }
        public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
        public Point3d PointAt(double u, double v) => Origin + XAxis * u + YAxis * v;
    }

    public struct Arc
    {
        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public double Angle { get; set; }

        // Circle through the three points; the plane's x axis points at the start, the arc runs
        // from start through the interior point to the end.
        public Arc(Point3d start, Point3d interior, Point3d end)
        {
            Vector3d a = start - end, b = interior - end, n = Vector3d.CrossProduct(a, b);
            var n2 = n * n;
            var center = end + Vector3d.CrossProduct(b * (a * a) - a * (b * b), n) * (0.5 / n2);
            var x = start - center;
            Radius = x.Length;
            // The normal a x b makes start -> interior -> end run counter-clockwise.
            x.Unitize(); n.Unitize();
            var z = n;
            Plane = new Plane { Origin = center, XAxis = x, ZAxis = z, YAxis = Vector3d.CrossProduct(z, x) };
            Angle = 0;
            Angle = AngleOf(end);
        }
        private double AngleOf(Point3d p)
        {
            var v = p - Plane.Origin;
            var t = Math.Atan2(v * Plane.YAxis, v * Plane.XAxis);
            return t < 0 ? t + 2 * Math.PI : t;
        }
        public Point3d PointAt(double t) => Plane.Origin + Plane.XAxis * (Radius * Math.Cos(t)) + Plane.YAxis * (Radius * Math.Sin(t));
        public Point3d StartPoint => PointAt(0);
        public Point3d MidPoint => PointAt(Angle / 2);
        public Point3d EndPoint => PointAt(Angle);
    }

    public abstract class GeometryBase { }

    public abstract class Curve : GeometryBase
    {
        public abstract Point3d PointAtStart { get; }
        public abstract Point3d PointAtEnd { get; }
    }

    public class LineCurve : Curve
    {
        public Line Line { get; set; }
        public LineCurve(Line line) { Line = line; }
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
        public override Point3d PointAtStart => Line.From;
        public override Point3d PointAtEnd => Line.To;
    }

    public class NurbsCurve : Curve
    {
        // Clamped curve: the ends are the first and last control points.
        public List<Point3d> Points { get; } = new List<Point3d>();
        /// <summary>
        /// periodic and degree are ignored, and the stub keeps only the points. PointAtStart and
        /// PointAtEnd are the first and last point even for a periodic curve. In RhinoCommon a
        /// periodic curve is closed and its ends are not its first and last control points.
        /// </summary>
        public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
        {
            var c = new NurbsCurve();
            c.Points.AddRange(points);
            return c;
        }
        public override Point3d PointAtStart => Points[0];
        public override Point3d PointAtEnd => Points[Points.Count - 1];
    }

    public class PolylineCurve : Curve
    {
        private readonly Polyline _pl;
        public PolylineCurve(IEnumerable<Point3d> points) { _pl = new Polyline(points); }
        public Polyline ToPolyline() => new Polyline(_pl);
        public override Point3d PointAtStart => _pl[0];
        public override Point3d PointAtEnd => _pl[_pl.Count - 1];
    }

    public class Polyline : List<Point3d>
    {
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
    }

    public class Surface : GeometryBase
    {
        /// <summary>
        /// Every surface but PlaneSurface gives null here. In RhinoCommon, ToBrep on any surface
        /// gives a one-face brep.
        /// </summary>
        public virtual Brep ToBrep() => null;
    }

    public class PlaneSurface : Surface
    {
        private readonly Plane _plane;
        private readonly Interval _u, _v;
        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents) { _plane = plane; _u = xExtents; _v = yExtents; }
        public override Brep ToBrep() => Brep.CreateFromCornerPoints(_plane.PointAt(_u.T0, _v.T0), _plane.PointAt(_u.T1, _v.T0),
            _plane.PointAt(_u.T1, _v.T1), _plane.PointAt(_u.T0, _v.T1), 0);
    }

    // A brep made of one planar face from 3 or 4 corners: vertices in input order, edges
    // v0-v1, v1-v2, ..., vn-v0, one face whose edges are all of them.
    public class Brep : GeometryBase
    {
        public BrepVertexList Vertices { get; } = new BrepVertexList();
        public BrepEdgeList Edges { get; } = new BrepEdgeList();
        public BrepFaceList Faces { get; } = new BrepFaceList();

        /// <summary>
        /// tolerance is ignored, and a brep is built even from repeated or collinear corners.
        /// RhinoCommon returns null when the corners make no valid surface.
        /// </summary>
        public static Brep CreateFromCornerPoints(Point3d a, Point3d b, Point3d c, double tolerance) => FromCorners(a, b, c);
        public static Brep CreateFromCornerPoints(Point3d a, Point3d b, Point3d c, Point3d d, double tolerance) => FromCorners(a, b, c, d);
        private static Brep FromCorners(params Point3d[] pts)
        {
            var brep = new Brep();
            foreach (var p in pts) brep.Vertices.Add(new BrepVertex(p));
            for (int i = 0; i < pts.Length; i++) brep.Edges.Add(new BrepEdge(pts[i], pts[(i + 1) % pts.Length]));
            brep.Faces.Add(new BrepFace(Enumerable.Range(0, pts.Length).ToArray()));
            return brep;
        }
        // Display only in the plug-in; no planar-region solver here.
        public static Brep[] CreatePlanarBreps(Curve inputLoop) => null;
        /// <summary>
        /// This gives null for every loop, including a closed planar curve that RhinoCommon would
        /// turn into a planar brep.
        /// </summary>
        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => null;
    }

    public class BrepVertex
    {
        public BrepVertex(Point3d location) { Location = location; }
        public Point3d Location { get; }
    }

    public class BrepEdge : LineCurve
    {
        public BrepEdge(Point3d from, Point3d to) : base(from, to) { }
    }

    public class BrepFace
    {
        private readonly int[] _edges;
        public BrepFace(int[] edges) { _edges = edges; }
        public int[] AdjacentEdges() => (int[])_edges.Clone();
    }

    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsTriangle => C == D;
        public bool IsQuad => C != D;
    }

    public class Mesh : GeometryBase
    {
        public MeshVertexList Vertices { get; } = new MeshVertexList();
        public MeshFaceList Faces { get; } = new MeshFaceList();
    }
}

namespace Rhino.Geometry.Collections
{
    public class ListBase<T> : IEnumerable<T>
    {
        protected readonly List<T> Items = new List<T>();
        public int Count => Items.Count;
        public T this[int index] => Items[index];
        internal void Add(T item) => Items.Add(item);
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepVertexList : ListBase<BrepVertex> { }
    public class BrepEdgeList : ListBase<BrepEdge> { }
    public class BrepFaceList : ListBase<BrepFace> { }

    // Vertices are kept as floats, as Rhino does.
    public class MeshVertexList : ListBase<Point3f>
    {
        public int Add(Point3d p) { Items.Add(new Point3f((float)p.X, (float)p.Y, (float)p.Z)); return Items.Count - 1; }
    }

    public class MeshFaceList : ListBase<MeshFace>
    {
        public int AddFace(int a, int b, int c) { Items.Add(new MeshFace(a, b, c)); return Items.Count - 1; }
        public int AddFace(int a, int b, int c, int d) { Items.Add(new MeshFace(a, b, c, d)); return Items.Count - 1; }
    }
}
