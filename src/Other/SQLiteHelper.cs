/*
 * Opens a SQLite database file and runs SQL against it through a single shared connection,
 * creating the file from an embedded resource when it is missing. Every execute method goes
 * through PrepareCommand, which opens the connection if needed, loads the command text and type,
 * adds any parameters and, on request, starts a ReadCommitted transaction. Non-query and scalar
 * calls run inside that transaction and commit or roll back, leaving the connection open. Reader
 * and DataSet calls run without a transaction and close the connection when the reader is disposed
 * or the fill ends. SelectPaging combines a scalar count with a reader query to return one page.
 */
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace TelroNor.Other
{
	/// <summary>
	/// SQLite的操作类
	/// </summary>
	public class SQLiteHelper
	{
		/// <summary>
		/// The one connection used by every execute method; the constructor creates it unopened and
		/// PrepareCommand opens it on first use.
		/// </summary>
		public SQLiteConnection Connection
		{
			get;
			set;
		}

		/// <summary>
		/// 获取数据库连接
		/// </summary>
		/// <param name="DbPath">SQLite数据库的全路径</param>
		public SQLiteHelper(string DbPath)
		{
			// The file is created only when it is absent, so an existing database is opened as is
			// and never overwritten.
			FileInfo fileInfo = new FileInfo(DbPath);
			if (!fileInfo.Exists)
			{
				try
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(fileInfo.DirectoryName);
					if (!directoryInfo.Exists)
					{
						directoryInfo.Create();
					}
					FileStream fileStream = new FileStream(DbPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
					// The name match is exact and case-sensitive, so only a file named exactly
					// config.db gets the Config resource; any other missing file is seeded with
					// the msg resource.
					if (fileInfo.Name.Equals("config.db"))
					{
						fileStream.Write(Properties.Resources.Config, 0, Properties.Resources.Config.Length);
						fileStream.Close();
					}
					else
					{
						fileStream.Write(Properties.Resources.msg, 0, Properties.Resources.msg.Length);
						fileStream.Close();
					}
				}
				catch (Exception e)
				{
					// The message is written and the exception rethrown, so construction fails and
					// no Connection is assigned.
					Console.Write(e.Message);
					throw;
				}
			}
			// The connection is built here but not opened.
			string connectionString = "Data Source=" + DbPath;
			Connection = new SQLiteConnection(connectionString);
		}

		/// <summary>
		/// Runs a caller-built command inside a new transaction and returns the affected-row count.
		/// </summary>
		public int ExecuteNonQuery(SQLiteCommand cmd)
		{
			int result = 0;
			SQLiteTransaction sqliteTransaction = null;
			// The empty array adds nothing, so parameters already placed on cmd are used as they
			// are.
			PrepareCommand(cmd, Connection, ref sqliteTransaction, true, cmd.CommandType, cmd.CommandText, new SQLiteParameter[0]);
			try
			{
				result = cmd.ExecuteNonQuery();
				// Commit happens only after execution succeeds; the connection stays open
				// afterwards and the next PrepareCommand reuses it.
				sqliteTransaction.Commit();
			}
			catch (Exception e)
			{
				// Any failure rolls back everything the command did before the exception is
				// rethrown.
				sqliteTransaction.Rollback();
				throw e;
			}
			return result;
		}

		public int ExecuteNonQuery(string commandText, CommandType commandType)
		{
			int result = 0;
			// Null or empty text is rejected before the connection is opened or a transaction
			// started.
			if (commandText == null || commandText.Length == 0)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, true, commandType, commandText, new SQLiteParameter[0]);
			try
			{
				result = sqliteCommand.ExecuteNonQuery();
				sqliteTransaction.Commit();
			}
			catch (Exception e)
			{
				sqliteTransaction.Rollback();
				throw e;
			}
			return result;
		}

		/// <summary>
		/// Same as the overload above, but the given parameters are added to the new command before
		/// it runs.
		/// </summary>
		public int ExecuteNonQuery(string commandText, CommandType commandType, params SQLiteParameter[] cmdParms)
		{
			int result = 0;
			if (commandText == null || commandText.Length == 0)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, true, commandType, commandText, cmdParms);
			try
			{
				result = sqliteCommand.ExecuteNonQuery();
				sqliteTransaction.Commit();
			}
			catch (Exception e)
			{
				sqliteTransaction.Rollback();
				throw e;
			}
			return result;
		}

		public object ExecuteScalar(SQLiteCommand cmd)
		{
			// The boxed 0 is always replaced by the command's own result when execution succeeds.
			object result = 0;
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(cmd, Connection, ref sqliteTransaction, true, cmd.CommandType, cmd.CommandText, new SQLiteParameter[0]);
			try
			{
				result = cmd.ExecuteScalar();
				sqliteTransaction.Commit();
			}
			catch (Exception e)
			{
				sqliteTransaction.Rollback();
				throw e;
			}
			return result;
		}

		public object ExecuteScalar(string commandText, CommandType commandType)
		{
			object result = 0;
			if (commandText == null || commandText.Length == 0)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, true, commandType, commandText, new SQLiteParameter[0]);
			try
			{
				result = sqliteCommand.ExecuteScalar();
				sqliteTransaction.Commit();
			}
			catch (Exception e)
			{
				sqliteTransaction.Rollback();
				throw e;
			}
			return result;
		}

		public object ExecuteScalar(string commandText, CommandType commandType, params SQLiteParameter[] cmdParms)
		{
			object result = 0;
			if (commandText == null || commandText.Length == 0)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, true, commandType, commandText, cmdParms);
			try
			{
				result = sqliteCommand.ExecuteScalar();
				sqliteTransaction.Commit();
			}
			catch (Exception e)
			{
				sqliteTransaction.Rollback();
				throw e;
			}
			return result;
		}

		/// <summary>
		/// No transaction is used; CommandBehavior.CloseConnection makes disposing the returned
		/// reader close the shared connection, so the caller must dispose it.
		/// </summary>
		public DbDataReader ExecuteReader(SQLiteCommand cmd)
		{
			DbDataReader result = null;
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(cmd, Connection, ref sqliteTransaction, false, cmd.CommandType, cmd.CommandText, new SQLiteParameter[0]);
			try
			{
				result = cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception e)
			{
				throw e;
			}
			return result;
		}

		public DbDataReader ExecuteReader(string commandText, CommandType commandType)
		{
			DbDataReader result = null;
			if (commandText == null || commandText.Length == 0)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, false, commandType, commandText, new SQLiteParameter[0]);
			try
			{
				result = sqliteCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception e)
			{
				throw e;
			}
			return result;
		}

		public DbDataReader ExecuteReader(string commandText, CommandType commandType, params SQLiteParameter[] cmdParms)
		{
			DbDataReader result = null;
			if (commandText == null || commandText.Length == 0)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, false, commandType, commandText, cmdParms);
			try
			{
				result = sqliteCommand.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch (Exception e)
			{
				throw e;
			}
			return result;
		}

		/// <summary>
		/// Fills a DataSet with every result set of the command, without a transaction.
		/// </summary>
		public DataSet ExecuteDataSet(SQLiteCommand cmd)
		{
			DataSet dataSet = new DataSet();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(cmd, Connection, ref sqliteTransaction, false, cmd.CommandType, cmd.CommandText, new SQLiteParameter[0]);
			try
			{
				SQLiteDataAdapter sqliteDataAdapter = new SQLiteDataAdapter(cmd);
				sqliteDataAdapter.Fill(dataSet);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// After PrepareCommand, cmd.Connection is the shared Connection, so closing it
				// here makes the next call reopen it.
				if (cmd.Connection != null && cmd.Connection.State == ConnectionState.Open)
				{
					cmd.Connection.Close();
				}
			}
			return dataSet;
		}

		public DataSet ExecuteDataSet(string commandText, CommandType commandType)
		{
			if (commandText == null || commandText.Length == 0)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			DataSet dataSet = new DataSet();
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, false, commandType, commandText, new SQLiteParameter[0]);
			try
			{
				SQLiteDataAdapter sqliteDataAdapter = new SQLiteDataAdapter(sqliteCommand);
				sqliteDataAdapter.Fill(dataSet);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (Connection != null && Connection.State == ConnectionState.Open)
				{
					Connection.Close();
				}
			}
			return dataSet;
		}

		public DataSet ExecuteDataSet(string commandText, CommandType commandType, params SQLiteParameter[] cmdParms)
		{
			if (commandText == null || commandText.Length == 0)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			DataSet dataSet = new DataSet();
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, false, commandType, commandText, cmdParms);
			try
			{
				SQLiteDataAdapter sqliteDataAdapter = new SQLiteDataAdapter(sqliteCommand);
				sqliteDataAdapter.Fill(dataSet);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				if (Connection != null && Connection.State == ConnectionState.Open)
				{
					Connection.Close();
				}
			}
			return dataSet;
		}

		/// <summary>
		/// Returns one page of rows and reports the total number of matching rows through
		/// recordOut; strWhere is appended after "where 1 = 1", so it is empty or starts with a
		/// connector such as "and".
		/// </summary>
		public DataTable SelectPaging(string tableName, string strColumns, string strWhere, string strOrder, int pageSize, int currentIndex, out int recordOut)
		{
			DataTable dataTable = new DataTable();
			// The count uses the same filter but no paging, so recordOut is the total across all
			// pages.
			recordOut = Convert.ToInt32(this.ExecuteScalar("select count(*) from " + tableName + " where 1 = 1 " + strWhere, CommandType.Text));
			string format = "select {0} from {1} where 1 = 1 {2} order by {3} limit {4} offset {5}";
			// currentIndex is 1-based: with pageSize 20 and currentIndex 3, offset is (3 - 1) * 20
			// = 40, returning rows 41 to 60.
			int offset = (currentIndex - 1) * pageSize;
			string commandText = string.Format(format, new object[]
			{
				strColumns,
				tableName,
				strWhere,
				strOrder,
				pageSize.ToString(),
				offset.ToString()
			});
			// The count above left the connection open; this reader reuses it, and disposing the
			// reader in the finally block closes it.
			DbDataReader dbDataReader = this.ExecuteReader(commandText, CommandType.Text);
			try
			{
				if (dbDataReader != null)
				{
					dataTable.Load(dbDataReader);
				}
			}
			finally
			{
				if (dbDataReader != null)
				{
					dbDataReader.Dispose();
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Shared setup for every execute method; trans is assigned only when useTrans is true, and
		/// callers that pass false never touch it.
		/// </summary>
		private void PrepareCommand(SQLiteCommand cmd, SQLiteConnection conn, ref SQLiteTransaction trans, bool useTrans, CommandType cmdType, string cmdText, params SQLiteParameter[] cmdParms)
		{
			// The connection is opened only if it is not already open, so a connection left open
			// by a commit is reused.
			if (conn.State != ConnectionState.Open)
			{
				conn.Open();
			}
			cmd.Connection = conn;
			cmd.CommandText = cmdText;
			if (useTrans)
			{
				// The transaction is bound to the command so that the caller's Commit or Rollback
				// covers this command's work.
				trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
				cmd.Transaction = trans;
			}
			cmd.CommandType = cmdType;
			// A null parameter array is skipped; otherwise each parameter is appended in order to
			// any already on the command.
			if (cmdParms != null)
			{
				foreach (SQLiteParameter value in cmdParms)
				{
					cmd.Parameters.Add(value);
				}
			}
		}
	}
}
