/*
 * Shared base of the load definitions, holding an index and a type string.
 */
using System;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorGenericLoadDefinition
    {

        public int Index { get; set; }
        public string Type { get; set; }
    }
}
