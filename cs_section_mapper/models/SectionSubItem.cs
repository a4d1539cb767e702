/*
 * Data record for one section: selection strings, named dimension values and a shape name that
 * defaults to empty.
 */
using System.Collections.Generic;

namespace cs_section_mapper.models
{
    public class SectionSubItem
    {
        public Dictionary<string, string> selection;
        public Dictionary<string, double> Dimensions { get; set; }
        public string Shape = "";
    }
}
