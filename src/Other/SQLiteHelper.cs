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
			FileInfo fileInfo = new FileInfo(DbPath);
			bool flag = !fileInfo.Exists;
			if (flag)
			{
				try
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(fileInfo.DirectoryName);
					bool flag2 = !directoryInfo.Exists;
					if (flag2)
					{
						directoryInfo.Create();
					}
					FileStream fileStream = new FileStream(DbPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
					bool flag3 = fileInfo.Name.Equals("config.db");
					if (flag3)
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
					Console.Write(e.Message);
					throw;
				}
			}
			string str = "Data Source=";
			string str2 = DbPath;
			string connectionString = str + str2;
			Connection = new SQLiteConnection(connectionString);
		}

		public int ExecuteNonQuery(SQLiteCommand cmd)
		{
			int result = 0;
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(cmd, Connection, ref sqliteTransaction, true, cmd.CommandType, cmd.CommandText, new SQLiteParameter[0]);
			try
			{
				result = cmd.ExecuteNonQuery();
				sqliteTransaction.Commit();
			}
			catch (Exception e)
			{
				sqliteTransaction.Rollback();
				throw e;
			}
			return result;
		}

		public int ExecuteNonQuery(string commandText, CommandType commandType)
		{
			int result = 0;
			bool flag = commandText == null || commandText.Length == 0;
			if (flag)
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

		public int ExecuteNonQuery(string commandText, CommandType commandType, params SQLiteParameter[] cmdParms)
		{
			int result = 0;
			bool flag = commandText == null || commandText.Length == 0;
			if (flag)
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
			bool flag = commandText == null || commandText.Length == 0;
			if (flag)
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
			bool flag = commandText == null || commandText.Length == 0;
			if (flag)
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
			bool flag = commandText == null || commandText.Length == 0;
			if (flag)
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
			bool flag = commandText == null || commandText.Length == 0;
			if (flag)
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

		public DataSet ExecuteDataSet(SQLiteCommand cmd)
		{
			DataSet dataSet = new DataSet();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(cmd, Connection, ref sqliteTransaction, false, cmd.CommandType, cmd.CommandText, new SQLiteParameter[0]);
			DataSet result;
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
				bool flag = cmd.Connection != null && cmd.Connection.State == ConnectionState.Open;
				if (flag)
				{
					cmd.Connection.Close();
				}
			}
			result = dataSet;
			return result;
		}

		public DataSet ExecuteDataSet(string commandText, CommandType commandType)
		{
			bool flag = commandText == null || commandText.Length == 0;
			if (flag)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			DataSet dataSet = new DataSet();
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, false, commandType, commandText, new SQLiteParameter[0]);
			DataSet result;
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
				bool flag2 = Connection != null && Connection.State == ConnectionState.Open;
				if (flag2)
				{
					Connection.Close();
				}
			}
			result = dataSet;
			return result;
		}

		public DataSet ExecuteDataSet(string commandText, CommandType commandType, params SQLiteParameter[] cmdParms)
		{
			bool flag = commandText == null || commandText.Length == 0;
			if (flag)
			{
				throw new ArgumentNullException("Commandtext is null");
			}
			DataSet dataSet = new DataSet();
			SQLiteCommand sqliteCommand = new SQLiteCommand();
			SQLiteTransaction sqliteTransaction = null;
			PrepareCommand(sqliteCommand, Connection, ref sqliteTransaction, false, commandType, commandText, cmdParms);
			DataSet result;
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
				bool flag2 = Connection != null && Connection.State == ConnectionState.Open;
				if (flag2)
				{
					Connection.Close();
				}
			}
			result = dataSet;
			return result;
		}

		public DataTable SelectPaging(string tableName, string strColumns, string strWhere, string strOrder, int pageSize, int currentIndex, out int recordOut)
		{
			DataTable dataTable = new DataTable();
			recordOut = Convert.ToInt32(this.ExecuteScalar("select count(*) from " + tableName + " where 1 = 1 " + strWhere, CommandType.Text));
			string format = "select {0} from {1} where 1 = 1 {2} order by {3} limit {4} offset {5}";
			int num = (currentIndex - 1) * pageSize;
			string commandText = string.Format(format, new object[]
			{
				strColumns,
				tableName,
				strWhere,
				strOrder,
				pageSize.ToString(),
				num.ToString()
			});
			DbDataReader dbDataReader = this.ExecuteReader(commandText, CommandType.Text);
			try
			{
				bool flag = dbDataReader != null;
				if (flag)
				{
					dataTable.Load(dbDataReader);
				}
			}
			finally
			{
				bool flag2 = dbDataReader != null;
				if (flag2)
				{
					((IDisposable)dbDataReader).Dispose();
				}
			}
			return dataTable;
		}

		private void PrepareCommand(SQLiteCommand cmd, SQLiteConnection conn, ref SQLiteTransaction trans, bool useTrans, CommandType cmdType, string cmdText, params SQLiteParameter[] cmdParms)
		{
			bool flag = conn.State != ConnectionState.Open;
			if (flag)
			{
				conn.Open();
			}
			cmd.Connection = conn;
			cmd.CommandText = cmdText;
			bool flag2 = useTrans;
			if (flag2)
			{
				trans = conn.BeginTransaction(IsolationLevel.ReadCommitted);
				cmd.Transaction = trans;
			}
			cmd.CommandType = cmdType;
			bool flag3 = cmdParms != null;
			if (flag3)
			{
				foreach (SQLiteParameter value in cmdParms)
				{
					cmd.Parameters.Add(value);
				}
			}
		}
	}
}
