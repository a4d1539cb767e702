using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
/*
 * This class is used to create a property contract resolver that excludes certain properties
 * when serializing an object to JSON.
 */
namespace CalvaDor.Services
{
    public class IgnorePropertiesResolver : DefaultContractResolver
    {
        private readonly HashSet<string> _ignoreProps;
        /// <summary>
        /// Duplicate names collapse into one entry, and matching is case-sensitive.
        /// </summary>
        public IgnorePropertiesResolver(params string[] propNamesToIgnore)
        {
            _ignoreProps = new HashSet<string>(propNamesToIgnore);
        }

        protected override JsonProperty CreateProperty(
          MemberInfo member,
          MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            // Matches the JSON name after any renaming, not the C# member name. Only writing is
            // suppressed, so reading the property back is unaffected.
            if (this._ignoreProps.Contains(property.PropertyName))
                property.ShouldSerialize = (_ => false);
            return property;
        }
    }
}
