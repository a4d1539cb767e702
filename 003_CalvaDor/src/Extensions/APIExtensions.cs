using System;
using System.ComponentModel;
using System.Reflection;

namespace CalvaDor.Extensions
{
    public static class APIExtensions
    {
        /// <summary>
        /// Gets the DescriptionAttribute text of an enum value, to deliver internal values back to SkyCiv properly.
        /// </summary>
        /// <param name="value">The enum value whose description is needed</param>
        public static string ToFriendlyString(this Enum value)
        {
            Type type = value.GetType();
            string valueAsName = Enum.GetName(type, value);
            // Enum.GetName gives null for a value with no named member, such as an undefined cast
            // or a combination of flags.
            if (valueAsName == null)
                return null;

            FieldInfo fieldInfo = type.GetField(valueAsName);
            if (fieldInfo == default(FieldInfo))
                return null;

            // A member without a DescriptionAttribute returns null here instead of its name, so
            // callers must handle null.
            DescriptionAttribute attribute = Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute?.Description;
        }
    }
}
