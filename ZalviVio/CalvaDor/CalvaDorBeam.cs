/*
 * Holds one beam made by Line2Beam: its member id, nodes and members for the JSON, plus raw
 * section and material text that the JSON leaves out.
 */
using System.Collections.Generic;
using CalvaDor.Models;
using Newtonsoft.Json;

namespace CalvaDor
{
  public  class CalvaDorBeam
    {
        public CalvaDorBeam()
        {
            
        }

        public int MemberId { get; set; }

        public CalvaDorNodes calvaDorNodes { get; set; }

        public Dictionary<string,Member> Members { get; set; }

        [JsonIgnore]
        public string[] CrossSection { get; set; }

        [JsonIgnore]
        public string MaterialSection { get; set; }

    }
}
