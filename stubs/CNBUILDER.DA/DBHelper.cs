/*
 * Stand-in for CNBUILDER.DA, the outside data-access library this project is written against,
 * which is not to be had. It holds only the members the library calls and hands the real work
 * on to SQLite through Mono.Data.Sqlite. The engine's catalogue mydb_master and its sequence
 * table mydb_sequence are SQLite's sqlite_master and sqlite_sequence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace CNBUILDER.DA
{
    /// <summary>
    /// Builds the connection string of one database file.
    /// </summary>
    public class MYDBConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// The database file; a Windows-style path is opened on this host's separators.
        /// </summary>
        public string DataSource
        {
            get { return ContainsKey("Data Source") ? (string)this["Data Source"] : null; }
            set { this["Data Source"] = value.Replace('\\', Path.DirectorySeparatorChar); }
        }
    }

    /// <summary>
    /// A connection to one database file.
    /// </summary>
    public class MYDBConnection : DbConnection
    {
        internal readonly SqliteConnection Inner;

        internal MYDBConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public new MYDBTransaction BeginTransaction()
        {
            return new MYDBTransaction(this, Inner.BeginTransaction());
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return BeginTransaction();
        }

        public override string ConnectionString
        {
            get { return Inner.ConnectionString; }
            set { Inner.ConnectionString = value; }
        }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Open() { Inner.Open(); }
        public override void Close() { Inner.Close(); }
        protected override DbCommand CreateDbCommand() { return Inner.CreateCommand(); }
    }

    /// <summary>
    /// A transaction on a MYDBConnection.
    /// </summary>
    public class MYDBTransaction : DbTransaction
    {
        private readonly MYDBConnection m_Connection;
        internal readonly SqliteTransaction Inner;

        internal MYDBTransaction(MYDBConnection connection, SqliteTransaction inner)
        {
            m_Connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection { get { return m_Connection; } }
        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        public override void Commit() { Inner.Commit(); }
        public override void Rollback() { Inner.Rollback(); }
    }

    /// <summary>
    /// A value for one ? placeholder of a MYDBCommand.
    /// </summary>
    public class MYDBParameter
    {
        public MYDBParameter(DbType dbType, object value)
        {
            DbType = dbType;
            Value = value;
        }
        public DbType DbType { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// A statement whose ? placeholders take Parameters in order.
    /// </summary>
    public class MYDBCommand
    {
        private readonly string m_Sql;
        private readonly MYDBConnection m_Connection;
        private readonly MYDBTransaction m_Transaction;
        private readonly List<MYDBParameter> m_Parameters = new List<MYDBParameter>();

        public MYDBCommand(string sql, MYDBConnection connection, MYDBTransaction transaction)
        {
            m_Sql = sql;
            m_Connection = connection;
            m_Transaction = transaction;
        }

        public List<MYDBParameter> Parameters { get { return m_Parameters; } }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand cmd = DBHelper.Command(m_Sql, m_Connection, m_Transaction))
            {
                foreach (MYDBParameter p in m_Parameters)
                {
                    SqliteParameter sp = cmd.CreateParameter();
                    sp.DbType = p.DbType;
                    sp.Value = p.Value;
                    cmd.Parameters.Add(sp);
                }
                return cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Runs statements on one database file. A call that finds the connection closed opens it
    /// for that call and closes it after; on a connection the caller opened it leaves it open.
    /// </summary>
    public class DBHelper
    {
        private static readonly Regex EngineNames = new Regex(@"\bmydb_(master|sequence)\b", RegexOptions.IgnoreCase);
        private readonly MYDBConnection m_Connection;

        private DBHelper(string connectionString)
        {
            m_Connection = new MYDBConnection(connectionString);
        }

        public static DBHelper CreateInstance(string connectionString)
        {
            return new DBHelper(connectionString);
        }

        public MYDBConnection Connection { get { return m_Connection; } }

        internal static SqliteCommand Command(string sql, MYDBConnection connection, MYDBTransaction trans)
        {
            SqliteCommand cmd = connection.Inner.CreateCommand();
            cmd.CommandText = EngineNames.Replace(sql, "sqlite_$1");
            if (trans != null)
            {
                cmd.Transaction = trans.Inner;
            }
            return cmd;
        }

        private T Run<T>(Func<T> work)
        {
            bool opened = m_Connection.State != ConnectionState.Open;
            if (opened)
            {
                m_Connection.Open();
            }
            try
            {
                return work();
            }
            finally
            {
                if (opened)
                {
                    m_Connection.Close();
                }
            }
        }

        public DataTable DataTable(string sql)
        {
            return DataTable(sql, null);
        }

        public DataTable DataTable(string sql, MYDBTransaction trans)
        {
            return Run(() =>
            {
                DataTable dt = new DataTable();
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(Command(sql, m_Connection, trans)))
                {
                    adapter.Fill(dt);
                }
                return dt;
            });
        }

        public object ExecuteScalar(string sql)
        {
            return ExecuteScalar(sql, null);
        }

        public object ExecuteScalar(string sql, MYDBTransaction trans)
        {
            return Run(() =>
            {
                using (SqliteCommand cmd = Command(sql, m_Connection, trans))
                {
                    return cmd.ExecuteScalar();
                }
            });
        }

        public int ExecuteSql(string sql)
        {
            return ExecuteSqlWithTransaction(sql, null);
        }

        public int ExecuteSqlWithTransaction(string sql, MYDBTransaction trans)
        {
            return Run(() =>
            {
                using (SqliteCommand cmd = Command(sql, m_Connection, trans))
                {
                    return cmd.ExecuteNonQuery();
                }
            });
        }

        public int Update(DataTable dataTable, string selectSql)
        {
            return Update(dataTable, selectSql, null);
        }

        /// <summary>
        /// Writes the table's added, changed and deleted rows back to the table of selectSql.
        /// </summary>
        public int Update(DataTable dataTable, string selectSql, MYDBTransaction trans)
        {
            return Run(() =>
            {
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(Command(selectSql, m_Connection, trans)))
                using (SqliteCommandBuilder builder = new SqliteCommandBuilder(adapter))
                {
                    return adapter.Update(dataTable);
                }
            });
        }
    }
}
