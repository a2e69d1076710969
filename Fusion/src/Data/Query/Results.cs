/*
 * Holds an ordered list of named result columns for the Results<T> select. Each entry pairs a
 * column name with a reader for one SQLite type and a setter on T. Bind walks the list and reads
 * column baseIndex + i into the i-th setter, so the order of Add calls must match the selected
 * column order.
 */
using System.Collections.Generic;

namespace Fusion.Data.Query {
    public class Results<T> : IEnumerable<Result<T>> {
        readonly List<Result<T>> results = new List<Result<T>>();

        public int Count {
            get { return results.Count; }
        }

        /// <summary>
        /// Each Add overload wraps the typed setter in a Result&lt;T&gt; that reads its column with
        /// the matching Statement getter, e.g. an int setter uses GetInt32.
        /// </summary>
        public void Add(string name, System.Action<T, int> value) {
            results.Add(new Result<T>(name, (s, i, r) => value(r, s.GetInt32(i))));
        }

        public void Add(string name, System.Action<T, long> value) {
            results.Add(new Result<T>(name, (s, i, r) => value(r, s.GetInt64(i))));
        }

        public void Add(string name, System.Action<T, double> value) {
            results.Add(new Result<T>(name, (s, i, r) => value(r, s.GetDouble(i))));
        }

        public void Add(string name, System.Action<T, string> value) {
            results.Add(new Result<T>(name, (s, i, r) => value(r, s.GetString(i))));
        }

        public void Add(string name, System.Action<T, byte[]> value) {
            results.Add(new Result<T>(name, (s, i, r) => value(r, s.GetBytes(i))));
        }

        public void Add(string name, System.Action<T, System.DateTime> value) {
            results.Add(new Result<T>(name, (s, i, r) => value(r, s.GetDateTime(i))));
        }

        public void Add(string name, System.Action<T, System.TimeSpan> value) {
            results.Add(new Result<T>(name, (s, i, r) => value(r, s.GetTimeSpan(i))));
        }

        /// <summary>
        /// baseIndex lets this list start after earlier columns in the same row; with baseIndex 2,
        /// the first setter reads column 2.
        /// </summary>
        public void Bind(Sqlite.Statement statement, T result, int baseIndex = 0) {
            for(var i = 0; i < results.Count; i++) {
                results[i].Bind(statement, baseIndex + i, result);
            }
        }

        public IEnumerator<Result<T>> GetEnumerator() {
            return results.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
