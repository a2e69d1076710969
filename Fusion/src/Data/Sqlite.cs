/*
 * Wraps the native SQLite library through P/Invoke. A connection object owns one database handle,
 * Prepare turns SQL into a Statement that owns one prepared-statement handle, and Transaction runs
 * BEGIN, COMMIT and ROLLBACK on the connection. Results of open, busy-timeout, exec, prepare and
 * step go through VerifyResult, which turns codes 1 through 99 into IOException carrying the
 * connection's error message. Parameters are bound by zero-based index shifted to SQLite's
 * one-based numbering, and columns are read by zero-based index checked against the column count.
 * DateTime and TimeSpan values are stored as 64-bit tick counts.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Fusion.Data {
    public sealed class Sqlite : IDisposable {
        /// <summary>
        /// SQLite result codes: 0 for success, 100 when a row is ready, 101 when the statement has
        /// finished.
        /// </summary>
        const int OK   = 0;
        const int Row  = 100;
        const int Done = 101;

        /// <summary>
        /// Open flags combined in Connect: read and write, creating the database file if it does
        /// not exist.
        /// </summary>
        const int ReadWrite = 0x00000002;
        const int Create    = 0x00000004;

        /// <summary>
        /// The path as UTF-8 with a trailing zero byte, kept so the copy constructor can open
        /// another connection to the same database.
        /// </summary>
        readonly byte[] connectionString;
        TimeSpan timeout;
        IntPtr connection;

        /// <summary>
        /// The default busy timeout is 60 seconds.
        /// </summary>
        public Sqlite(string path)
            : this(path, TimeSpan.FromSeconds(60)) {
        }

        public Sqlite(string path, TimeSpan timeout) {
            if(path == null)
                throw new ArgumentNullException("path");
            // Timeouts under one millisecond are rejected because the busy timeout reaches SQLite
            // as whole milliseconds; e.g. 60 seconds becomes 60000.
            if(timeout < TimeSpan.FromMilliseconds(1))
                throw new ArgumentException("Invalid timeout value.", "timeout");

            this.timeout = timeout;
            // The one extra byte stays zero from allocation and terminates the string for the
            // native open call.
            this.connectionString = new byte[Encoding.UTF8.GetByteCount(path) + 1];

            Encoding.UTF8.GetBytes(path, 0, path.Length, this.connectionString, 0);
            Connect();
        }

        /// <summary>
        /// Opens a second, separate handle on the same path with the same timeout; the byte array
        /// is shared and is not written after construction.
        /// </summary>
        public Sqlite(Sqlite connection) {
            if(connection == null)
                throw new ArgumentNullException("connection");

            this.timeout = connection.timeout;
            this.connectionString = connection.connectionString;
            Connect();
        }

        /// <summary>
        /// Closing twice is harmless; after closing, Execute and Prepare throw
        /// ObjectDisposedException through VerifyAccess.
        /// </summary>
        public void Dispose() {
            if(connection != IntPtr.Zero) {
                Sqlite3.sqlite3_close(connection);
                connection = IntPtr.Zero;
            }
        }

        public void Execute(string sql) {
            if(sql == null)
                throw new ArgumentNullException("sql");

            VerifyAccess();
            // sqlite3_exec gets no length, so "\0" is appended before encoding to terminate the
            // SQL; no rows are returned to the caller.
            VerifyResult(Sqlite3.sqlite3_exec(connection, Encoding.UTF8.GetBytes(sql + "\0"), IntPtr.Zero, IntPtr.Zero, IntPtr.Zero));
        }

        public Statement Prepare(string sql) {
            if(sql == null)
                throw new ArgumentNullException("sql");

            VerifyAccess();

            IntPtr statement;
            // No terminator is added because the byte length is passed explicitly; only the first
            // statement in sql is prepared.
            var bytes = Encoding.UTF8.GetBytes(sql);
            VerifyResult(Sqlite3.sqlite3_prepare_v2(connection, bytes, bytes.Length, out statement, IntPtr.Zero));

            return new Statement(this, statement);
        }

        /// <summary>
        /// The transaction begins at construction; disposing it without Commit rolls it back.
        /// </summary>
        public Transaction BeginTransaction() {
            return new Transaction(this);
        }

        void Connect() {
            try {
                // If either call fails, Dispose closes any handle already set before the exception
                // is rethrown, so a failed constructor leaves nothing open.
                VerifyResult(Sqlite3.sqlite3_open_v2(connectionString, out connection, ReadWrite | Create, IntPtr.Zero));
                VerifyResult(Sqlite3.sqlite3_busy_timeout(connection, (int)timeout.TotalMilliseconds));
            } catch {
                Dispose();
                throw;
            }
        }

        void VerifyAccess() {
            if(connection == IntPtr.Zero)
                throw new ObjectDisposedException(GetType().Name);
        }

        /// <summary>
        /// Only codes 1 through 99 throw; 0, Row, Done and any larger value return normally.
        /// </summary>
        void VerifyResult(int result) {
            if(result > OK && result < Row) {
                var errorMessage = Marshal.PtrToStringUni(Sqlite3.sqlite3_errmsg16(connection));
                throw new System.IO.IOException(errorMessage);
            }
        }

        /// <summary>
        /// Owns one prepared statement. Bind parameters first, then call Execute repeatedly and
        /// read columns while it returns true.
        /// </summary>
        public sealed class Statement : IDisposable {
            readonly Sqlite database;
            IntPtr statement;
            /// <summary>
            /// Taken once at creation and used to range-check every column read.
            /// </summary>
            int columnCount;

            internal Statement(Sqlite database, IntPtr statement) {
                this.database = database;
                this.statement = statement;
                this.columnCount = Sqlite3.sqlite3_column_count(statement);
            }

            public void Dispose() {
                if(statement != IntPtr.Zero) {
                    Sqlite3.sqlite3_finalize(statement);
                    statement = IntPtr.Zero;
                }
            }

            /// <summary>
            /// Returns true while a row is available. On any other result the statement is reset
            /// before the result is checked, so after the last row or an error it can be run again.
            /// Done returns false, while error codes throw IOException.
            /// </summary>
            public bool Execute() {
                var result = Sqlite3.sqlite3_step(statement);
                if(result == Row)
                    return true;

                Sqlite3.sqlite3_reset(statement);
                database.VerifyResult(result);

                return false;
            }

            /// <summary>
            /// Callers pass zero-based indexes; SQLite numbers parameters from 1, so index 0 binds
            /// the first placeholder.
            /// </summary>
            public void BindParameter(int index, int value) {
                Sqlite3.sqlite3_bind_int(statement, index + 1, value);
            }

            public void BindParameter(int index, long value) {
                Sqlite3.sqlite3_bind_int64(statement, index + 1, value);
            }

            public void BindParameter(int index, double value) {
                Sqlite3.sqlite3_bind_double(statement, index + 1, value);
            }

            public void BindParameter(int index, string value) {
                if(value == null) {
                    Sqlite3.sqlite3_bind_null(statement, index + 1);
                } else {
                    // Length -1 makes SQLite read up to the terminator, and the -1 destructor
                    // makes SQLite copy the text, so the managed string need not outlive the call.
                    Sqlite3.sqlite3_bind_text16(statement, index + 1, value, -1, new IntPtr(-1));
                }
            }

            public void BindParameter(int index, byte[] value) {
                if(value == null) {
                    Sqlite3.sqlite3_bind_null(statement, index + 1);
                } else {
                    // Uses the same copying destructor as text; a null array binds SQL NULL rather
                    // than an empty blob.
                    Sqlite3.sqlite3_bind_blob(statement, index + 1, value, value.Length, new IntPtr(-1));
                }
            }

            /// <summary>
            /// Only the tick count is stored, not DateTimeKind.
            /// </summary>
            public void BindParameter(int index, DateTime value) {
                Sqlite3.sqlite3_bind_int64(statement, index + 1, value.Ticks);
            }

            public void BindParameter(int index, TimeSpan value) {
                Sqlite3.sqlite3_bind_int64(statement, index + 1, value.Ticks);
            }

            public int GetInt32(int index) {
                ValidateColumnIndex(index);
                return Sqlite3.sqlite3_column_int(statement, index);
            }

            public long GetInt64(int index) {
                ValidateColumnIndex(index);
                return Sqlite3.sqlite3_column_int64(statement, index);
            }

            public double GetDouble(int index) {
                ValidateColumnIndex(index);
                return Sqlite3.sqlite3_column_double(statement, index);
            }

            /// <summary>
            /// The column is read as UTF-16 text and copied into a managed string.
            /// </summary>
            public string GetString(int index) {
                ValidateColumnIndex(index);
                var value = Sqlite3.sqlite3_column_text16(statement, index);
                return Marshal.PtrToStringUni(value);
            }

            /// <summary>
            /// A zero-length blob gives an empty array, not null, because the copy is skipped when
            /// the size is 0.
            /// </summary>
            public byte[] GetBytes(int index) {
                ValidateColumnIndex(index);
                var value    = Sqlite3.sqlite3_column_blob(statement, index);
                var numBytes = Sqlite3.sqlite3_column_bytes(statement, index);

                var result = new byte[numBytes];
                if(numBytes > 0)
                    Marshal.Copy(value, result, 0, numBytes);

                return result;
            }

            public DateTime GetDateTime(int index) {
                ValidateColumnIndex(index);
                // Ticks are read back marked Utc whatever kind was bound, e.g. a local time comes
                // back with the same clock value labelled Utc.
                return new DateTime(Sqlite3.sqlite3_column_int64(statement, index), DateTimeKind.Utc);
            }

            public TimeSpan GetTimeSpan(int index) {
                ValidateColumnIndex(index);
                return new TimeSpan(Sqlite3.sqlite3_column_int64(statement, index));
            }

            /// <summary>
            /// Valid indexes run from 0 to columnCount - 1; a statement with no result columns
            /// rejects every index.
            /// </summary>
            void ValidateColumnIndex(int index) {
                if(index < 0 || index >= this.columnCount)
                    throw new ArgumentOutOfRangeException("index", string.Format("Index is {0} which is not a value between 0 and {1}", index, columnCount - 1));
            }
        }

        /// <summary>
        /// BEGIN IMMEDIATE reserves the database for writing at once, so a lock conflict appears
        /// here, after the busy timeout, rather than at the first write. Whichever of Commit or
        /// Dispose runs first clears database, so the other does nothing.
        /// </summary>
        public sealed class Transaction : IDisposable {
            Sqlite database;

            internal Transaction(Sqlite database) {
                this.database = database;
                this.database.Execute("BEGIN IMMEDIATE TRANSACTION");
            }

            public void Dispose() {
                if(database != null) {
                    database.Execute("ROLLBACK");
                    database = null;
                }
            }

            public void Commit() {
                if(database != null) {
                    database.Execute("COMMIT");
                    database = null;
                }
            }
        }

        /// <summary>
        /// P/Invoke declarations for the native sqlite3 library, all using the cdecl convention;
        /// sqlite3_bind_text16 marshals its string as UTF-16.
        /// </summary>
        static class Sqlite3 {
            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_open_v2(byte[] filename, out IntPtr db, int flags, IntPtr zvfs);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_close(IntPtr db);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_busy_timeout(IntPtr db, int milliseconds);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr sqlite3_errmsg16(IntPtr db);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_exec(IntPtr db, byte[] sql, IntPtr callback, IntPtr userData, IntPtr errmsg);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_prepare_v2(IntPtr db, byte[] sql, int numBytes, out IntPtr stmt, IntPtr pzTail);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_step(IntPtr stmt);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_reset(IntPtr stmt);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_finalize(IntPtr stmt);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_bind_null(IntPtr stmt, int index);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_bind_blob(IntPtr stmt, int index, byte[] value, int numBytes, IntPtr free);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_bind_int(IntPtr stmt, int index, int value);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_bind_int64(IntPtr stmt, int index, long value);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_bind_double(IntPtr stmt, int index, double value);

            [DllImport("sqlite3", ExactSpelling = true, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_bind_text16(IntPtr stmt, int index, [MarshalAs(UnmanagedType.LPWStr)]string value, int numBytes, IntPtr free);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr sqlite3_column_blob(IntPtr stmt, int index);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_column_bytes(IntPtr stmt, int index);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_column_count(IntPtr stmt);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern int sqlite3_column_int(IntPtr stmt, int index);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern long sqlite3_column_int64(IntPtr stmt, int index);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern double sqlite3_column_double(IntPtr stmt, int index);

            [DllImport("sqlite3", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr sqlite3_column_text16(IntPtr stmt, int index);
        }
    }
}
