using System;
using System.IO;
using SeldeZa.Sections;
using SeldeZa.Sections.Country;

namespace SeldeZa.Example
{
    /// <summary>
    /// Maps a Hypar profile name (in two regions) and a SolidWorks weldment profile path to the
    /// closest catalogue section in sections.json, and prints it with the dimensions in its name.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var mapper = new Mapper();
            Print("Hypar W12x26, USA", mapper.ClosestSection(new HyparHelper("USA"), "W12x26"));
            Print("Hypar W12x26, UK", mapper.ClosestSection(new HyparHelper("UK"), "W12x26"));

            string path = Path.Combine("weldment profiles", "ansi inch", "W Section", "W12X30.sldlfp");
            Print("SolidWorks " + path, mapper.ClosestSection(new SolidWorksHelper(path), Path.GetFileNameWithoutExtension(path)));
        }

        static void Print(string source, (string name, (string region, string standard, string shape) path) found)
        {
            double[] dims = found.path.region == "British"
                ? new BritishSectionHelper().GetDimensionsArray(found.path.shape, found.name)
                : new AmericanSectionHelper().GetDimensionsArray(found.path.shape, found.name);
            Console.WriteLine($"{source} -> {found.name} ({found.path.region} {found.path.standard}, {found.path.shape}), dimensions {string.Join(" x ", dims)}");
        }
    }
}
