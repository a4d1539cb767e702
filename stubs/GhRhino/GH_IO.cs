// Stand-in for Grasshopper's GH_IO serialization: a reader/writer backed by a dictionary of named
// items and named child chunks (what a saved .gh file hands a component's Read/Write).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GH_IO
{
    public interface GH_ISerializable
    {
        bool Write(Serialization.GH_IWriter writer);
        bool Read(Serialization.GH_IReader reader);
    }
}

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetInt32(string itemName, int itemValue);
        void SetString(string itemName, string itemValue);
        void SetGuid(string itemName, Guid itemValue);
        void SetBoolean(string itemName, bool itemValue);
        void SetDouble(string itemName, double itemValue);
        GH_IWriter CreateChunk(string chunkName);
    }

    public interface GH_IReader
    {
        bool ItemExists(string itemName);
        int GetInt32(string itemName);
        string GetString(string itemName);
        Guid GetGuid(string itemName);
        bool GetBoolean(string itemName);
        double GetDouble(string itemName);
        GH_IReader FindChunk(string chunkName);
    }

    public class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        public string Name { get; }
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();
        public Dictionary<string, GH_LooseChunk> Chunks { get; } = new Dictionary<string, GH_LooseChunk>();

        public GH_LooseChunk(string name) { Name = name; }

        public void SetInt32(string itemName, int itemValue) => Items[itemName] = itemValue;
        public void SetString(string itemName, string itemValue) => Items[itemName] = itemValue;
        public void SetGuid(string itemName, Guid itemValue) => Items[itemName] = itemValue;
        public void SetBoolean(string itemName, bool itemValue) => Items[itemName] = itemValue;
        public void SetDouble(string itemName, double itemValue) => Items[itemName] = itemValue;
        public GH_IWriter CreateChunk(string chunkName) => Chunks[chunkName] = new GH_LooseChunk(chunkName);

        public bool ItemExists(string itemName) => Items.ContainsKey(itemName);
        // A missing item throws, as in GH_IO.
        private object Get(string itemName) => Items.TryGetValue(itemName, out var v) ? v
            : throw new KeyNotFoundException("Item " + itemName + " does not exist in chunk " + Name);
        public int GetInt32(string itemName) => Convert.ToInt32(Get(itemName), CultureInfo.InvariantCulture);
        public string GetString(string itemName) => Convert.ToString(Get(itemName), CultureInfo.InvariantCulture);
        public Guid GetGuid(string itemName) => Get(itemName) is Guid g ? g : new Guid(GetString(itemName));
        public bool GetBoolean(string itemName) => Convert.ToBoolean(Get(itemName), CultureInfo.InvariantCulture);
        public double GetDouble(string itemName) => Convert.ToDouble(Get(itemName), CultureInfo.InvariantCulture);
        public GH_IReader FindChunk(string chunkName) => Chunks.TryGetValue(chunkName, out var c) ? c : null;
    }
}
