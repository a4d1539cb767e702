// Stand-in for Grasshopper's canvas side (object attributes, Grasshopper.GUI, Grasshopper.GUI.Canvas)
// and for the namespaces the plug-in only names (Grasshopper.Documentation,
// Grasshopper.Kernel.Expressions, Grasshopper.Plugin). Nothing is drawn; layout gives each object
// a plain box at its pivot so that attributes can place their buttons.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Gives each object's attributes a pivot, bounds, a selected flag and a fixed-size layout,
    /// with an empty Render and mouse-down handling that returns Ignore; the rest are enums, empty
    /// classes and no-op helpers.
    /// </summary>
    public interface IGH_Attributes
    {
        PointF Pivot { get; set; }
        RectangleF Bounds { get; set; }
        bool Selected { get; set; }
        void PerformLayout();
        GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e);
    }

    public abstract class GH_Attributes<T> : IGH_Attributes where T : IGH_DocumentObject
    {
        protected GH_Attributes(T owner) { Owner = owner; }
        public T Owner { get; }
        public PointF Pivot { get; set; }
        public RectangleF Bounds { get; set; }
        public bool Selected { get; set; }

        public void PerformLayout() => Layout();
        protected virtual void Layout() => Bounds = new RectangleF(Pivot.X, Pivot.Y, 120, 20);
        protected virtual void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel) { }
        public virtual GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e) => GH_ObjectResponse.Ignore;
    }
}

namespace Grasshopper.Kernel.Attributes
{
    // A 120-wide box at the pivot, 20 high per row of parameters.
    public class GH_ComponentAttributes : GH_Attributes<IGH_Component>
    {
        public GH_ComponentAttributes(IGH_Component owner) : base(owner) { }
        protected override void Layout()
        {
            int rows = Math.Max(1, Math.Max(Owner.Params.Input.Count, Owner.Params.Output.Count));
            Bounds = new RectangleF(Pivot.X, Pivot.Y, 120, rows * 20);
        }
    }

    public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
    {
        public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
    }
}

namespace Grasshopper.GUI
{
    public class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(MouseButtons button, PointF canvasLocation) { Button = button; CanvasLocation = canvasLocation; }
        public MouseButtons Button { get; }
        public PointF CanvasLocation { get; }
    }

    public static class GH_WindowsFormUtil
    {
        /// <summary>
        /// The body is empty, so the form is not moved, unlike Grasshopper, which places the form
        /// at the cursor.
        /// </summary>
        public static void CenterFormOnCursor(Form form, bool limitToScreen) { }
    }
}

namespace Grasshopper.GUI.Canvas
{
    public enum GH_ObjectResponse { Ignore, Capture, Release, Handled }
    public enum GH_CanvasChannel { First, Groups, Wires, Objects, Overlay, Last }
    public enum GH_Palette { Normal, Hidden, Locked, Warning, Error, White, Grey, Black, Pink, Blue, Brown, Transparent, Red }

    public class GH_Canvas { }

    public class GH_Capsule : IDisposable
    {
        /// <summary>
        /// Every argument is ignored and the returned capsule's Render draws nothing, whereas
        /// Grasshopper's capsule draws the text box in the given palette.
        /// </summary>
        public static GH_Capsule CreateTextCapsule(Rectangle box, Rectangle textbox, GH_Palette palette, string text, int radius, int highlight) => new GH_Capsule();
        public void Render(Graphics graphics, bool selected, bool locked, bool hidden) { }
        public void Dispose() { }
    }
}

namespace Grasshopper.Documentation
{
    public interface IGH_Content { }

    public class GH_List
    {
        public List<IGH_Content> Items { get; } = new List<IGH_Content>();
    }
}

namespace Grasshopper.Kernel.Expressions
{
    public class GH_ExpressionParser { }
}

namespace Grasshopper.Plugin
{
    public class GH_RhinoScriptInterface { }
}
