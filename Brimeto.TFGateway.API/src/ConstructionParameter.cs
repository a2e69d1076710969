/*
 * Pairs a numeric value with its accuracy, both plain doubles, for use in
 * CompoundConstruction.Parameters.
 */
namespace Brimeto.TFGateway.API
{
    public class ConstructionParameter
    {
        public double Value
        {
            get; set;
        }

        public double Accuracy
        {
            get;
            set;
        }
    }
}
