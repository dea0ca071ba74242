/*
 * Validation attribute that requires exactly one of the named properties on the validated object
 * to be filled. It ignores the value passed in and reads each property by reflection from
 * ObjectInstance.
 */
using System.ComponentModel.DataAnnotations;

namespace Com.Brimedor.Infrastructure.Helpers
{
    public class ExclusivePropertyAttribute : ValidationAttribute
    {
        private readonly string[] _propertiesToCheck;

        public ExclusivePropertyAttribute(params string[] propertiesToCheck)
        {
            _propertiesToCheck = propertiesToCheck;
        }

        protected override ValidationResult? IsValid(object value, ValidationContext validationContext)
        {
            var instance = validationContext.ObjectInstance;
            int filledPropertiesCount = 0;

            foreach (var propertyName in _propertiesToCheck)
            {
                var property = instance.GetType().GetProperty(propertyName);
                // A name that matches no public property is skipped without error, so a misspelled
                // name simply never counts.
                if (property != null)
                {
                    var propertyValue = property.GetValue(instance);
                    // Filled means non-null with a non-blank ToString, so a numeric 0 or false
                    // counts. For example, A="x" and B="  " give a count of 1, which passes.
                    if (propertyValue != null && !string.IsNullOrWhiteSpace(propertyValue.ToString()))
                    {
                        filledPropertiesCount++;
                    }
                }
            }

            if (filledPropertiesCount == 0)
            {
                return new ValidationResult($"Au moins une des propriétés {string.Join(", ", _propertiesToCheck)} est obligatoire.");
            }

            if (filledPropertiesCount > 1)
            {
                return new ValidationResult($"Spécifiez exactement une des propriétés {string.Join(", ", _propertiesToCheck)}.");
            }

            return ValidationResult.Success;
        }
    }
}
