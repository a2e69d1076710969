/*
 * Aggregation request: operator applied to a field, optionally narrowed by filter clauses.
 */
namespace Connect.Features.API
{
    public class Aggregation
    {
        public AggregationOperator Operator { get; set; }

        public string Field { get; set; }

        public Clause[] Filter { get; set; }
    }
}
