/*
 * Collects column names with typed values. Each public Add stores the name and a closure over the
 * value in two parallel lists, so both lists always have the same length. Enumerating yields only
 * the names, which QueryBuilder turns into column lists. Bind later hands each value to a
 * statement in the order it was added.
 */
using System;
using System.Collections.Generic;

namespace Fusion.Data.Query {
    /// <summary>
    ///   Column names with their values, each value bound to a <c>?</c> parameter in the order added.
    /// </summary>
    public class Parameters : IEnumerable<string> {
        readonly List<string> names = new List<string>();
        readonly List<Action<Sqlite.Statement, int>> values = new List<Action<Sqlite.Statement, int>>();

        public int Count {
            get { return names.Count; }
        }

        public void Add(string name, int value) {
            Add(name, (s, i) => s.BindParameter(i, value));
        }

        public void Add(string name, long value) {
            Add(name, (s, i) => s.BindParameter(i, value));
        }

        public void Add(string name, double value) {
            Add(name, (s, i) => s.BindParameter(i, value));
        }

        public void Add(string name, string value) {
            Add(name, (s, i) => s.BindParameter(i, value));
        }

        public void Add(string name, byte[] value) {
            Add(name, (s, i) => s.BindParameter(i, value));
        }

        public void Add(string name, DateTime value) {
            Add(name, (s, i) => s.BindParameter(i, value));
        }

        public void Add(string name, TimeSpan value) {
            Add(name, (s, i) => s.BindParameter(i, value));
        }

        /// <summary>
        /// Binds value i at index baseIndex + i, so two values with baseIndex 3 go to indexes 3 and
        /// 4; the base lets these follow parameters bound earlier in the same statement.
        /// </summary>
        public void Bind(Sqlite.Statement statement, int baseIndex = 0) {
            for(var i = 0; i < values.Count; i++) {
                values[i](statement, baseIndex + i);
            }
        }

        public IEnumerator<string> GetEnumerator() {
            return names.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        /// <summary>
        /// Rejects a null name before touching either list, so names and values stay aligned;
        /// duplicate names are accepted and each kept.
        /// </summary>
        void Add(string name, Action<Sqlite.Statement, int> value) {
            if(name == null)
                throw new ArgumentNullException("name");

            names.Add(name);
            values.Add(value);
        }
    }
}
