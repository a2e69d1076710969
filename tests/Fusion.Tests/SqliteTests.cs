/*
 * Runs the Sqlite wrapper against a real database file. Each test gets its own temporary file with
 * one items table, created in the constructor and deleted in Dispose. The tests bind and read each
 * column type through prepared statements and drive the Insert, Update, Select and Delete helpers
 * with Parameters and Results. They also expect SQLite errors as IOException, check that an
 * uncommitted transaction rolls back, and round-trip non-ASCII text.
 */
using System;
using System.IO;
using System.Linq;
using Fusion.Data;
using Fusion.Data.Query;
using Xunit;

namespace Fusion.Tests
{
	public class SqliteTests : IDisposable
	{
		/// <summary>
		/// xunit builds a new instance per test, so the GUID gives every test its own file and no
		/// test sees another's rows.
		/// </summary>
		readonly string path = Path.Combine(Path.GetTempPath(), "fusion-" + Guid.NewGuid().ToString("N") + ".db");
		readonly Sqlite database;

		public SqliteTests()
		{
			database = new Sqlite(path);
			// The UNIQUE constraint on name is what InsertOrReplace and the error test depend on.
			database.Execute("CREATE TABLE items (id INTEGER PRIMARY KEY, name TEXT UNIQUE, size REAL, data BLOB, created INTEGER, span INTEGER)");
		}

		public void Dispose()
		{
			database.Dispose();
			// The database is disposed first so its connection no longer holds the file being
			// deleted.
			File.Delete(path);
		}

		/// <summary>
		/// Target type for the Results mapping below; each column is copied into a field by a
		/// setter.
		/// </summary>
		class Item
		{
			public long Id;
			public string Name;
		}

		[Fact]
		public void StatementBindsAndReadsEachTypeInCommittedTransaction()
		{
			var created = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
			using (var transaction = database.BeginTransaction())
			{
				using (var insert = database.Prepare("INSERT INTO items (id, name, size, data, created, span) VALUES (?, ?, ?, ?, ?, ?)"))
				{
					// Parameter indexes start at 0 here, one per ? in order.
					insert.BindParameter(0, 1L);
					insert.BindParameter(1, "one");
					insert.BindParameter(2, 1.5);
					insert.BindParameter(3, new byte[] { 1, 2, 3 });
					insert.BindParameter(4, created);
					insert.BindParameter(5, TimeSpan.FromMinutes(3));
					// Execute returns false when the statement yields no row; the select below
					// gets true while a row is available.
					Assert.False(insert.Execute());
					// The second row reuses the prepared statement with an int id and null text
					// and blob; the delete below removes it so the select sees one row.
					insert.BindParameter(0, 2);
					insert.BindParameter(1, (string)null);
					insert.BindParameter(3, (byte[])null);
					insert.Execute();
				}
				transaction.Commit();
			}
			using (var update = database.Prepare("UPDATE items SET size = ? WHERE id = ?"))
			{
				update.BindParameter(0, 2.5);
				update.BindParameter(1, 1);
				update.Execute();
			}
			database.Execute("DELETE FROM items WHERE name IS NULL AND data IS NULL");

			// A second Sqlite built from the first reads back the committed and updated row.
			using (var other = new Sqlite(database))
			using (var select = other.Prepare("SELECT id, name, size, data, created, span FROM items"))
			{
				Assert.True(select.Execute());
				Assert.Equal(1, select.GetInt32(0));
				Assert.Equal("one", select.GetString(1));
				Assert.Equal(2.5, select.GetDouble(2));
				Assert.Equal(new byte[] { 1, 2, 3 }, select.GetBytes(3));
				// Stored in an INTEGER column and read back as the same instant.
				Assert.Equal(created, select.GetDateTime(4));
				Assert.Equal(TimeSpan.FromMinutes(3), select.GetTimeSpan(5));
				Assert.False(select.Execute());
			}
		}

		[Fact]
		public void QueryExtensionsInsertSelectUpdateDelete()
		{
			database.Insert("items", new Parameters { { "id", 1 }, { "name", "one" }, { "size", 1.0 } });
			database.Insert("items", new Parameters { { "id", 2 }, { "name", "two" }, { "size", 2.0 } });
			// Id 1 already exists, so this insert is skipped and the name stays "one".
			database.InsertOrIgnore("items", new Parameters { { "id", 1 }, { "name", "ignored" } });
			// Name "two" collides with row 2, so SQLite's replace removes row 2 and stores row 3.
			database.InsertOrReplace("items", new Parameters { { "id", 3 }, { "name", "two" }, { "size", 3.0 } });
			// Both keys go into the WHERE, so only row 1 with name "one" gets size 4.
			database.Update("items", new Parameters { { "size", 4.0 } }, new Parameters { { "id", 1 }, { "name", "one" } });

			// Rows left are 1 (size 4) and 3 (size 3), so size DESC lists row 1 first.
			Assert.Equal(new[] { "1:one:4", "3:two:3" }, database.Select("items", (long id, string name, double size) => id + ":" + name + ":" + size, orderBy: "size DESC").ToArray());
			// Ids DESC give 3 then 1; offset 1 with limit 1 keeps only "one".
			Assert.Equal(new[] { "one" }, database.Select("items", (string name) => name, limit: 1, offset: 1, orderBy: "id DESC").ToArray());

			database.Delete("items", new Parameters { { "name", "two" } });
			var results = new Results<Item> { { "id", (Item i, long v) => i.Id = v }, { "name", (Item i, string v) => i.Name = v } };
			// After row 3 is deleted, only row 1 matches size 4.0.
			var items = database.Select("items", results, new Parameters { { "size", 4.0 } }).ToArray();
			Assert.Equal(1, items.Single().Id);
			Assert.Equal("one", items.Single().Name);
		}

		[Fact]
		public void SqliteErrorsReachCallerAsIOException()
		{
			Assert.Contains("syntax error", Assert.Throws<IOException>(() => database.Execute("SELEC 1")).Message);
			// An unknown column fails while preparing, before any Execute.
			Assert.Throws<IOException>(() => database.Prepare("SELECT nothing FROM items"));

			database.Insert("items", new Parameters { { "name", "one" } });
			// The second insert breaks the UNIQUE name constraint and its message carries SQLite's
			// constraint text.
			var error = Assert.Throws<IOException>(() => database.Insert("items", new Parameters { { "name", "one" } }));
			Assert.Contains("UNIQUE", error.Message);
		}

		[Fact]
		public void TransactionDisposedWithoutCommitRollsBack()
		{
			// Disposing the transaction without Commit rolls the insert back.
			using (database.BeginTransaction())
			{
				database.Insert("items", new Parameters { { "id", 1 } });
			}
			Assert.Empty(database.Select("items", (long id) => id));
		}

		[Fact]
		public void NonAsciiTextInSqlAndValues()
		{
			// Text once as a SQL literal and once as a bound value, so both paths must carry UTF-8
			// intact.
			database.Execute("INSERT INTO items (name) VALUES ('café')");
			database.Insert("items", new Parameters { { "name", "Ωmega ✓" } });
			// Rows inserted without an id get increasing ids, so ordering by id keeps insertion
			// order.
			Assert.Equal(new[] { "café", "Ωmega ✓" }, database.Select("items", (string name) => name, orderBy: "id").ToArray());

			// Concatenation inside SQLite checks that non-ASCII text in the statement and in the
			// stored value combine correctly.
			using (var select = database.Prepare("SELECT 'é' || name FROM items WHERE name = 'café'"))
			{
				Assert.True(select.Execute());
				Assert.Equal("écafé", select.GetString(0));
			}
		}
	}
}
