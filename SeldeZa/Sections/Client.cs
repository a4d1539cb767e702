/*
 * Takes one weldment profile path, cuts the section name from its file name and asks Mapper for
 * the closest match. When the match comes back null or empty, it builds a section helper for the
 * helper's region and reads dimensions, using the parent folder name as the family.
 */
using System;
using System.Diagnostics;
using SeldeZa.Sections.factory;

namespace SeldeZa.Sections
{
    public class Client
    {
        public static void Main(string[] args)
        {
            var mapper = new Mapper();
            string profile = "L3X2X0.4375";
            string section = @"D:\CommonSoftwares\SOLIDWORKS Corp\SOLIDWORKS\lang\english\weldment profiles\ansi inch\L Angle\L3X2X0.4375.sldlfp";
            string[] data = section.Split('\\');
            string secName = data[data.Length - 1].Split(new[] { ".SLDLFP" }, StringSplitOptions.None)[0];
            Debug.Print(secName);
              SolidWorksHelper solidWorksHelper = new SolidWorksHelper(section);
            (string seldezaName, (string, string, string) _) = mapper.ClosestSection(solidWorksHelper, profile);

            // Only null or empty counts as no match here, so a "NotSupported" result skips the
            // dimension lookup.
            if (seldezaName == null || seldezaName == "")
            {
              
                string SOLIDWORKS_section_type = data[data.Length - 2]; // type like I Beam...
                var sectionHelper = SectionTypeFactory.GetSectionHelper(solidWorksHelper.Region,section);
                string sectionName = secName.Replace(".sldlfp", "").Replace(".SLDLFP", "");
                cs_section_mapper.DimensionInfo sectionDims = sectionHelper.GetSectionWiseDims(sectionName, "", SOLIDWORKS_section_type);
            }
            Debug.Print(seldezaName);
        }
        
    }
}
