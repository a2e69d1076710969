/*
 * Appends SQL clauses to one StringBuilder in call order and returns itself for chaining, so
 * callers must call the methods in the order the SQL needs; nothing checks that order. Table
 * names, ORDER BY text and column names go in verbatim. Only values from Parameters become ?
 * placeholders, which Parameters.Bind later fills in the same order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Fusion.Data.Query {
    /// <summary>
    ///   Builds the text of an SQL statement clause by clause; values are left as <c>?</c> parameters.
    /// </summary>
    public class QueryBuilder {
        readonly StringBuilder sql = new StringBuilder();

        public QueryBuilder Select(IEnumerable<Column> columns) {
            return Append("SELECT ", string.Join(", ", columns.Select(i => i.Name)));
        }

        public QueryBuilder Insert() {
            return Append("INSERT");
        }

        public QueryBuilder OrIgnore() {
            return Append(" OR IGNORE");
        }

        public QueryBuilder OrReplace() {
            return Append(" OR REPLACE");
        }

        public QueryBuilder Into(string table) {
            return Append(" INTO ", table);
        }

        /// <summary>
        /// Writes one ? per column, in the same order as the names, so columns a and b give " (a,
        /// b) VALUES (?, ?)".
        /// </summary>
        public QueryBuilder Values(Parameters columns) {
            return Append(" (", string.Join(", ", columns), ") VALUES (", string.Join(", ", columns.Select(i => "?")), ")");
        }

        public QueryBuilder Update(string table) {
            return Append("UPDATE ", table);
        }

        public QueryBuilder Set(Parameters columns) {
            return Append(" SET ", string.Join(", ", columns.Select(i => i + " = ?")));
        }

        public QueryBuilder Delete() {
            return Append("DELETE");
        }

        public QueryBuilder From(string table) {
            return Append(" FROM ", table);
        }

        /// <summary>
        /// Joins the equality tests with AND; an empty Parameters leaves " WHERE " with nothing
        /// after it.
        /// </summary>
        public QueryBuilder Where(Parameters where) {
            return Append(" WHERE ", string.Join(" AND ", where.Select(i => i + " = ?")));
        }

        public QueryBuilder OrderBy(string orderBy) {
            return Append(" ORDER BY ", orderBy);
        }

        /// <summary>
        /// Formats with the invariant culture so the numbers carry no culture-specific digits or
        /// separators.
        /// </summary>
        public QueryBuilder Limit(int limit, int offset) {
            return Append(" LIMIT ", limit.ToString(CultureInfo.InvariantCulture), " OFFSET ", offset.ToString(CultureInfo.InvariantCulture));
        }

        public override string ToString() {
            return sql.ToString();
        }

        QueryBuilder Append(params string[] parts) {
            foreach(var part in parts) {
                sql.Append(part);
            }

            return this;
        }
    }
}
