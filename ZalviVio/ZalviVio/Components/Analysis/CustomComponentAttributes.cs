/*
 * Draws a clickable "Run Analysis" button under a Grasshopper component and starts a recompute
 * when it is clicked. Layout stores the button rectangle in the component's _buttonBounds field,
 * which Render and RespondToMouseDown then read. A click sets the shared _isRunning flag; nothing
 * here clears it.
 */
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalviVio.Components.Analysis
{
    public class CustomComponentAttributes : GH_ComponentAttributes
    {
        private readonly SkyCivAnalysis _component;

        public CustomComponentAttributes(SkyCivAnalysis component) : base(component)
        {
            _component = component;
        }

        protected override void Layout()
        {
            base.Layout();
            int buttonHeight = 20;

            Rectangle bounds = GH_Convert.ToRectangle(Bounds);
            // Computed from the bounds before they grow, so a component 120 wide with bottom 200
            // gets a 110×20 button 5 below it.
            _component._buttonBounds = new Rectangle(bounds.X + 5, bounds.Bottom + 5, bounds.Width - 10, buttonHeight);

            // Adds the 20-pixel button plus its 5-pixel gap, so the canvas treats the button area
            // as part of the component.
            Bounds = new RectangleF(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height + buttonHeight + 5);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);

            if (channel == GH_CanvasChannel.Objects)
            {
                Brush buttonBrush = Brushes.LightBlue;
                graphics.FillRectangle(buttonBrush, _component._buttonBounds);

                // The label follows the shared flag, so it reads "Running..." until the component
                // resets it.
                string buttonText = _component._isRunning ? "Running..." : "Run Analysis";
                using (Font buttonFont = new Font("Arial", 8))
                {
                    SizeF textSize = graphics.MeasureString(buttonText, buttonFont);
                    // Half the leftover width and height centres the text in the button.
                    PointF textLocation = new PointF(
                        _component._buttonBounds.X + (_component._buttonBounds.Width - textSize.Width) / 2,
                        _component._buttonBounds.Y + (_component._buttonBounds.Height - textSize.Height) / 2
                    );
                    graphics.DrawString(buttonText, buttonFont, Brushes.Black, textLocation);
                }
            }
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            Point mousePoint = Point.Round(e.CanvasLocation);
            if (e.Button == MouseButtons.Left && _component._buttonBounds.Contains(mousePoint))
            {
                // Clicks during a run are ignored, so no extra solution is queued.
                if (!_component._isRunning)
                {
                    _component._isRunning = true;
                    _component.ExpireSolution(true);
                }
                // The click is reported as handled even when ignored, so it never reaches the base
                // handler.
                return GH_ObjectResponse.Handled;
            }
            return base.RespondToMouseDown(sender, e);
        }
    }
}
