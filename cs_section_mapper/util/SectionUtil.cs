/*
 * Turns a section family name into a shape key and reads that shape's dimensions from
 * comma-separated section rows. GetSectionWiseDims calls GetShape to pick the shape, keeps the
 * rows whose first column matches the section name, then reads fixed column positions for that
 * shape, parsing each cell through GetPropertyValue. Only angle, I-beam, channel and hollow
 * rectangle shapes get dimensions; every other key, NotDefined included, comes back with an empty
 * dictionary. The methods are static and the class keeps no fields, so calls can come in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;


namespace cs_section_mapper.util
{
    public class SectionUtil
    {
        /// <summary>
        /// Maps a family name to a shape key by substring tests, checked in order so the first
        /// match wins. A null or unmatched name gives "NotDefined".
        /// </summary>
        public static string GetShape(string familyName)
        {

            string shape = "NotDefined";
            if (familyName != null)
            {

                // Most tests are case-sensitive; only the channel, square or rectangular tube, and
                // circular tests lowercase the name. For example "W Shapes I-shape" gives ibeam,
                // while a name holding both "Angle" and "Channel" gives channel because the
                // channel test comes first.
                if (familyName != null && (familyName.Contains("I-shape") || familyName.Contains("I Beam")))
                {
                    shape = "ibeam";
                }
                else
                if (familyName != null && familyName.ToLower().Contains("channel"))
                {
                    // Lowercasing lets "C Channel" and "CHANNEL" both land here.
                    shape = "channel";
                }
                else
                if (familyName != null && familyName.Contains("Angle"))
                {
                    shape = "angle";
                }
                else
                if (familyName != null && familyName.StartsWith("T Section"))
                {
                    // This is the only test anchored to the start of the name, so "WT Section"
                    // does not match it.
                    shape = "tbeam";
                }
                else
                if (familyName != null && familyName.Contains("Structural Tees"))
                {
                    shape = "tbeam";
                }
                else
                if (familyName != null && (familyName.Contains("Round Tubing") || (familyName.Contains("Pipe"))))
                {
                    // Pipe and round tubing give "hollow circle", a different key from the "hollow
                    // circular" of the last test; GetSectionWiseDims reads no dimensions for
                    // either.
                    shape = "hollow circle";
                }
                else if ((familyName != null && (familyName.Contains("Rectangular") || familyName.Contains("Square")) ||
                 (familyName.Contains("Tube") && familyName.ToLower().Contains("square")) || (familyName.Contains("Tube")
                && familyName.ToLower().Contains("rectang"))))
                {
                    // "Square" is matched with its capital only; a lowercase "square" counts only
                    // when the name also contains "Tube", as in "Tube, square".
                    shape = "hollow rectangle";
                }
                else
                if (familyName != null && familyName.Contains("Z Section"))
                {
                    shape = "zshape";

                }
                else
                if (familyName != null && familyName.ToLower().Contains("circular"))
                {
                    shape = "hollow circular";
                }
            }

            return shape;
        }

        /// <summary>
        /// Each row is comma-separated with the section name in column 0. Rows whose first column
        /// equals sectionName exactly are selected, and the shape decides which columns are read.
        /// </summary>
        public static DimensionInfo GetSectionWiseDims(string sectionName, string materialName, string familyName,string[] country_section_arr)
        {
            DimensionInfo dims = new DimensionInfo();

            Dictionary<string, double> dimsDict = new Dictionary<string, double>();

              string shape = GetShape(familyName);
             
            // If two rows share a section name, the second Add of the same key throws
            // ArgumentException. If no row matches, the dictionary stays empty but the shape is
            // still returned.
            string[] country_section_sel_arr = country_section_arr.Where(c => c.Split(',')[0] == sectionName).ToArray();
            // At most one of the four blocks below runs, because each block leaves shape at the
            // key it tested. Columns 0 to 2 are never read, and h always comes from column 3.
            if ("angle".Equals(shape))
            {
               
                foreach (string row in country_section_sel_arr)
                {
                    // Split keeps empty fields, so "x,,," yields empty cells that GetPropertyValue
                    // turns into 0; an angle row still needs at least seven columns or indexing
                    // throws IndexOutOfRangeException.
                    string[] col = row.Split(',');
                    // Column 5 is stored under both "LFt" and "BFt".
                    double BFt = GetPropertyValue(col[5]);
                    dimsDict.Add("LFt", BFt);
                    double h = GetPropertyValue(col[3]);
                    dimsDict.Add("h", h);
                    double BFw = GetPropertyValue(col[4]);
                    dimsDict.Add("BFw", BFw);
                    double BFt1 = GetPropertyValue(col[5]);
                    dimsDict.Add("BFt", BFt1);
                    double r = GetPropertyValue(col[6]);
                    dimsDict.Add("r", r);
                }
                shape = "angle";
            }
            if ("ibeam".Equals(shape))
            {
                foreach (string row in country_section_sel_arr)
                {
                    string[] col = row.Split(',');
                    double h = GetPropertyValue(col[3]);
                    dimsDict.Add("h", h);
                    // The flange widths come from different columns here: TFw from column 6 and
                    // BFw from column 5. With Wt in column 7, an I-beam row needs at least eight
                    // columns.
                    double TFw = GetPropertyValue(col[6]);
                    dimsDict.Add("TFw", TFw);
                    double BFw = GetPropertyValue(col[5]);
                    dimsDict.Add("BFw", BFw);
                    double wt = GetPropertyValue((col[7]));
                    dimsDict.Add("Wt", wt);
                    shape = "ibeam";
                }
            }
            if ("channel".Equals(shape))
            {
                foreach (string row in country_section_sel_arr)
                {
                    string[] col = row.Split(',');
                    // One parsed value fills both the top and bottom flange entries, so a channel
                    // is treated as symmetric.
                    double BFt = GetPropertyValue(col[6]);
                    // Channel rows need at least nine columns, since r is read from column 8.
                    dimsDict.Add("TFt", BFt);
                    dimsDict.Add("BFt", BFt);

                    double h = GetPropertyValue(col[3]);
                    dimsDict.Add("h", h);

                    double BFw = GetPropertyValue(col[5]);
                    dimsDict.Add("TFw", BFw);
                    dimsDict.Add("BFw", BFw);
                    double wt = GetPropertyValue((col[7]));
                    dimsDict.Add("Wt", wt);
                    double r = GetPropertyValue(col[8]);
                    dimsDict.Add("r", r);
                    shape = "channel";
                }
               
            }

            if ("hollow rectangle".Equals(shape))
            {
                foreach (string row in country_section_sel_arr)
                {
                    string[] col = row.Split(',');
                    // A hollow rectangle row needs six columns and yields only t, h and b, with no
                    // Wt or r entries.
                    double t = GetPropertyValue(col[5]);
                    dimsDict.Add("t", t);

                    double h = GetPropertyValue(col[3]);
                    dimsDict.Add("h", h);

                    double b = GetPropertyValue(col[4]);
                    dimsDict.Add("b", b);
                    shape = "hollow rectangle";
                }

            }
            // Shape is set even when dimsDict is empty, so Shape alone does not tell an unmatched
            // section name from a shape with no dimension columns.
            dims.DimsDict = dimsDict;
            dims.Shape = shape;


            return dims;

        }

        // Method to safely get the property value, handling empty or null values
        public static double GetPropertyValue(string value)
        {
            // Only null and "" fall back to 0; a whitespace-only cell reaches double.Parse and
            // throws FormatException. InvariantCulture makes "12.5" parse as 12.5 whatever the
            // machine's locale.
            if (value == null || value == "")
            {
                return 0;
            }
            else
            {
                return  double.Parse(value, CultureInfo.InvariantCulture);
            }
        }

    }
}
