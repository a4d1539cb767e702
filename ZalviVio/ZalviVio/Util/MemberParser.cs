using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalviVio.Util
{
    /// <summary>
    /// Reads the "members" section of a model's JSON data and looks up member end nodes.
    /// </summary>
    public class MemberParser
    {
        /// <summary>
        /// The parsed JSON dictionary of every member.
        /// </summary>
        public Dictionary<string, object> Members { get; }

        /// <summary>
        /// Constructor accepting an already‐parsed JSON object.
        /// </summary>
        /// <param name="jsonObject">A JSON‐parsed object containing a "members" property.</param>
        public MemberParser(object jsonObject)
        {
            Members = ((dynamic)jsonObject)["members"].ToObject<Dictionary<string, object>>();
        }

        /// <summary>
        /// Retrieves the ids of a member's start and end nodes.
        /// </summary>
        /// <param name="memberId">The member's key in the JSON dictionary.</param>
        public (int, int) GetNodesForMember(string memberId)
        {
            if (Members.ContainsKey(memberId))
            {
                dynamic member = Members[memberId];
                return ((int)member["node_A"], (int)member["node_B"]);
            }
            throw new Exception($"Member ID {memberId} not found in the JSON file.");
        }

        /// <summary>
        /// The length of the longest member, measured between its end nodes.
        /// </summary>
        /// <param name="nodes">The parsed "nodes" dictionary, as NodeParser holds it.</param>
        public double GetMaxMemberLength(Dictionary<string, object> nodes)
        {
            double max = 0;
            foreach (var memberId in Members.Keys)
            {
                var (nodeA, nodeB) = GetNodesForMember(memberId);
                dynamic a = nodes[nodeA.ToString()];
                dynamic b = nodes[nodeB.ToString()];
                double dx = (double)b["x"] - (double)a["x"], dy = (double)b["y"] - (double)a["y"], dz = (double)b["z"] - (double)a["z"];
                max = Math.Max(max, Math.Sqrt(dx * dx + dy * dy + dz * dz));
            }
            return max;
        }
    }
}
