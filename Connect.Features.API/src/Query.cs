/*
 * Query model in which filters form a tree, with And and Or clauses holding nested clauses and
 * FilterCondition as the leaf comparing a field to an operand. Query combines such filters with
 * sort keys, a field list and a CRS; Aggregation reuses the same Clause arrays.
 */
using NetTopologySuite.CoordinateSystems;

namespace Connect.Features.API
{
    /// <summary>
    /// Empty base, so any clause array can mix And, Or and condition nodes.
    /// </summary>
    public abstract class Clause { }

    public class AndClause : Clause
    {
        public Clause[] And { get; set; }
    }

    public class OrClause : Clause
    {
        public Clause[] Or { get; set; }
    }

    public enum FilterConditionOperator
    {
        EQ,
        LT,
        GT,
        LTEQ,
        GTEQ,
        NE,
        LIKE,
        OVERLAPS,
        EXISTS,
        NOTEXISTS
    }

    public class FilterCondition : Clause
    {
        public FilterConditionOperator Operator { get; set; }
        public string Field { get; set; }
        public object Operand { get; set; }
    }

    public enum SortOrder
    {
        Ascending,
        Descending
    }

    public class SortBy
    {
        public string Field { get; set; }
        public SortOrder Order { get; set; }
    }

    public class Query
    {
        public Clause[] Filter { get; set; }
        public SortBy[] SortBy { get; set; }
        public string[] Fields { get; set; }
        public ICRSObject Crs { get; set; }
    }
}
