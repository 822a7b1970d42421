/*
 * Stores ConvertTask rows in a SQLite file. Each call opens its own connection, runs one command
 * and disposes it, so the object holds only the connection string between calls. Parameters are
 * made by reflection from ConvertTask's settable properties as $ plus the property name, so the
 * SQL text must use those names. Columns is shared by the insert and the select, and GetTasks
 * reads the columns by position in its order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SView.Convert.Tasks
{
    /// <summary>
    /// The task database (SQLite). The ConvertTask table is made when the file has none.
    /// </summary>
    public class DBManager
    {
        /// <summary>
        /// Order matters: GetTasks reads these as indexes 1 to 12 after ID.
        /// </summary>
        private const string Columns = "Name, FilePath, FileType, OutputFileType, OutputPath, StrConfig, State, FileSize, SvlFileSize, CreateTime, BeginTime, FinishTime";

        private string connectionString;

        public DBManager(string dbFilePath)
        {
            // The builder escapes the file path into a valid connection string.
            connectionString = new SqliteConnectionStringBuilder { DataSource = dbFilePath }.ToString();
            // Only creates the table when the file has none, so existing rows and columns are
            // kept; State is stored as an integer.
            Execute("CREATE TABLE IF NOT EXISTS ConvertTask (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, FilePath TEXT, FileType TEXT, OutputFileType TEXT, OutputPath TEXT, StrConfig TEXT, State INTEGER, FileSize TEXT, SvlFileSize TEXT, CreateTime TEXT, BeginTime TEXT, FinishTime TEXT)", null);
        }

        /// <summary>
        /// Stores a new task and sets its ID.
        /// </summary>
        public void AddTask(ConvertTask task)
        {
            // The insert returns no rows, so ExecuteScalar yields the SELECT's row ID, e.g. 5
            // becomes ID "5"; $ID is bound too, but the insert leaves the key to SQLite.
            task.ID = Execute("INSERT INTO ConvertTask (" + Columns + ") VALUES ($Name, $FilePath, $FileType, $OutputFileType, $OutputPath, $StrConfig, $State, $FileSize, $SvlFileSize, $CreateTime, $BeginTime, $FinishTime); SELECT last_insert_rowid();", task).ToString();
        }

        public void UpdateTask(ConvertTask task)
        {
            // Rewrites every column from the object; the service calls this on each state change.
            Execute("UPDATE ConvertTask SET Name = $Name, FilePath = $FilePath, FileType = $FileType, OutputFileType = $OutputFileType, OutputPath = $OutputPath, StrConfig = $StrConfig, State = $State, FileSize = $FileSize, SvlFileSize = $SvlFileSize, CreateTime = $CreateTime, BeginTime = $BeginTime, FinishTime = $FinishTime WHERE ID = $ID", task);
        }

        public void UpdateConfig(string id, string strConfig)
        {
            // The temporary task binds all its properties, mostly null and State 0, but the SQL
            // uses only $StrConfig and $ID.
            Execute("UPDATE ConvertTask SET StrConfig = $StrConfig WHERE ID = $ID", new ConvertTask { ID = id, StrConfig = strConfig });
        }

        /// <summary>
        /// Every stored task, oldest first.
        /// </summary>
        public List<ConvertTask> GetTasks()
        {
            List<ConvertTask> tasks = new List<ConvertTask>();
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // Ordered by ID, so the oldest insert comes first.
                command.CommandText = "SELECT ID, " + Columns + " FROM ConvertTask ORDER BY ID";
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // State comes back from its integer, e.g. 2 is 完成.
                        tasks.Add(new ConvertTask
                        {
                            ID = reader.GetInt64(0).ToString(),
                            Name = Text(reader, 1),
                            FilePath = Text(reader, 2),
                            FileType = Text(reader, 3),
                            OutputFileType = Text(reader, 4),
                            OutputPath = Text(reader, 5),
                            StrConfig = Text(reader, 6),
                            State = (ConvertTask.ConvertState)reader.GetInt32(7),
                            FileSize = Text(reader, 8),
                            SvlFileSize = Text(reader, 9),
                            CreateTime = Text(reader, 10),
                            BeginTime = Text(reader, 11),
                            FinishTime = Text(reader, 12)
                        });
                    }
                }
            }
            return tasks;
        }

        private static string Text(SqliteDataReader reader, int index)
        {
            // NULL becomes null, e.g. BeginTime of a task that never started.
            return reader.IsDBNull(index) ? null : reader.GetString(index);
        }

        /// <summary>
        /// Runs the SQL with the task's stored fields as its parameters ($Name ...); the first value it returns.
        /// </summary>
        private object Execute(string sql, ConvertTask task)
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                if (task != null)
                {
                    // Properties without a setter, such as StateShow, are skipped.
                    foreach (PropertyInfo property in typeof(ConvertTask).GetProperties())
                    {
                        if (property.CanWrite)
                        {
                            // The enum is stored as its number 0 to 3, which GetTasks reads back
                            // with GetInt32.
                            object value = property.Name == "State" ? (int)task.State : property.GetValue(task, null);
                            // A null property is bound as DBNull.Value, which stores SQL NULL.
                            command.Parameters.AddWithValue("$" + property.Name, value ?? DBNull.Value);
                        }
                    }
                }
                // Statements that return no rows give null here, and only AddTask uses the result.
                return command.ExecuteScalar();
            }
        }
    }
}
