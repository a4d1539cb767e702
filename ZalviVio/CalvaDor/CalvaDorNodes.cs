/*
 * Holds a beam's nodes in a string-keyed dictionary, which Line2Beam keys by each node's index in
 * the document's node list.
 */
using System;
using System.Collections.Generic;

using CalvaDor.Models;
namespace CalvaDor
{
    public class CalvaDorNodes
    {
        public CalvaDorNodes()
        {
            
        }

        public Dictionary<String,Node> nodes { get; set; }
    }
}
