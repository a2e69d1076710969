using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Compares field models by identifier or by name.
    /// </summary>
    public class FieldModelBaseEqualityComparer : IEqualityComparer<FieldModelBase>
    {
        /// <summary>
        /// Two fields are equal when they share either their Uuid or their name.
        /// </summary>
        public virtual bool Equals(FieldModelBase x, FieldModelBase y)
        {
            return x.Uuid == y.Uuid || x.Name == y.Name;
        }

        /// <summary>
        /// Fields match on Uuid or name, so neither can contribute to a consistent hash.
        /// </summary>
        public virtual int GetHashCode(FieldModelBase obj)
        {
            return 0;
        }
    }

    /// <summary>
    /// Compares field models by identity and by the parts of their schema that affect stored data.
    /// </summary>
    public class FieldModelBaseSchemaEqualityComparer : FieldModelBaseEqualityComparer
    {
        /// <summary>
        /// Two fields are equal when they match by identity and have the same schema.
        /// </summary>
        public override bool Equals(FieldModelBase x, FieldModelBase y)
        {
            var equal = base.Equals(x, y);
            if (!equal || x.Type != y.Type)
            {
                return false;
            }

            switch (x.Type)
            {
                case FieldType.Number:
                    var left = x as NumberFieldModel;
                    var right = y as NumberFieldModel;
                    return left.NumberType == right.NumberType
                        && left.DistanceUnit.Equals(right.DistanceUnit)
                        && left.AngleUnit.Equals(right.AngleUnit)
                        && left.MeasuringDevice.Equals(right.MeasuringDevice);
                case FieldType.Autofield:
                    return (x as AutoFieldModel).ModelType == (y as AutoFieldModel).ModelType;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Hash code including the schema parts of the field.
        /// </summary>
        public override int GetHashCode(FieldModelBase obj)
        {
            var hash = base.GetHashCode(obj);

            switch (obj.Type)
            {
                case FieldType.Number:
                    var number = obj as NumberFieldModel;
                    return hash + number.NumberType.GetHashCode() + number.DistanceUnit.GetHashCode() + number.AngleUnit.GetHashCode() + number.MeasuringDevice.GetHashCode();
                case FieldType.Autofield:
                    return hash + (obj as AutoFieldModel).ModelType.GetHashCode();
                default:
                    return hash;
            }
        }
    }
}
