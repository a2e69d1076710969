/*
 * Describes a numeric field's precision, range, default and optional units and device, with Type
 * preset to Number.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public class NumberFieldModel : FieldModelBase
    {
        public NumberFieldModel()
        {
            Type = FieldType.Number;
        }

        /// <summary>
        /// Like the unit and device properties below, this is nullable, so null means no value was
        /// given.
        /// </summary>
        public int? Scale { get; set; }
        public double? DefaultValue { get; set; }
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public NumberType NumberType { get; set; }
        public DistanceUnit? DistanceUnit { get; set; }
        public AngleUnit? AngleUnit { get; set; }
        public MeasuringDeviceType? MeasuringDevice { get; set; }
    }
}
