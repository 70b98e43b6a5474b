// Stand-in for Jet's OLE DB provider (System.Data.OleDb, not implemented in Mono): the members
// DbManager calls, handing the work to SQLite through Mono.Data.Sqlite. As Jet does, it binds
// parameters by position ("?" or "@NAME" markers), returns integers as Int32, takes a
// "Data Source" path with backslashes, and opens the database file named there; a missing file
// is created from the schema script next to it (schema.sql).
namespace System.Data.OleDb
{
	using System.Collections.Generic;
	using System.Data.Common;
	using System.IO;
	using System.Text.RegularExpressions;
	using Mono.Data.Sqlite;

	public class OleDbConnection
	{
		public string ConnectionString;
		internal SqliteConnection oSqlite;

		public void Open()
		{
			if (oSqlite != null && oSqlite.State == ConnectionState.Open)
				return;
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = ConnectionString;
			string path = ((string)builder["Data Source"]).Replace('\\', '/');
			string schema = File.Exists(path) ? null : File.ReadAllText(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), "schema.sql"));
			oSqlite = new SqliteConnection("Data Source=" + path);
			oSqlite.Open();
			if (schema != null)
			{
				SqliteTransaction oCreate = oSqlite.BeginTransaction();
				using (SqliteCommand oCommand = new SqliteCommand(schema, oSqlite, oCreate))
					oCommand.ExecuteNonQuery();
				oCreate.Commit();
			}
		}

		public void Close()
		{
			if (oSqlite != null)
				oSqlite.Close();
		}

		public OleDbTransaction BeginTransaction()
		{
			return new OleDbTransaction(oSqlite.BeginTransaction());
		}
	}

	public class OleDbTransaction
	{
		internal SqliteTransaction oSqlite;

		internal OleDbTransaction(SqliteTransaction transaction)
		{
			oSqlite = transaction;
		}

		public void Commit()
		{
			oSqlite.Commit();
		}

		public void Rollback()
		{
			oSqlite.Rollback();
		}
	}

	public class OleDbParameter
	{
		public string ParameterName;
		public DbType DbType;
		public int Size;
		public ParameterDirection Direction;
		public byte Precision;
		public byte Scale;
		public string SourceColumn;
		public DataRowVersion SourceVersion;
		public object Value;

		public OleDbParameter()
		{
		}

		public OleDbParameter(string name, object value)
		{
			ParameterName = name;
			Value = value;
		}
	}

	public class OleDbParameterCollection
	{
		internal List<OleDbParameter> oList = new List<OleDbParameter>();

		public OleDbParameter Add(OleDbParameter parameter)
		{
			oList.Add(parameter);
			return parameter;
		}
	}

	public class OleDbCommand
	{
		public OleDbConnection Connection;
		public string CommandText;
		public OleDbTransaction Transaction;
		public readonly OleDbParameterCollection Parameters = new OleDbParameterCollection();

		// Jet binds by position only: each @NAME marker outside a string literal becomes "?", and
		// the values go unnamed in the order they were added.
		internal SqliteCommand CreateSqliteCommand()
		{
			if (Connection == null || Connection.oSqlite == null || Connection.oSqlite.State != ConnectionState.Open)
				throw new InvalidOperationException("The connection is not open.");
			string sql = Regex.Replace(CommandText, @"'[^']*'|@\w+", m => m.Value[0] == '@' ? "?" : m.Value);
			SqliteCommand oCommand = new SqliteCommand(sql, Connection.oSqlite);
			if (Transaction != null)
				oCommand.Transaction = Transaction.oSqlite;
			foreach (OleDbParameter oParam in Parameters.oList)
				oCommand.Parameters.Add(new SqliteParameter { Value = oParam.Value });
			return oCommand;
		}

		public object ExecuteScalar()
		{
			object oResult;
			using (SqliteCommand oCommand = CreateSqliteCommand())
				oResult = oCommand.ExecuteScalar();
			// Jet gives count(*) and its integer columns as Int32; SQLite gives Int64.
			if (oResult is long && (long)oResult >= int.MinValue && (long)oResult <= int.MaxValue)
				return (int)(long)oResult;
			return oResult;
		}

		public int ExecuteNonQuery()
		{
			using (SqliteCommand oCommand = CreateSqliteCommand())
				return oCommand.ExecuteNonQuery();
		}

		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			return CreateSqliteCommand().ExecuteReader(behavior);
		}
	}

	public class OleDbDataAdapter
	{
		public OleDbCommand SelectCommand;

		public int Fill(DataSet dataSet)
		{
			using (SqliteCommand oCommand = SelectCommand.CreateSqliteCommand())
				return new SqliteDataAdapter(oCommand).Fill(dataSet);
		}
	}
}
