/*
 * Accepts an int only when it lies from 0 through 0xFFFFFF (16777215), the range of 24 bits.
 */
using System.ComponentModel.DataAnnotations;

namespace Connect.Maps.WebAPI.DTOs
{
    public class ColorAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            // Unboxing throws for null or non-int input rather than returning false.
            var val = (int)value;
            return (val >= 0 && val <= 0xFFFFFF);
        }
    }
}
