/*
 * Field definitions in two shapes. GeoField is a resource that lists the applications it is
 * attached to. GeoApplicationField is the same field viewed from inside an application: it is not
 * a resource, so it declares its own Id, and it adds the layout schema, validation rule,
 * transformation rule and categories for that application.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoField : GeoResource
    {
        public string FieldType { get; set; }
        public Guid Uuid { get; set; }
        public GeoFieldApplication[] Applications { get; set; }
        public string Schema { get; set; }
        public bool IsDefault { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }

    public class GeoApplicationField
    {
        public string Id { get; set; }
        public string FieldType { get; set; }
        public Guid Uuid { get; set; }
        public string Schema { get; set; }
        public bool IsDefault { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string LayoutSchema { get; set; }
        public string ValidationRule { get; set; }
        public string FieldTransformationRule { get; set; }
        public string[] Categories { get; set; }
    }
}
