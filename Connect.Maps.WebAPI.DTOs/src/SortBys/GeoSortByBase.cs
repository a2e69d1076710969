/*
 * Base for sort requests. It holds the requested field names and the direction, and checks the
 * names against the supported list each subclass passes in.
 */
using System.Collections.Generic;
using System.Linq;

namespace Connect.Maps.WebAPI.DTOs.SortBys
{
    public abstract class GeoSortByBase
    {
        private readonly IReadOnlyCollection<string> _supportedFields;

        protected GeoSortByBase(IReadOnlyCollection<string> supportedFields)
        {
            _supportedFields = supportedFields;
        }

        public bool Validate(out string errorMsg)
        {
            errorMsg = string.Empty;
            // A null Fields passes, and so does an empty array, since All is true with no
            // elements. Matching is exact and case-sensitive, e.g. "name" fails against "Name".
            // Repeated names are accepted.
            var isValid = Fields == null || Fields.All(f => _supportedFields.Any(s => s == f));
            if (!isValid)
            {
                // The message lists every supported name joined by commas, so a caller can see the
                // valid options.
                errorMsg = $"One or more than one unsupported sorting fields found during validation. Supported Fields : {string.Join(",", _supportedFields)}";
            }
            return isValid;
        }

        public string[] Fields { get; set; }
        public bool Descending { get; set; }
    }
}
