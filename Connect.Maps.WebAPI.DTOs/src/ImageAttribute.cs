/*
 * Accepts a value only when it decodes as Base64, and any exception during decoding makes
 * validation fail.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Connect.Maps.WebAPI.DTOs
{
    public class ImageAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            try
            {
                // The cast is inside the try, so a non-string throws InvalidCastException and null
                // throws ArgumentNullException, and both are caught as invalid.
                Convert.FromBase64String((string)value);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
