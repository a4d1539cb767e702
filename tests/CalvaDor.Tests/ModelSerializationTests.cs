/*
 * Builds a small structural model through the extension helpers, serializes it with
 * Newtonsoft.Json and checks the service's property names and values. A second test checks that
 * IgnorePropertiesResolver drops the named properties from a Node.
 */
using System.Collections.Generic;
using CalvaDor.Extensions;
using CalvaDor.Models;
using CalvaDor.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SeldeZa.Tests
{
    public class ModelSerializationTests
    {
        [Fact]
        public void ModelBuiltWithTheHelpersSerializesUnderTheServiceNames()
        {
            var model = new SkyCivModelObject();
            var nodes = (Dictionary<int, Node>)model.Nodes;
            nodes.Add(0, 0, 0);
            nodes.Add(4, 0, 0);
            ((Dictionary<int, Member>)model.Members).Add(1, 2, 1);
            ((Dictionary<int, Section>)model.Sections).AddLibrarySection(new[] { "American", "AISC", "W shapes", "W10x33" }, 1);
            ((Dictionary<int, Support>)model.Supports).Add(1, "FFFFFF");
            ((Dictionary<int, PL>)model.PointLoads).Add("n", 2, 0, 0, -10, "Dead");
            APIExtensions.AddCustomLoadCombination(ref model, "ULS", "Strength", "{ 'Dead': 1.35 }");

            var json = JObject.Parse(JsonConvert.SerializeObject(model));
            // The second node added, (4, 0, 0), is expected under key "2", so helper-added nodes
            // are numbered from 1 in the order they are added.
            Assert.Equal(4, (double)json["nodes"]["2"]["x"]);
            Assert.Equal(2, (int)json["members"]["1"]["node_B"]);
            Assert.Equal("W10x33", (string)json["sections"]["1"]["name"]);
            Assert.Equal("FFFFFF", (string)json["supports"]["1"]["restraint_code"]);
            Assert.Equal(-10, (double)json["point_loads"]["1"]["z_mag"]);
            // The factor given in the combination text is expected under its load case name.
            Assert.Equal(1.35, (double)json["load_combinations"]["1"]["Dead"]);
            // No units were set, so "m" comes from the model's defaults.
            Assert.Equal("m", (string)json["settings"]["units"]["length"]);
        }

        [Fact]
        public void IgnorePropertiesResolverLeavesTheNamedPropertiesOut()
        {
            var settings = new JsonSerializerSettings { ContractResolver = new IgnorePropertiesResolver("x", "y") };
            var json = JObject.Parse(JsonConvert.SerializeObject(new Node(1, 2, 3), settings));
            // With x and y ignored, z is expected to be the only key left.
            Assert.Equal(new[] { "z" }, new List<string>(((IDictionary<string, JToken>)json).Keys));
        }
    }
}
