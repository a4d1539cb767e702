/*
 * Adds one button below a Grasshopper model-writer component that opens a web page for the file
 * the component names. Layout enlarges the box by 50 pixels and stores the button rectangle, and
 * Render paints it. RespondToMouseDown hit-tests the button, builds the page address from the
 * owner's JsonFileName and hands it to the operating system or a browser.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI.Canvas;

public class CustomModelWriterAttributes : GH_ComponentAttributes
{
    public CustomModelWriterAttributes(GH_Component owner) : base(owner) { }


    /// <summary>
    /// With a 120-pixel body the button is 120/3 + 60 = 100 wide, starting at Left+20 and ending at
    /// Left+120. After Inflate(-2,-2) it covers Left+22..Left+118 and sits 33 to 15 pixels above
    /// the enlarged bottom.
    /// </summary>
    protected override void Layout()
    {
        base.Layout();

        Rectangle bounds = GH_Convert.ToRectangle(Bounds);
        bounds.Height += 50;

        Rectangle launchBounds = bounds;
        launchBounds.X = bounds.Left + 20;
        launchBounds.Y = bounds.Bottom - 35;
        launchBounds.Width = bounds.Width / 3 + 60;
        launchBounds.Height = 22;
        launchBounds.Inflate(-2, -2);

        Bounds = bounds;
        LaunchS3DBounds = launchBounds;

    }

    private Rectangle LaunchS3DBounds { get; set; }

    protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
    {
        base.Render(canvas, graphics, channel);

        // Custom rendering
        if (channel == GH_CanvasChannel.Objects)
        {
            GH_Capsule LaunchS3D = GH_Capsule.CreateTextCapsule(LaunchS3DBounds, LaunchS3DBounds, GH_Palette.Blue, " Launch S3D", 2, 0);
            LaunchS3D.Render(graphics, Selected, Owner.Locked, false);
            LaunchS3D.Dispose();


        }
    }

    public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
    {

        //C# code for Launch 
        if (e.Button == MouseButtons.Left)
        {
            if (((RectangleF)LaunchS3DBounds).Contains(e.CanvasLocation))
            {
                // The owner must be a ZalviVio.GhcSkyCivModelWriter, otherwise this cast throws.
                // Its JsonFileName is appended to the fixed polling path.
                string url = "https://platform.skyciv.com/structural?polling_path=grasshopper/" + ((ZalviVio.GhcSkyCivModelWriter)this.Owner).JsonFileName;

                // Tries the system's default handler first, then three browser executables by
                // name, each only when the previous start throws Win32Exception. An exception from
                // the last attempt is not caught here.
                try
                {
                    var ps = new ProcessStartInfo(url)
                    {
                        UseShellExecute = true
                    };
                    Process.Start(ps);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    try
                    {
                        Process.Start("chrome.exe", url);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        try
                        {
                            Process.Start("Firefox.exe", url);
                        }
                        catch (System.ComponentModel.Win32Exception)
                        {
                            Process.Start("IExplore.exe", url);
                        }
                    }
                }
                // Reached only after one of the starts succeeds; the solution is then expired so
                // the component recomputes.
                Owner.ExpireSolution(true);
                return GH_ObjectResponse.Capture;
            }
        }

        return base.RespondToMouseDown(sender, e);
    }

    /// <summary>
    /// Picks a launch command by operating system and starts it with the address as its argument.
    /// On an operating system other than the three checked, it prints a message and starts nothing.
    /// </summary>
    static void OpenChrome(string url)
    {
        var chromeCommand = "";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            chromeCommand = "chrome";
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            chromeCommand = "open -a \"Google Chrome\"";
        }
        else
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                chromeCommand = "google-chrome";
            }
            else
            {
                Console.WriteLine("Unsupported OS");
                return;
            }
        }

        Process.Start(new ProcessStartInfo(chromeCommand)
        {
            Arguments = url,
            UseShellExecute = true
        });
    }
}
