/*
 * Holds a design code name with two string-keyed load case lookups, one of them nested; both start
 * as null.
 */
using System.Collections.Generic;

namespace ZalviVio.Models
{
    public class AssignedLoadCases
    {
        public AssignedLoadCases()
        {

        }
        public string DesignCode { get; set; }
        public Dictionary<string, Dictionary<string, string>> AutoLoadCasesDict { get; set; }
        public Dictionary<string, string> LoadCasesDict { get; set; }
    }
}
