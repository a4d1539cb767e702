// Stand-in for RhinoCommon's document side (Rhino, Rhino.DocObjects, Rhino.Commands, Rhino.UI,
// Rhino.Render, Rhino.Display, Rhino.Runtime, Rhino.Collections): the active document records what
// is added to it; views, viewports and the UI thread do nothing beyond what callers read back.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();
        public ObjectTable Objects { get; } = new ObjectTable();
        public LayerTable Layers { get; } = new LayerTable();
        public ViewTable Views { get; } = new ViewTable();
    }

    public static class RhinoApp
    {
        // Runs the delegate at once, on the calling thread.
        public static void InvokeOnUiThread(Delegate method, params object[] args) => method.DynamicInvoke(args);
    }

    public static class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321e+308;
        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectColorSource { ColorFromLayer, ColorFromObject, ColorFromMaterial, ColorFromParent }

    public class ObjectAttributes
    {
        public int LayerIndex { get; set; }
        public ObjectColorSource ColorSource { get; set; }
        public Color ObjectColor { get; set; }
    }

    public class Layer
    {
        public string Name { get; set; }
        public Color Color { get; set; }
        public int Index { get; internal set; } = -1;
    }

    // One added object: what kind of call added it, its geometry and its attributes.
    public class RhinoObject
    {
        public Guid Id { get; internal set; }
        public string Kind { get; internal set; }
        public object Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; internal set; }
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : List<RhinoObject>
    {
        private Guid Record(string kind, object geometry, ObjectAttributes attributes)
        {
            var id = Guid.NewGuid();
            Add(new RhinoObject { Id = id, Kind = kind, Geometry = geometry, Attributes = attributes ?? new ObjectAttributes() });
            return id;
        }
        public Guid AddPoint(Point3d point) => Record("Point", point, null);
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Record("Point", point, attributes);
        public Guid AddLine(Point3d from, Point3d to, ObjectAttributes attributes) => Record("Line", new Line(from, to), attributes);
        public Guid AddLine(Line line, ObjectAttributes attributes) => Record("Line", line, attributes);
        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => Record("Polyline", new Polyline(points), attributes);
        public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Record("Brep", brep, attributes);
        /// <summary>
        /// Only the string is recorded. The plane, height, font, bold and italic are dropped, while
        /// Rhino adds a text entity placed and styled by them.
        /// </summary>
        public Guid AddText(string text, Plane plane, double height, string font, bool bold, bool italic, ObjectAttributes attributes) =>
            Record("Text", text, attributes);
        public Guid Add(GeometryBase geometry) => Record(geometry.GetType().Name, geometry, null);
        public RhinoObject[] FindByLayer(string layerName)
        {
            var layer = RhinoDoc.ActiveDoc.Layers.FindName(layerName);
            return layer == null ? new RhinoObject[0] : this.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
        }
        public bool Delete(RhinoObject obj) => Remove(obj);
        public bool Delete(Guid objectId, bool quiet) => RemoveAll(o => o.Id == objectId) > 0;
    }

    // As in Rhino, Add copies the layer into the table: the layer handed in keeps Index -1, and the
    // returned index (or the table's copy) is the one to use.
    public class LayerTable : List<Layer>
    {
        public Layer FindName(string name) => this.FirstOrDefault(l => l.Name == name);
        /// <summary>
        /// Names are not checked, so a name already in the table adds a second layer. Rhino's Add
        /// returns -1 for a duplicate name.
        /// </summary>
        public new int Add(Layer layer)
        {
            base.Add(new Layer { Name = layer.Name, Color = layer.Color, Index = Count });
            return Count - 1;
        }
    }

    public class ViewTable
    {
        public RhinoView ActiveView { get; } = new RhinoView();
        public void Redraw() { }
    }
}

namespace Rhino.Display
{
    public class RhinoView
    {
        public RhinoViewport ActiveViewport { get; } = new RhinoViewport();
    }

    public class RhinoViewport
    {
        /// <summary>
        /// The world XY plane is always returned, whereas Rhino gives the viewport's own
        /// construction plane.
        /// </summary>
        public Plane ConstructionPlane() => Plane.WorldXY;
    }
}

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure }
}

namespace Rhino.UI
{
    public enum PanelType { PerDoc, System }
}

namespace Rhino.Render
{
    public class RenderMaterial { }
}

namespace Rhino.Runtime
{
    public class HostUtils { }
}

namespace Rhino.Collections
{
    public class Point3dList : List<Point3d> { }
}
