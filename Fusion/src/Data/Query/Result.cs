/*
 * A Column with a required action that Bind calls with the statement, the column index and the
 * result object; a null action is rejected at construction.
 */
using System;

namespace Fusion.Data.Query {
    public class Result<T> : Column {
        readonly Action<Sqlite.Statement, int, T> value;

        public Result(string name, Action<Sqlite.Statement, int, T> value)
            : base(name) {
            if(value == null)
                throw new ArgumentNullException("value");

            this.value = value;
        }

        public void Bind(Sqlite.Statement statement, int index, T result) {
            value(statement, index, result);
        }
    }
}
