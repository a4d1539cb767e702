/*
 * Plain data holders: a shape name with named dimension values, and a wrapper around one
 * SectionSubItem.
 */
using System.Collections.Generic;

namespace cs_section_mapper
{
    public class DimensionInfo
    {
        public string Shape { get; set; }
        public Dictionary<string, double> DimsDict { get; set; }
       
    }

    public class SectionObject
    {
        public models.SectionSubItem SectionSubItem  { get; set; }
      
    }
}
