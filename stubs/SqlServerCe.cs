// Replacement for System.Data.SqlServerCe (SQL Server Compact), which no registry serves in a
// build that runs here. The members the program calls hand on to SQLite through Mono.Data.Sqlite.
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	public class SqlCeEngine
	{
		private string connectionString;

		public SqlCeEngine(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public void CreateDatabase()
		{
			string file = new SqliteConnectionStringBuilder(connectionString).DataSource;
			// An existing file gives an IOException here, while SQL Server Compact's
			// CreateDatabase throws a SqlCeException.
			if (File.Exists(file)) throw new IOException("The database file already exists: " + file);
			SqliteConnection.CreateFile(file);
		}
	}

	public class SqlCeConnection : IDisposable
	{
		internal SqliteConnection sqlite;

		public SqlCeConnection(string connectionString)
		{
			sqlite = new SqliteConnection(connectionString);
		}

		public ConnectionState State { get { return sqlite.State; } }
		public void Open() { sqlite.Open(); }
		public void Close() { sqlite.Close(); }
		public void Dispose() { sqlite.Dispose(); }
	}

	public class SqlCeCommand
	{
		private SqliteCommand sqlite;

		public SqlCeCommand(string commandText, SqlCeConnection connection)
		{
			sqlite = new SqliteCommand(commandText, connection.sqlite);
		}

		public int ExecuteNonQuery() { return sqlite.ExecuteNonQuery(); }
	}

	public class SqlCeDataAdapter
	{
		internal SqliteDataAdapter sqlite;

		public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
		{
			sqlite = new SqliteDataAdapter(selectCommandText, selectConnection.sqlite);
		}

		public MissingSchemaAction MissingSchemaAction
		{
			get { return sqlite.MissingSchemaAction; }
			set { sqlite.MissingSchemaAction = value; }
		}

		public int Fill(DataTable dataTable) { return sqlite.Fill(dataTable); }
		public DataTable FillSchema(DataTable dataTable, SchemaType schemaType) { return sqlite.FillSchema(dataTable, schemaType); }
		public int Update(DataTable dataTable) { return sqlite.Update(dataTable); }
	}

	public class SqlCeCommandBuilder
	{
		public SqlCeCommandBuilder(SqlCeDataAdapter adapter)
		{
			// It hooks the adapter's updates, which then build their INSERT and DELETE commands.
			new SqliteCommandBuilder(adapter.sqlite);
		}
	}
}
