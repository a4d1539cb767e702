/*
 * Runs the plugin host and checks what it reports: the --list output names the assembly-info class
 * and the registered components, and running definitions assembles a model or yields component
 * outputs, dialogs and messages for the assertions.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Plugin.Tests
{
    public class HostTests
    {
        [Fact]
        public void HostFindsThePluginAndRegistersItsComponents()
        {
            // Start returns JSON text, so it is parsed before its keys are indexed.
            var list = JObject.Parse(Host.Start("--list"));
            Assert.Equal("GhcSkyCivPlugin.GhcSkyCivPluginInfo", (string)list["assemblyInfo"]["class"]);
            var classes = list["components"].Select(c => (string)c["class"]).ToList();
            Assert.Contains("ZalviVio.Components.SkyCivAssemble", classes);
            Assert.Contains("ZalviVio.Components.Analysis.SkyCivAnalysis", classes);
            // The number of distinct guids must equal the number of classes, so two components
            // sharing a guid would make the right side one smaller and fail.
            Assert.Equal(classes.Count, list["components"].Select(c => (string)c["guid"]).Distinct().Count());
        }

        [Fact]
        public void ExampleDefinitionAssemblesTheFrame()
        {
            var model = Host.Model(Host.Run(File.ReadAllText("example.json")));
            // Nodes and members are JSON objects keyed by id, so Count is the number of their
            // properties.
            Assert.Equal(4, ((JObject)model["nodes"]).Count);
            Assert.Equal(3, ((JObject)model["members"]).Count);
            Assert.Equal("W10x33", (string)model["sections"]["1"]["name"]);
            Assert.Equal("Structural Steel", (string)model["materials"]["1"]["name"]);
            Assert.Equal(new[] { 1, 4 }, model["supports"].Values().Select(s => (int)s["node"]));
        }


        [Fact]
        public void LibrarySectionPickedFromTheCascadingLists()
        {
            var result = Host.Run(File.ReadAllText("defs/sections.json"));
            var section = Host.Output(result, "w", "Section").Single();
            // The four strings are the successive picks of the cascading lists, from country down
            // to size.
            Assert.Equal(new[] { "American", "AISC", "Square HSS", "HSS6x6x1/4" }, section["load_section"].Values<string>());
            Assert.Equal(0, (int)section["material_id"]);
            // A country without a catalogue: its message, and the solve stops without an error.
            Assert.Contains(result["dialogs"], d => (string)d["text"] == "-.json is not found. ");
            Assert.Empty(result["objects"].First(o => (string)o["id"] == "x")["messages"]);
            // A country picked after a shape keeps the sizes of that shape, not every shape's of the new country.
            Assert.Equal(new[] { "Please Select", "W8x31", "W10x33", "W12x26", "W14x22" }, result["objects"].First(o => (string)o["id"] == "z2")["items"].Values<string>());
        }
    }
}
