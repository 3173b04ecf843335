using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using IXRARIX.Core.Units;
using IXRARIX.Core.Utility.Reflection;

namespace IXRARIX.Core.Utility
{
    /// <summary>
    /// Reads the attributes that describe properties to the user. An attribute declared on an interface
    /// property also counts for the property that implements it.
    /// </summary>
    public static class ReflectionUtility
    {
        /// <summary>
        /// The public properties shown to the user, in declaration order: every public instance property (for an
        /// interface, those of its base interfaces too) without [Browsable(false)].
        /// </summary>
        public static IEnumerable<PropertyInfo> BrowsableProperties(this Type type)
        {
            var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).AsEnumerable();
            if (type.IsInterface)
                properties = properties.Concat(type.GetInterfaces().SelectMany(i => i.GetProperties()));
            return properties
                .Where(p => p.GetIndexParameters().Length == 0)
                .Where(p => p.FindAttribute<BrowsableAttribute>(true, true)?.Browsable ?? true)
                .ToList();
        }

        /// <summary>
        /// The type's own [DisplayName], else its name.
        /// </summary>
        public static string DisplayName(this Type type)
        {
            return type.GetCustomAttribute<DisplayNameAttribute>(false)?.DisplayName ?? type.Name;
        }

        public static string PropertyDisplayName(this PropertyInfo property)
        {
            return property.FindAttribute<DisplayNameAttribute>(true, true)?.DisplayName ?? property.Name;
        }

        public static string PropertyDescription(this PropertyInfo property)
        {
            return property.FindAttribute<DescriptionAttribute>(true, true)?.Description ?? string.Empty;
        }

        /// <summary>
        /// The [Category], else the property grid's default category.
        /// </summary>
        public static string PropertyCategory(this PropertyInfo property)
        {
            return (property.FindAttribute<CategoryAttribute>(true, true) ?? CategoryAttribute.Default).Category;
        }

        /// <summary>
        /// The unit of [Units], else unitless.
        /// </summary>
        public static ETUnit GetETUnit(this PropertyInfo property)
        {
            return property.FindAttribute<UnitsAttribute>(true, true)?.Unit ?? ETUnit.UNITLESS_UNIT;
        }

        /// <summary>
        /// The property's value on source as the user reads it: a number in the current unit style (with its unit
        /// label when showUnit), anything else as its text, and nothing for a null value.
        /// </summary>
        public static string DisplayValue(this PropertyInfo property, object source, bool showUnit)
        {
            object value = property.GetValue(source);
            if (value is double number)
                return Unit.show(property.GetETUnit(), number, ETUnitFormat.NICE_UNIT, -1, showUnit ? ETShowUnit.SHOW_UNIT : ETShowUnit.NO_UNIT);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The attribute on the property (inherit: also on the property it overrides) or, with searchInterfaces,
        /// on the property of the same name in an interface of the type it was read from; null when there is none.
        /// </summary>
        public static T FindAttribute<T>(this PropertyInfo property, bool inherit, bool searchInterfaces) where T : Attribute
        {
            var attribute = property.GetCustomAttribute<T>(inherit);
            if (attribute != null || !searchInterfaces || property.ReflectedType == null)
                return attribute;
            return property.ReflectedType.GetInterfaces()
                .Select(i => i.GetProperty(property.Name)?.GetCustomAttribute<T>(inherit))
                .FirstOrDefault(a => a != null);
        }
    }

    public static class ReflectionUtility<T>
    {
        /// <summary>
        /// Every type of T's assembly that derives from or implements T, T itself left out.
        /// </summary>
        public static IEnumerable<Type> DerivedTypes()
        {
            Type[] types;
            try
            {
                types = typeof(T).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Without the window libraries (the non-graphical run) the window types cannot load; the rest still can.
                types = e.Types.Where(type => type != null).ToArray();
            }
            return types.Where(type => type != typeof(T) && typeof(T).IsAssignableFrom(type));
        }
    }
}
