using System;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// Marks a non-public property that <see cref="JsonSerializerGlobal.DefaultOptions"/> reads and
    /// writes like a public one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class JsonIncludeNonPublicAttribute : Attribute
    {
    }
}
