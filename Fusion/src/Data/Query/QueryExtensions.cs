/*
 * Runs SELECT, INSERT, UPDATE and DELETE against a Sqlite connection. Each one builds its SQL with
 * QueryBuilder, prepares it, binds Parameters and steps the statement. Rows come back in one of
 * two ways. A Results<T> list can write each column into a new T. Otherwise a lambda's parameter
 * names become the column names and its parameter types pick a reader for each column. The lambda
 * route caches its column list and readers per lambda method, so they are built once, and every
 * select is a lazy iterator whose statement lives only while the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Fusion.Data.Query {
    public static class QueryExtensions {
        /// <summary>
        /// Keyed by the delegate's MethodInfo; an entry depends only on that method's parameter
        /// names and types, so delegates of one method that capture different values share it.
        /// </summary>
        static readonly Dictionary<MethodInfo, CachedQuery> CachedQueries = new Dictionary<MethodInfo, CachedQuery>();
        /// <summary>
        /// Column readers for the types a lambda parameter may have; any other parameter type makes
        /// the lambda select throw ArgumentException. DateTime and TimeSpan are read from integer
        /// tick counts by the Statement getters.
        /// </summary>
        static readonly Dictionary<Type, Func<Sqlite.Statement, int, object>> ColumnToValue = new Dictionary<Type, Func<Sqlite.Statement, int, object>>() {
            { typeof(int), (s, i) => s.GetInt32(i) },
            { typeof(long), (s, i) => s.GetInt64(i) },
            { typeof(double), (s, i) => s.GetDouble(i) },
            { typeof(byte[]), (s, i) => s.GetBytes(i) },
            { typeof(string), (s, i) => s.GetString(i) },
            { typeof(DateTime), (s, i) => s.GetDateTime(i) },
            { typeof(TimeSpan), (s, i) => s.GetTimeSpan(i) },
        };

        /// <summary>
        /// Each typed overload only fixes the lambda's arity and passes it as a plain Delegate to
        /// the private Select below. Parameter names must match column names, e.g. (long id, string
        /// name) =&gt; ... reads columns id and name, in that order. Up to ten columns are
        /// supported this way.
        /// </summary>
        public static IEnumerable<TResult> Select<T1, TResult>(this Sqlite database, string table, Func<T1, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, TResult>(this Sqlite database, string table, Func<T1, T2, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, T3, TResult>(this Sqlite database, string table, Func<T1, T2, T3, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, T3, T4, TResult>(this Sqlite database, string table, Func<T1, T2, T3, T4, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, T3, T4, T5, TResult>(this Sqlite database, string table, Func<T1, T2, T3, T4, T5, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, T3, T4, T5, T6, TResult>(this Sqlite database, string table, Func<T1, T2, T3, T4, T5, T6, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, T3, T4, T5, T6, T7, TResult>(this Sqlite database, string table, Func<T1, T2, T3, T4, T5, T6, T7, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, T3, T4, T5, T6, T7, T8, TResult>(this Sqlite database, string table, Func<T1, T2, T3, T4, T5, T6, T7, T8, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult>(this Sqlite database, string table, Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        public static IEnumerable<TResult> Select<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult>(this Sqlite database, string table, Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, TResult> select, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0) {
            return Select<TResult>(database, table, select, where, orderBy, limit, offset);
        }

        /// <summary>
        /// Reads rows into new T instances; the selected columns and their order come from results,
        /// and results.Bind copies column i into the setter added i-th. Because this is an
        /// iterator, the null checks and the query itself run only when enumeration starts, not at
        /// the call.
        /// </summary>
        public static IEnumerable<T> Select<T>(this Sqlite database, string table, Results<T> results, Parameters where = null, string orderBy = null, int limit = 0, int offset = 0)
            where T : new() {

            if(table == null)
                throw new ArgumentNullException("table");
            if(results == null)
                throw new ArgumentNullException("results");

            var query = new QueryBuilder()
                .Select(results)
                .From(table);

            if(where != null)
                query.Where(where);
            if(orderBy != null)
                query.OrderBy(orderBy);
            // A limit of 0 or less adds no LIMIT clause, and offset is then ignored, e.g. limit 0
            // with offset 20 returns every row.
            if(limit > 0)
                query.Limit(limit, offset);

            // The statement is finalized when enumeration finishes or when the enumerator is
            // disposed early, for example by First() or by leaving a foreach.
            using(var statement = database.Prepare(query.ToString())) {
                if(where != null)
                    where.Bind(statement);

                while(statement.Execute()) {
                    // A fresh T per row, so objects already yielded are not overwritten by later
                    // rows.
                    var result = new T();
                    results.Bind(statement, result);
                    yield return result;
                }
            }
        }

        /// <summary>
        /// Inserts one row whose column names and values both come from columns; a SQLite error
        /// surfaces as IOException from Statement.Execute.
        /// </summary>
        public static void Insert(this Sqlite database, string table, Parameters columns) {
            if(table == null)
                throw new ArgumentNullException("table");
            if(columns == null)
                throw new ArgumentNullException("columns");

            var query = new QueryBuilder()
                .Insert()
                .Into(table)
                .Values(columns);

            using(var statement = database.Prepare(query.ToString())) {
                columns.Bind(statement);
                statement.Execute();
            }
        }

        /// <summary>
        /// Same as Insert but with OR IGNORE, so a row that breaks a constraint is skipped without
        /// an error.
        /// </summary>
        public static void InsertOrIgnore(this Sqlite database, string table, Parameters columns) {
            if(table == null)
                throw new ArgumentNullException("table");
            if(columns == null)
                throw new ArgumentNullException("columns");

            var query = new QueryBuilder()
                .Insert()
                .OrIgnore()
                .Into(table)
                .Values(columns);

            using(var statement = database.Prepare(query.ToString())) {
                columns.Bind(statement);
                statement.Execute();
            }
        }

        /// <summary>
        /// Same as Insert but with OR REPLACE, so a row that conflicts with the new one is replaced
        /// by it.
        /// </summary>
        public static void InsertOrReplace(this Sqlite database, string table, Parameters columns) {
            if(table == null)
                throw new ArgumentNullException("table");
            if(columns == null)
                throw new ArgumentNullException("columns");

            var query = new QueryBuilder()
                .Insert()
                .OrReplace()
                .Into(table)
                .Values(columns);

            using(var statement = database.Prepare(query.ToString())) {
                columns.Bind(statement);
                statement.Execute();
            }
        }

        /// <summary>
        /// where is required, so an update always has a filter.
        /// </summary>
        public static void Update(this Sqlite database, string table, Parameters columns, Parameters where) {
            if(table == null)
                throw new ArgumentNullException("table");
            if(columns == null)
                throw new ArgumentNullException("columns");
            if(where == null)
                throw new ArgumentNullException("where");

            var query = new QueryBuilder()
                .Update(table)
                .Set(columns)
                .Where(where);

            using(var statement = database.Prepare(query.ToString())) {
                // SET values are bound first; WHERE values are bound after them, with
                // columns.Count passed as their start. For example, two SET columns and one WHERE
                // value take indexes 0, 1 and 2, which BindParameter turns into SQLite's 1, 2 and
                // 3.
                columns.Bind(statement);
                where.Bind(statement, columns.Count);
                statement.Execute();
            }
        }

        /// <summary>
        /// where is required, so every delete built here is filtered.
        /// </summary>
        public static void Delete(this Sqlite database, string table, Parameters where) {
            if(table == null)
                throw new ArgumentNullException("table");
            if(where == null)
                throw new ArgumentNullException("where");

            var query = new QueryBuilder()
                .Delete()
                .From(table)
                .Where(where);

            using(var statement = database.Prepare(query.ToString())) {
                where.Bind(statement);
                statement.Execute();
            }
        }

        /// <summary>
        /// Backs the typed overloads. It maps the delegate's parameters to columns once. Then, for
        /// each row, it reads column i with the i-th reader and calls the delegate with the values
        /// in parameter order.
        /// </summary>
        static IEnumerable<T> Select<T>(Sqlite database, string table, Delegate select, Parameters where, string orderBy, int limit, int offset) {
            if(table == null)
                throw new ArgumentNullException("table");
            if(select == null)
                throw new ArgumentNullException("select");

            // The factory runs only on a cache miss; an unsupported parameter type throws inside
            // it, so such a lambda fails as soon as enumeration begins.
            var cached = CachedQueries.GetOrAdd(select.Method, method => {
                var parameters = method.GetParameters();
                return new CachedQuery {
                    Columns       = parameters.Select(i => new Column(i.Name)).ToArray(),
                    ColumnToValue = parameters.Select(parameter => {
                        var value = ColumnToValue.GetValueOrDefault(parameter.ParameterType);
                        if(value == null)
                            throw new ArgumentException("Type {0} for column {1} is not supported.".FormatInvariant(parameter.ParameterType, parameter.Name));

                        return value;
                    }).ToArray(),
                };
            });

            var query = new QueryBuilder()
                .Select(cached.Columns)
                .From(table);

            if(where != null)
                query.Where(where);
            if(orderBy != null)
                query.OrderBy(orderBy);
            if(limit > 0)
                query.Limit(limit, offset);

            using(var statement = database.Prepare(query.ToString())) {
                if(where != null)
                    where.Bind(statement);

                // One argument array is reused for every row; each row overwrites all of its slots
                // before the delegate is called.
                var results = new object[cached.Columns.Length];
                while(statement.Execute()) {
                    for(var i = 0; i < results.Length; i++) {
                        results[i] = cached.ColumnToValue[i](statement, i);
                    }

                    // DynamicInvoke is late-bound, so a reader's boxed value must have exactly the
                    // parameter's type; the ColumnToValue keys keep the two equal.
                    yield return (T)select.DynamicInvoke(results);
                }
            }
        }

        /// <summary>
        /// Per-method cache entry; Columns and ColumnToValue are parallel arrays, and index i of
        /// both belongs to the delegate's i-th parameter.
        /// </summary>
        class CachedQuery {
            public Column[] Columns { get; set; }
            public Func<Sqlite.Statement, int, object>[] ColumnToValue { get; set; }
        }
    }
}
