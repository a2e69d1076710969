/*
 * Attaches a field to an application category and subcategory, holding the layout schema,
 * validation rule, transformation rule and field categories for that link.
 */
namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoFieldApplication
    {
        public string Id { get; set; }
        public string FieldId { get; set; }
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public string LayoutSchema { get; set; }
        public string ValidationRule { get; set; }
        public string FieldTransformationRule { get; set; }
        public string[] FieldCategories { get; set; }
    }
}
