/*
 * Carries an optional Role filter as a string, tagged with EnumValuesValidation for the Role enum.
 */
using Com.Brimedor.Domains.Enums;
using Com.Brimedor.Infrastructure.Helpers;
using Newtonsoft.Json;

namespace Com.Brimedor.Domains.Models.Request
{
    public class CountRequest
    {
        [EnumValuesValidation(typeof(Role))]
        public string? Role { get; set; }
    }
}
