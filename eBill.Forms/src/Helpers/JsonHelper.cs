using System.Collections.Generic;
using RaltaTix.Redux;

namespace eBill.Forms.Helpers
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    public class JsonHelper
    {
        public static void ConfigureDefaultJsonSerializer()
        {
            var settings =
                new JsonSerializerSettings
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Unspecified,
                    ContractResolver = new NullToEmptyListResolver(),
                    ObjectCreationHandling = ObjectCreationHandling.Replace
                };

            // Replaces the global defaults, so every JsonConvert call without its own settings
            // uses these.
            JsonConvert.DefaultSettings = () => settings;
        }

        /// <summary>
        ///     Sometimes the API wants a List param and passing null will result in an error.
        ///     This class returns an empty List instead of null and only for List props which are the only ones the API expects
        /// </summary>
        private class NullToEmptyListResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(
                System.Reflection.MemberInfo member,
                MemberSerialization memberSerialization)
            {
                var prop = base.CreateProperty(member, memberSerialization);
                var propType = prop.PropertyType;

                // Only List<T> itself matches; IList<T>, arrays and subclasses of List<T> keep
                // normal null handling.
                if (propType.IsGenericType && propType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    // Populate fills a missing list from its default value during reads and omits
                    // the property when writing if it equals that default.
                    prop.DefaultValueHandling = DefaultValueHandling.Populate;
                }

                return prop;
            }

            protected override IValueProvider CreateMemberValueProvider(System.Reflection.MemberInfo member)
            {
                var baseValueProvider = base.CreateMemberValueProvider(member);

                // Fields are left with the base provider, so a null List field is read and written
                // as null.
                if (member.MemberType == System.Reflection.MemberTypes.Property)
                {
                    var propertyInfo = (System.Reflection.PropertyInfo)member;
                    var propertyType = propertyInfo.PropertyType;

                    if (propertyType.IsGenericType &&
                        propertyType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        // A new empty list is handed out for each null value, so no two objects
                        // share the same list.
                        return new EmptyListValueProvider(baseValueProvider, propertyType);
                    }
                }

                return baseValueProvider;
            }

            private class EmptyListValueProvider : IValueProvider
            {
                private readonly IValueProvider _InnerProvider;
                private readonly Type _ListType;

                public EmptyListValueProvider(IValueProvider innerProvider, Type listType)
                {
                    this._InnerProvider = innerProvider;
                    // Needs a public parameterless constructor, which List<T> has.
                    this._ListType = listType;
                }

                public void SetValue(object target, object value)
                {
                    // A null read from JSON is stored as a new empty list.
                    this._InnerProvider.SetValue(target, value ?? Activator.CreateInstance(this._ListType));
                }

                public object GetValue(object target)
                {
                    // A null list is serialised as [] instead of null.
                    return this._InnerProvider.GetValue(target) ?? Activator.CreateInstance(this._ListType);
                }
            }
        }
    }
}
