using Connect.Maps.WebAPI.DTOs.Responses;
using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoFormValidationResult : GeoValidationResult
    {
        public GeoFormValidationState State { get; set; }
    }

    public class GeoFormValidationState
    {
        // Contains forms which were previously created, or relocated. Allows us to detect cross-form relocation.
        public Dictionary<string, GeoForm> ExistingForms { get; set; }
    }
}
