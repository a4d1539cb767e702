namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// A marker attribute with no members, recognised by its full name in this namespace.
    /// </summary>
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
