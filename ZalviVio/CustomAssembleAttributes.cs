/*
 * Draws ten add and remove buttons beneath a Grasshopper component and uses them to grow or shrink
 * its inputs for plates, beams, supports, point loads and distributed loads. Layout enlarges the
 * component box and stores one rectangle per button. Render paints those same rectangles and
 * RespondToMouseDown hit-tests them, so Layout has to run first. Each add button registers an
 * optional generic input, named from a count of the inputs whose name contains the group word.
 * Each remove button unregisters the last such input. Every change notifies the owner's parameter
 * list and expires its solution.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;


public class CustomAssembleAttributes : GH_ComponentAttributes
{
    public CustomAssembleAttributes(GH_Component owner) : base(owner) { }


    /// <summary>
    /// Computes the enlarged box and five rows of paired buttons, with add on the left and remove
    /// on the right. With a 120-pixel-wide body, ButtonWidth = 120/3 + 20 = 60. Each add button
    /// then spans Left+2..Left+62, and Inflate(-2,-2) shrinks it to Left+4..Left+60 and 18 pixels
    /// tall.
    /// </summary>
    protected override void Layout()
    {
        // The base layout sizes the body and parameter grips first, and the extra height below is
        // added on top of that result.
        base.Layout();

        Rectangle buttonBounds = GH_Convert.ToRectangle(Bounds);
        // The 142 extra pixels hold the button rows, which take up the bottom 102 pixels. That
        // leaves a 40-pixel band between the old bottom edge and the first row.
        buttonBounds.Height += 142;
        //Width of button
        var ButtonWidth = buttonBounds.Width / 3 + 20;

        //Plate button Bounds
        var PlateAddButtonBounds = buttonBounds;
        // All Y offsets are measured up from the enlarged bottom, 20 pixels apart (102, 82, 62,
        // 42, 22). Because the 22-pixel rows are shrunk to 18 by Inflate, neighbouring rows end up
        // with a 2-pixel gap between them.
        PlateAddButtonBounds.X = buttonBounds.Left + 2;
        PlateAddButtonBounds.Y = buttonBounds.Bottom - 102;
        PlateAddButtonBounds.Width = ButtonWidth;
        PlateAddButtonBounds.Height = 22;
        // Negative Inflate moves X and Y in by 2 and reduces Width and Height by 4, leaving a
        // 2-pixel margin on every side.
        PlateAddButtonBounds.Inflate(-2, -2);

        var PlateMinusButtonBounds = buttonBounds;
        // The remove button starts at the add button's already-inflated right edge. In the
        // 120-pixel example it begins at Left+60 and after inflation covers Left+62..Left+118.
        PlateMinusButtonBounds.X = PlateAddButtonBounds.Right;
        PlateMinusButtonBounds.Y = buttonBounds.Bottom-102;
        PlateMinusButtonBounds.Width = ButtonWidth;
        PlateMinusButtonBounds.Height = 22;
        PlateMinusButtonBounds.Inflate(-2, -2);


        //Beam button Bounds
        var BeamAddButtonBounds = buttonBounds;
        BeamAddButtonBounds.X = buttonBounds.Left + 2;
        BeamAddButtonBounds.Y = buttonBounds.Bottom - 82;
        BeamAddButtonBounds.Width = ButtonWidth;
        BeamAddButtonBounds.Height = 22;
        BeamAddButtonBounds.Inflate(-2, -2);

        var BeamMinusButtonBounds = buttonBounds;
        BeamMinusButtonBounds.X = BeamAddButtonBounds.Right;
        BeamMinusButtonBounds.Y = buttonBounds.Bottom - 82;
        BeamMinusButtonBounds.Width = ButtonWidth;
        BeamMinusButtonBounds.Height = 22;
        BeamMinusButtonBounds.Inflate(-2, -2);


        //Support button Bounds
        var SupportAddButtonBounds = buttonBounds;
        SupportAddButtonBounds.X = buttonBounds.Left + 2;
        SupportAddButtonBounds.Y = buttonBounds.Bottom - 62;
        SupportAddButtonBounds.Width = ButtonWidth;
        SupportAddButtonBounds.Height = 22;
        SupportAddButtonBounds.Inflate(-2, -2);

        var SupportMinusButtonBounds = buttonBounds;
        // Takes the column start from the beam add button's right edge. Every add button has the
        // same X and width, so this equals the plate value and the remove column stays aligned.
        SupportMinusButtonBounds.X = BeamAddButtonBounds.Right;
        SupportMinusButtonBounds.Y = buttonBounds.Bottom - 62;
        SupportMinusButtonBounds.Width = ButtonWidth;
        SupportMinusButtonBounds.Height = 22;
        SupportMinusButtonBounds.Inflate(-2, -2);


        //Nodal Load button Bounds
        var NodalLoadAddButtonBounds = buttonBounds;
        NodalLoadAddButtonBounds.X = buttonBounds.Left + 2;
        NodalLoadAddButtonBounds.Y = buttonBounds.Bottom - 42;
        NodalLoadAddButtonBounds.Width = ButtonWidth;
        NodalLoadAddButtonBounds.Height = 22;
        NodalLoadAddButtonBounds.Inflate(-2, -2);

        var NodalLoadMinusButtonBounds = buttonBounds;
        NodalLoadMinusButtonBounds.X = BeamAddButtonBounds.Right;
        NodalLoadMinusButtonBounds.Y = buttonBounds.Bottom - 42;
        NodalLoadMinusButtonBounds.Width = ButtonWidth;
        NodalLoadMinusButtonBounds.Height = 22;
        NodalLoadMinusButtonBounds.Inflate(-2, -2);


        //Dist Load button Bounds
        var DistLoadAddButtonBounds = buttonBounds;
        DistLoadAddButtonBounds.X = buttonBounds.Left + 2;
        DistLoadAddButtonBounds.Y = buttonBounds.Bottom - 22;
        DistLoadAddButtonBounds.Width = ButtonWidth;
        DistLoadAddButtonBounds.Height = 22;
        DistLoadAddButtonBounds.Inflate(-2, -2);

        var DistLoadMinusButtonBounds = buttonBounds;
        DistLoadMinusButtonBounds.X = BeamAddButtonBounds.Right;
        DistLoadMinusButtonBounds.Y = buttonBounds.Bottom - 22;
        DistLoadMinusButtonBounds.Width = ButtonWidth;
        DistLoadMinusButtonBounds.Height = 22;
        DistLoadMinusButtonBounds.Inflate(-2, -2);

        // Bounds is replaced with the enlarged rectangle so the canvas draws and hit-tests the
        // taller box. The button rectangles are kept for Render and RespondToMouseDown, which rely
        // on this pass having run.
        Bounds = buttonBounds;
        PlateAddBounds = PlateAddButtonBounds;
        PlateMinusBounds = PlateMinusButtonBounds;
        BeamAddBounds = BeamAddButtonBounds;
        BeamMinusBounds = BeamMinusButtonBounds;
        SupportAddBounds = SupportAddButtonBounds;
        SupportMinusBounds = SupportMinusButtonBounds;
        NodalAddBounds = NodalLoadAddButtonBounds;
        NodalMinusBounds = NodalLoadMinusButtonBounds;
        DistAddBounds = DistLoadAddButtonBounds;
        DistMinusBounds = DistLoadMinusButtonBounds;

    }

    /// <summary>
    /// Button rectangles in canvas coordinates, rewritten on every Layout pass; until the first
    /// Layout they are empty, all-zero rectangles.
    /// </summary>
    private Rectangle PlateAddBounds { get; set; }
    private Rectangle PlateMinusBounds { get; set; }


    private Rectangle BeamAddBounds { get; set; }
    private Rectangle BeamMinusBounds { get; set; }

    private Rectangle SupportAddBounds { get; set; }
    private Rectangle SupportMinusBounds { get; set; }


    private Rectangle NodalAddBounds { get; set; }
    private Rectangle NodalMinusBounds { get; set; }

    private Rectangle DistAddBounds { get; set; }
    private Rectangle DistMinusBounds { get; set; }


    /// <summary>
    /// Draws the base component, then, on the Objects channel only, paints each button as a text
    /// capsule, blue for add and red for remove. Each capsule is created, rendered with the
    /// component's selected and locked state, and disposed in the same block, so nothing is kept
    /// between frames.
    /// </summary>
    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
        base.Render(canvas, graphics, channel);

        // Custom rendering
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule PlatePlusButton = GH_Capsule.CreateTextCapsule(PlateAddBounds, PlateAddBounds, GH_Palette.Blue, "+ Plate", 2, 0);
            PlatePlusButton.Render(graphics, Selected, Owner.Locked, false);
            PlatePlusButton.Dispose();
        }
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule PlateMinusButton = GH_Capsule.CreateTextCapsule(PlateMinusBounds, PlateMinusBounds, GH_Palette.Red, "- Plate", 2, 0);
            PlateMinusButton.Render(graphics, Selected, Owner.Locked, false);
            PlateMinusButton.Dispose();
        }
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule BeamPlusButton = GH_Capsule.CreateTextCapsule(BeamAddBounds, BeamAddBounds, GH_Palette.Blue, "+ Beam", 2, 0);
            BeamPlusButton.Render(graphics, Selected, Owner.Locked, false);
            BeamPlusButton.Dispose();
        }
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule BeamMinusButton = GH_Capsule.CreateTextCapsule(BeamMinusBounds, BeamMinusBounds, GH_Palette.Red, "- Beam", 2, 0);
            BeamMinusButton.Render(graphics, Selected, Owner.Locked, false);
            BeamMinusButton.Dispose();
        }
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule SupportPlusButton = GH_Capsule.CreateTextCapsule(SupportAddBounds, SupportAddBounds, GH_Palette.Blue, "+ Support", 2, 0);
            SupportPlusButton.Render(graphics, Selected, Owner.Locked, false);
            SupportPlusButton.Dispose();
        }
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule SupportMinusButton = GH_Capsule.CreateTextCapsule(SupportMinusBounds, SupportMinusBounds, GH_Palette.Red, "- Support", 2, 0);
            SupportMinusButton.Render(graphics, Selected, Owner.Locked, false);
            SupportMinusButton.Dispose();
        }

        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule NodalPlusButton = GH_Capsule.CreateTextCapsule(NodalAddBounds, NodalAddBounds, GH_Palette.Blue, "+Point Load", 2, 0);
            NodalPlusButton.Render(graphics, Selected, Owner.Locked, false);
            NodalPlusButton.Dispose();
        }
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule NodalMinusButton = GH_Capsule.CreateTextCapsule(NodalMinusBounds, NodalMinusBounds, GH_Palette.Red, "-Point Load", 2, 0);
            NodalMinusButton.Render(graphics, Selected, Owner.Locked, false);
            NodalMinusButton.Dispose();
        }
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule DistBeamPlusButton = GH_Capsule.CreateTextCapsule(DistAddBounds, DistAddBounds, GH_Palette.Blue, "+Dist Load", 2, 0);
            DistBeamPlusButton.Render(graphics, Selected, Owner.Locked, false);
            DistBeamPlusButton.Dispose();
        }
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule DistBeamMinusButton = GH_Capsule.CreateTextCapsule(DistMinusBounds, DistMinusBounds, GH_Palette.Red, "-Dist Load", 2, 0);
            DistBeamMinusButton.Render(graphics, Selected, Owner.Locked, false);
            DistBeamMinusButton.Dispose();
        }

    }

    /// <summary>
    /// Checks the ten button rectangles in a fixed order for a left click and acts on at most one
    /// add or remove. A handled click returns Capture. A non-left click, a click outside every
    /// button, or a declined confirmation falls through to the base handler.
    /// </summary>
    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {

        //C# code for Beam
        if (e.Button == MouseButtons.Left)
        {
            // The Rectangle is cast to RectangleF because CanvasLocation is a floating-point
            // canvas point.
            if (((RectangleF)BeamAddBounds).Contains(e.CanvasLocation))
            {
                Param_GenericObject param = new Param_GenericObject();
                param.Optional = true;
                // Counts the existing inputs whose Name contains "Beam" anywhere, then numbers the
                // new input one higher. For example, inputs Beam1 and Beam2 give beamNo = 2, so
                // the new input is Beam3. Removal takes the last match, which keeps the numbering
                // contiguous when the last input is the highest.
                int beamNo = Owner.Params.Input.Count(p => p.Name.Contains("Beam"));
                param.Name = string.Format("Beam{0}", beamNo + 1);
                param.NickName = string.Format("Beam{0}", beamNo + 1);
                // Beams take lists, while plates, supports and loads below take single items.
                param.Access = GH_ParamAccess.list;
                // Registration adds the input to the component. OnParametersChanged then refreshes
                // the parameter layout, and ExpireSolution(true) triggers a recalculation that
                // includes the new input.
                Owner.Params.RegisterInputParam(param);
                Owner.Params.OnParametersChanged();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }
        }

        if (e.Button == MouseButtons.Left)
        {

            if (((RectangleF)BeamMinusBounds).Contains(e.CanvasLocation))
            {
                // FindLast picks the matching input nearest the end of the input list, or null
                // when no input name contains "Beam", in which case nothing is removed.
                IGH_Param lastParameter = Owner.Params.Input.FindLast(x => x.Name.Contains("Beam"));
                if (lastParameter != null)
                {
                    // Removing a beam or a plate waits for Yes in a modal warning. On No, the
                    // method moves on to the remaining checks and ends in the base handler.
                    DialogResult res = MessageBox.Show(string.Format("Do you really want to Remove the {0}?", lastParameter.Name), "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (res == DialogResult.Yes)
                    {
                        Owner.Params.UnregisterInputParameter(lastParameter);
                        Owner.Params.OnParametersChanged();
                        Owner.ExpireSolution(true);
                        return GH_ObjectResponse.Capture;
                    }
                }

            }
        }

        //C# code for Plate
        if (e.Button == MouseButtons.Left)
        {
            if (((RectangleF)PlateAddBounds).Contains(e.CanvasLocation))
            {
                Param_GenericObject param = new Param_GenericObject();
                param.Optional = true;
                // Names containing "PlatePressure" are left out of both the count and removal, so
                // the plate buttons never number or delete such inputs. For example, inputs Plate1
                // and PlatePressure1 give PlateNo = 1 and a new Plate2.
                int PlateNo = Owner.Params.Input.Count(p => p.Name.Contains("Plate") && !p.Name.Contains("PlatePressure"));
                param.Name = string.Format("Plate{0}", PlateNo + 1);
                param.NickName = string.Format("Plate{0}", PlateNo + 1);
                param.Access = GH_ParamAccess.item;
                Owner.Params.RegisterInputParam(param);
                Owner.Params.OnParametersChanged();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }
        }

        if (e.Button == MouseButtons.Left)
        {

            if (((RectangleF)PlateMinusBounds).Contains(e.CanvasLocation))
            {
                IGH_Param lastParameter = Owner.Params.Input.FindLast(x => x.Name.Contains("Plate") && !x.Name.Contains("PlatePressure"));
                if (lastParameter != null)
                {
                    DialogResult res = MessageBox.Show(string.Format("Do you really want to Remove the {0}?", lastParameter.Name), "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (res == DialogResult.Yes)
                    {
                        Owner.Params.UnregisterInputParameter(lastParameter);
                        Owner.Params.OnParametersChanged();
                        Owner.ExpireSolution(true);
                        return GH_ObjectResponse.Capture;
                    }
                }

            }
        }



        //C# code for Support
        if (e.Button == MouseButtons.Left)
        {
            if (((RectangleF)SupportAddBounds).Contains(e.CanvasLocation))
            {
                Param_GenericObject param = new Param_GenericObject();
                param.Optional = true;
                // Any input whose name contains "Support" counts, using the same substring match
                // as beams.
                int SupportsNo = Owner.Params.Input.Count(p => p.Name.Contains("Support"));
                param.Name = string.Format("Support{0}", SupportsNo + 1);
                param.NickName = string.Format("Support{0}", SupportsNo + 1);
                param.Access = GH_ParamAccess.item;
                Owner.Params.RegisterInputParam(param);
                Owner.Params.OnParametersChanged();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }
        }

        if (e.Button == MouseButtons.Left)
        {

            if (((RectangleF)SupportMinusBounds).Contains(e.CanvasLocation))
            {
                // Unlike beams and plates, supports and both load kinds are removed at once, with
                // no confirmation dialog.
                IGH_Param lastParameter = Owner.Params.Input.FindLast(x => x.Name.Contains("Support"));

                Owner.Params.UnregisterInputParameter(lastParameter);
                Owner.Params.OnParametersChanged();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;

            }
        }


        //C# code for Nodal Load
        if (e.Button == MouseButtons.Left)
        {
            if (((RectangleF)NodalAddBounds).Contains(e.CanvasLocation))
            {
                Param_GenericObject param = new Param_GenericObject();
                param.Optional = true;
                // Point-load inputs are matched by the text "PointLoads", so the input names
                // differ from the "Point Load" button label.
                int pointLoadNo = Owner.Params.Input.Count(p => p.Name.Contains("PointLoads"));
                param.Name = string.Format("PointLoads{0}", pointLoadNo + 1);
                param.NickName = string.Format("PointLoads{0}", pointLoadNo + 1);
                param.Access = GH_ParamAccess.item;
                Owner.Params.RegisterInputParam(param);
                Owner.Params.OnParametersChanged();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }
        }

        if (e.Button == MouseButtons.Left)
        {

            if (((RectangleF)NodalMinusBounds).Contains(e.CanvasLocation))
            {
                IGH_Param lastParameter = Owner.Params.Input.FindLast(x => x.Name.Contains("PointLoads"));

                Owner.Params.UnregisterInputParameter(lastParameter);
                Owner.Params.OnParametersChanged();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;

            }
        }


        //C# code for Dist Load
        if (e.Button == MouseButtons.Left)
        {
            if (((RectangleF)DistAddBounds).Contains(e.CanvasLocation))
            {
                Param_GenericObject param = new Param_GenericObject();
                param.Optional = true;
                // Distributed-load inputs follow the same count-plus-one naming with the prefix
                // "DistLoads". For example, with no existing DistLoads input the new one is
                // DistLoads1.
                int loadsNo = Owner.Params.Input.Count(p => p.Name.Contains("DistLoads"));
                param.Name = string.Format("DistLoads{0}", loadsNo + 1);
                param.NickName = string.Format("DistLoads{0}", loadsNo + 1);
                param.Access = GH_ParamAccess.item;
                Owner.Params.RegisterInputParam(param);
                Owner.Params.OnParametersChanged();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }
        }

        if (e.Button == MouseButtons.Left)
        {

            if (((RectangleF)DistMinusBounds).Contains(e.CanvasLocation))
            {
                IGH_Param lastParameter = Owner.Params.Input.FindLast(x => x.Name.Contains("DistLoads"));

                Owner.Params.UnregisterInputParameter(lastParameter);
                Owner.Params.OnParametersChanged();
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;

            }
        }
        // A non-left click, or a click that misses every button, gets the default component
        // response.
        return base.RespondToMouseDown(sender, e);
    }




}
