using Newtonsoft.Json;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Describes an auto-filled field
    /// </summary>
    public class AutoFieldModel : FieldModelBase
    {
        /// <summary>
        /// Constructor. Set type to FieldType.Autofield.
        /// </summary>
        public AutoFieldModel()
        {
            Type = FieldType.Autofield;
        }

        /// <summary>
        /// Model Type the auto field represents
        /// </summary>
        public AutoFieldModelType ModelType { get; set; }

        /// <summary>
        /// Specifies whether this field should be visible in the UI.
        /// </summary>
        public bool IsVisible { get; set; }
    }

    /// <summary>
    /// Describes a date auto field
    /// </summary>
    public class DateTimeAutoFieldModel : AutoFieldModel
    {
        /// <summary>
        /// UTC time or local time
        /// </summary>
        public bool IsUTC { get; set; }
    }

    /// <summary>
    /// Describes a measurement auto field
    /// </summary>
    public class MeasureAutoFieldModel : AutoFieldModel
    {
        /// <summary>
        /// Unit of measurement
        /// </summary>
        public DistanceUnit Unit { get; set; }
    }

    /// <summary>
    /// Describes an increment auto field
    /// </summary>
    public class IncrementAutoFieldModel : AutoFieldModel
    {
        /// <summary>
        /// Starting value
        /// </summary>
        public string StartValue { get; set; }

        /// <summary>
        /// Increment or Decrement
        /// </summary>
        public bool Decrement { get; set; }
    }
}
