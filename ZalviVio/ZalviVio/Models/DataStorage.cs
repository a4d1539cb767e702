/*
 * A process-wide key-value store backed by a static dictionary. Store adds or replaces an entry,
 * and Retrieve returns null for an absent key.
 */
#nullable disable
using Rhino.Geometry;
using System.Collections.Generic;

namespace ZalviVio.Models
{
    public static class DataStorage
    {
        public static Dictionary<string, object> Data = new Dictionary<string, object>();
        public static void Store(string key, object value)
        {
            // Replacing an existing key avoids the exception that Dictionary.Add throws on a
            // duplicate.
            if (Data.ContainsKey(key)) Data[key] = value;
            else Data.Add(key, value);
        }

        public static object Retrieve(string key)
        {
            return Data.ContainsKey(key) ? Data[key] : null;
        }
    }
}
