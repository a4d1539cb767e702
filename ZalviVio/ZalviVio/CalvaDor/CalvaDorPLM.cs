/*
 * Groups point loads and moments under one load index. Both lists are left out of the JSON and
 * start as null.
 */
using System.Collections.Generic;

namespace ZalviVio.CalvaDor
{
    public class CalvaDorPLM : CalvaDorGenericLoadDefinition
    {

        public CalvaDorPLM() { }

        [Newtonsoft.Json.JsonIgnore]
        public List<CalvaDorPointLoadDefinition> PLs { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public List<CalvaDorMomentDefinition> Moments { get; set; }
    }
}
