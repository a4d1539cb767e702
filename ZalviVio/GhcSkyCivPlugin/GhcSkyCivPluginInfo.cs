/*
 * Supplies fixed Grasshopper metadata for the plugin assembly: a name and a constant Guid, with a
 * null icon and empty description and author fields. Grasshopper reads these GH_AssemblyInfo
 * overrides when it loads the assembly.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
namespace GhcSkyCivPlugin
{
    public class GhcSkyCivPluginInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "ZalviVio";
            }
        }
        public override Bitmap Icon
        {
            get
            {
                return null;
            }
        }
        public override string Description
        {
            get
            {
                return "";
            }
        }
        public override Guid Id
        {
            get
            {
                // A new Guid is built from the same literal on each call, so the assembly's
                // identity stays the same across loads.
                return new Guid("67f13316-628a-443d-9fc9-0eb23792fa22");
            }
        }
        public override string AuthorName
        {
            get
            {
                return "";
            }
        }
        public override string AuthorContact
        {
            get
            {
                return "";
            }
        }
    }
}
