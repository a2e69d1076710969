/*
 * Aggregation operators an Aggregation can apply to its field.
 */
namespace Connect.Features.API
{
    public enum AggregationOperator
    {
        Max,
        Min,
        GeoBounds,
        Count,
        Distinct
    }
}
