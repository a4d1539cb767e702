using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Rhino.Geometry;

namespace ZalviVio.Util
{
    /// <summary>
    /// Reads the "nodes" section of a model's JSON data and looks up node coordinates.
    /// </summary>
    public class NodeParser
    {
        /// <summary>
        /// The parsed JSON dictionary of every node.
        /// </summary>
        public Dictionary<string, object> Nodes { get; }

        /// <summary>
        /// Constructor accepting a JSON file path.
        /// Reads file contents and parses them.
        /// </summary>
        /// <param name="jsonPath">Absolute path to the JSON file.</param>
        public NodeParser(string jsonPath)
        {
            // Read the JSON file content as string
            string jsonString = File.ReadAllText(jsonPath);
            // Deserialize into dynamic object
            dynamic jsonObj = JsonConvert.DeserializeObject(jsonString);
            // Extract the "nodes" section into our Nodes dictionary
            Nodes = jsonObj["nodes"].ToObject<Dictionary<string, object>>();
        }

        /// <summary>
        /// Constructor accepting an already‐parsed JSON object.
        /// </summary>
        /// <param name="jsonObject">A JSON‐parsed object containing a "nodes" property.</param>
        public NodeParser(object jsonObject)
        {
            // Directly take the "nodes" node from the provided object
            Nodes = ((dynamic)jsonObject)["nodes"].ToObject<Dictionary<string, object>>();
        }

        /// <summary>
        /// Retrieves a node’s X, Y, Z coordinates.
        /// </summary>
        /// <param name="nodeId">The node’s key in the JSON dictionary.</param>
        /// <returns>A Rhino.Geometry.Point3d with the node coordinates.</returns>
        public Point3d GetNodeXYZ(string nodeId)
        {
            // Check if the nodeId exists in our parsed data
            if (Nodes.ContainsKey(nodeId))
            {
                // The stored value is whatever Json.NET produced for the node, so it is read
                // dynamically and indexed by the keys "x", "y" and "z".
                dynamic node = Nodes[nodeId];
                // Convert x, y, z values into doubles
                double x = (double)node["x"];
                // An integer in the JSON, such as 5, is converted to 5.0, so whole-number
                // coordinates are accepted as well.
                double y = (double)node["y"];
                // Z is required even for planar models; the returned point is always
                // three-dimensional.
                double z = (double)node["z"];
                // Return as a Rhino Point3d
                return new Point3d(x, y, z);
            }
            // If node is missing, throw a descriptive exception
            throw new Exception($"Node ID {nodeId} not found in the JSON file.");
        }
    }
}
