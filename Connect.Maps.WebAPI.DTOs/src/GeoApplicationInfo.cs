/*
 * Plain holder for category, subcategory, layout schema, rule strings and an array of field
 * categories, with no logic or validation.
 */
namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoApplicationInfo
    {
        public string Category { get; set; }
        public string Subcategory { get; set; }

        public string LayoutSchema { get; set; }

        public string ValidationRule { get; set; }

        public string FieldTransformationRule { get; set; }
        public string[] FieldCategories { get; set; }


    }
}
