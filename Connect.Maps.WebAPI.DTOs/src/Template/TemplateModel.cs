using System;
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.WebAPI.DTOs.Template.Rule;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Describes a template
    /// </summary>
    public class TemplateModel
    {
        /// <summary>
        /// Maximum length of the template name property.
        /// </summary>
        public const int MAXIMUM_TEMPLATE_NAME_LENGTH = 255;
        /// <summary>
        /// Name of the template
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Geometry type
        /// </summary>
        public GeoGeometryType GeometryType { get; set; }

        /// <summary>
        /// Hex colour for display (#FF0000)
        /// </summary>
        public string GeometryColorHexRGB { get; set; }

        /// <summary>
        /// Whether this template's geometry can be collected with Collect
        /// </summary>
        public bool GeometryCollectionRequired { get; set; }

        /// <summary>
        /// Accuracy limit of this template's geometry
        /// </summary>
        public double AccuracyLimit { get; set; }

        /// <summary>
        /// Allow override of this template's accuracy limit
        /// </summary>
        public bool AllowOverrideForAccuracyLimit { get; set; }

        /// <summary>
        /// Lock the schema (no modification of fields or groups)
        /// </summary>
        public bool LockedSchema { get; set; }

        /// <summary>
        /// The list of fields in this template
        /// </summary>
        public IList<FieldModelBase> Fields { get; set; }

        /// <summary>
        /// Retrieve unique fields, i.e. with unique name
        /// </summary>
        /// <returns>Unique fields</returns>
        public IList<FieldModelBase> GetUniqueFields()
        {
            var set = new HashSet<string>();

            return Fields?.Where(f => set.Add(f.Name.ToLower())).ToList() ?? new List<FieldModelBase>();
        }


        /// <summary>
        /// The list of groups in this template
        /// </summary>
        public IList<GroupModel> Groups { get; set; }

        /// <summary>
        /// The list of rules in this template
        /// </summary>
        public IList<RuleModel> Rules { get; set; }

        /// <summary>
        /// The review fields for this template.
        /// </summary>
        public ReviewModel Review { get; set; }

        /// <summary>
        /// Whether this template has a separate form update flow; if false, the existing flow is used for updates as well as creation.
        /// </summary>
        public bool UseSeparateUpdateWorkflow { get; set; }

        /// <summary>
        /// Template status (only valid for a published or draft series)
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Evaluate the delta between this template and another, and determine which fields have been added, removed or schema modified.
        /// Used when moving data from one template to another.
        /// </summary>
        /// <param name="other">Template to compare to</param>
        /// <param name="geometryTypeModified">True if geometry type has changed</param>
        /// <param name="additions">Fields removed from the other template</param>
        /// <param name="removals">Fields added to the other template</param>
        /// <param name="schemaModified">Fields modified in the other template with a schema change.</param>
        public void GetDeltas(TemplateModel other, out bool geometryTypeModified, out IEnumerable<FieldModelBase> additions, out IEnumerable<FieldModelBase> removals, out IEnumerable<FieldModelBase> schemaModified)
        {

            geometryTypeModified = GeometryType != other.GeometryType;

            additions = new FieldModelBase[0];
            removals = new FieldModelBase[0];
            schemaModified = new FieldModelBase[0];

            if (Fields != null && other.Fields != null)
            {
                var intersection = Fields.Intersect(other.Fields, new FieldModelBaseEqualityComparer()).ToArray();

                var schemaIntersect = Fields.Intersect(other.Fields, new FieldModelBaseSchemaEqualityComparer());

                additions = Fields.Except(intersection, new FieldModelBaseEqualityComparer());
                removals = other.Fields.Except(intersection, new FieldModelBaseEqualityComparer());
                schemaModified = intersection.Except(schemaIntersect, new FieldModelBaseSchemaEqualityComparer());

            }
            // Removed all fields
            else if (Fields == null && other.Fields != null)
            {
                removals = other.Fields;
            }
            // Added all fields
            else if (Fields != null && other.Fields == null)
            {
                additions = Fields;
            }
        }
    }
}
