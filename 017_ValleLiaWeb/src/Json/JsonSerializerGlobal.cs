/*
 * Builds one shared, read-only JsonSerializerOptions whose resolver runs two modifiers on each
 * type's contract. The first gives a factory to types whose only parameterless constructor is
 * non-public. The second adds marked non-public properties with their names, accessors and
 * converters. Enums are read and written as names.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace ValleLia.Web.Json
{
    /// <summary>
    /// The options every web client reads and writes its service's JSON with. Model classes keep
    /// their parameterless constructor private and may mark non-public properties with
    /// <see cref="JsonIncludeNonPublicAttribute"/>; both are honoured here.
    /// </summary>
    public static class JsonSerializerGlobal
    {
        /// <summary>
        /// Created once, on first use of the class, and then frozen, so no converter or setting can
        /// be added to it afterwards.
        /// </summary>
        public static JsonSerializerOptions DefaultOptions { get; } = CreateDefaultOptions();

        private static JsonSerializerOptions CreateDefaultOptions()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            // Modifiers run in the order added, each time the resolver builds a type's contract.
            resolver.Modifiers.Add(UseNonPublicConstructor);
            resolver.Modifiers.Add(IncludeNonPublicProperties);
            var options = new JsonSerializerOptions { TypeInfoResolver = resolver };
            options.Converters.Add(new JsonStringEnumConverter());
            options.MakeReadOnly();
            return options;
        }

        /// <summary>
        /// A type with no public constructor is created through its non-public parameterless one.
        /// </summary>
        private static void UseNonPublicConstructor(JsonTypeInfo typeInfo)
        {
            // Only object contracts without a factory are changed: a public parameterless
            // constructor already supplies one, and abstract types cannot be created.
            if (typeInfo.Kind != JsonTypeInfoKind.Object || typeInfo.CreateObject != null || typeInfo.Type.IsAbstract)
            {
                return;
            }
            const BindingFlags instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var constructors = typeInfo.Type.GetConstructors(instance);
            // Any public constructor, even one with parameters, leaves the type to the
            // serializer's default handling.
            if (constructors.Any(c => c.IsPublic))
            {
                return;
            }
            var constructor = constructors.FirstOrDefault(c => c.GetParameters().Length == 0);
            if (constructor != null)
            {
                typeInfo.CreateObject = () => constructor.Invoke(null);
            }
        }

        /// <summary>
        /// Adds the non-public properties that carry <see cref="JsonIncludeNonPublicAttribute"/>,
        /// named by their <see cref="JsonPropertyNameAttribute"/>.
        /// </summary>
        private static void IncludeNonPublicProperties(JsonTypeInfo typeInfo)
        {
            if (typeInfo.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            // Base types are walked with DeclaredOnly because GetProperties on a derived type does
            // not return a base's private properties; this way each property is seen once, on the
            // type that declares it.
            for (var type = typeInfo.Type; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (property.GetCustomAttribute<JsonIncludeNonPublicAttribute>() == null)
                    {
                        continue;
                    }
                    var name = property.GetCustomAttribute<JsonPropertyNameAttribute>()?.Name ?? property.Name;
                    // A name already in the contract wins, whether it came from a public property
                    // or from a more derived type visited first.
                    if (typeInfo.Properties.Any(p => p.Name == name))
                    {
                        continue;
                    }
                    var info = typeInfo.CreateJsonPropertyInfo(property.PropertyType, name);
                    var getter = property.GetGetMethod(true);
                    var setter = property.GetSetMethod(true);
                    if (getter != null)
                    {
                        // Without a getter the property is only read from JSON; without a setter
                        // it is only written.
                        info.Get = target => getter.Invoke(target, null);
                    }
                    if (setter != null)
                    {
                        info.Set = (target, value) => setter.Invoke(target, new[] { value });
                    }
                    var converter = property.GetCustomAttribute<JsonConverterAttribute>();
                    if (converter?.ConverterType != null)
                    {
                        // Properties added by hand skip the serializer's attribute handling, so a
                        // JsonConverter attribute is applied here; its converter type needs a
                        // public parameterless constructor.
                        info.CustomConverter = (JsonConverter)Activator.CreateInstance(converter.ConverterType);
                    }
                    typeInfo.Properties.Add(info);
                }
            }
        }
    }
}
