/*
 * Validates and stores the exclusion names that a list request sends. The generic subclass
 * supplies an enum's member names as the allowed set. TryAssign checks the incoming strings
 * against that set and keeps them only when all of them match, and Excludes converts the kept
 * strings to enum values on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;

namespace Connect.Maps.WebAPI.DTOs.Excludes
{
    public abstract class GeoExcludesBase
    {
        protected string[] _excludes;
        private readonly IReadOnlyCollection<string> _supportedExcludes;

        protected GeoExcludesBase(IReadOnlyCollection<string> supportedExcludes)
        {
            _supportedExcludes = supportedExcludes;
        }

        private bool Validate(string[] excludes, out string errorMsg)
        {
            errorMsg = string.Empty;

            // Null and empty arrays pass, and duplicates are allowed. Matching is exact and
            // case-sensitive: for GeoTemplateExcludes, "olderversions" fails while "OlderVersions"
            // passes.
            var isValid = excludes == null || excludes.All(f => _supportedExcludes.Any(s => s == f));

            if (!isValid)
            {
                errorMsg =
                    $"One or more than one unsupported excludes found during validation. Supported Excludes : {string.Join(",", _supportedExcludes)}";
            }

            return isValid;
        }

        public bool TryAssign(string[] excludes, out string errorMsg)
        {
            if (!Validate(excludes, out errorMsg))
            {
                // A rejected call leaves any earlier assignment in place.
                return false;
            }

            // Keeps the caller's array itself rather than a copy.
            _excludes = excludes;

            return true;
        }
    }

    public abstract class GeoExcludesBase<T> : GeoExcludesBase where T : struct
    {
        protected GeoExcludesBase()
            : base(Enum.GetNames(typeof(T)))
        {
        }

        /// <summary>
        /// When nothing has been assigned, this yields an empty array.
        /// </summary>
        public T[] Excludes =>
            (_excludes ?? new string[0])
                .Select(r => r.ToEnum<T>())
                .ToArray();
    }
}
