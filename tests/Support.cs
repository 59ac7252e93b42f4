/*
 * Makes the throwaway fixtures the tests share. NewFolder gives a new, uniquely named folder under
 * the temp directory on every call. FromSql runs a SQL script from the Data folder of the test
 * output into a SQLite file, and Execute and Scalar run ad hoc SQL on such files to set up or
 * check state outside the code under test. NewProject goes through the system database singleton,
 * so it touches the one shared system file.
 */
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

// The system database is one file for the whole run, and Project.DataBase.TRANSACTION is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Informant.DataProvider.Tests
{
    /// <summary>
    /// Folders, files made from the SQL text under Data/, and new projects made as a caller makes them.
    /// </summary>
    internal static class Files
    {
        public static string NewFolder()
        {
            // The GUID in "N" form, 32 hex digits, keeps each call's folder distinct; nothing here
            // deletes it.
            string folder = Path.Combine(Path.GetTempPath(), "informant-tests", global::System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string FromSql(string dataFile)
        {
            // The file keeps the script's name, so "Template.sql" becomes "Template.db" in its own
            // new folder.
            return FromSql(dataFile, Path.Combine(NewFolder(), Path.ChangeExtension(dataFile, ".db")));
        }

        public static string FromSql(string dataFile, string target)
        {
            Execute(target, File.ReadAllText(Path.Combine(global::System.AppDomain.CurrentDomain.BaseDirectory, "Data", dataFile)));
            return target;
        }

        public static void Execute(string file, string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }

        public static object Scalar(string file, string sql)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    return command.ExecuteScalar();
                }
            }
        }

        public static Project.DataBase NewProject()
        {
            return System.DataBase.Instance.NewProject("test.prj", NewFolder());
        }
    }
}
