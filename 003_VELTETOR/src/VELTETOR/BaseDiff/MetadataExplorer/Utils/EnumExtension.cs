using System;
using System.ComponentModel;
using System.Reflection;

namespace VELTETOR.BaseDiff.MetadataExplorer.Utils
{
    /// <summary>
    /// Extension methodes for Enum
    /// </summary>
    public static class EnumExtension
    {
        /// <summary>
        /// Get the <see cref="DescriptionAttribute"/> of the specified <see cref="Enum"/>.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string GetDescription(this Enum value)
        {
            // A flags combination or an undefined numeric value has no matching field, so it falls
            // through to ToString().
            FieldInfo field = value.GetType().GetField(value.ToString());

            if (field != null)
            {
                DescriptionAttribute attribute = field.GetCustomAttribute<DescriptionAttribute>();
                if (attribute != null)
                {
                    return attribute.Description;
                }
            }

            // Fallback when there is no field or no DescriptionAttribute, e.g. "MSSQL" for an
            // undecorated member.
            return value.ToString();
        }
    }
}
