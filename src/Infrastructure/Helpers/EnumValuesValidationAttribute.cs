/*
 * Validation attribute that accepts a property value only if it names members of a given enum.
 * Null passes, and a string must match a member name exactly, with case. A collection passes only
 * if every item's ToString does, so an empty collection passes.
 */
using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Com.Brimedor.Infrastructure.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public class EnumValuesValidationAttribute : ValidationAttribute
    {
        private readonly Type _enumType;

        public EnumValuesValidationAttribute(Type enumType)
        {
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Le type doit être une énumération");
            }

            _enumType = enumType;
        }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return true; // Permet des valeurs nulles
            }

            // The string test must come before the IEnumerable test, because a string is itself an
            // IEnumerable of chars.
            if (value is string name)
            {
                return Enum.GetNames(_enumType).Contains(name);
            }

            if (value is IEnumerable enumerable)
            {
                var enumValues = Enum.GetNames(_enumType);

                foreach (var item in enumerable)
                {
                    if (item is null || !enumValues.Contains(item.ToString()))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}
