// Stand-in for the outside SQLite wrapper (SqliteDatabase) that DataBaseManager uses, handed on to Microsoft.Data.Sqlite.
using System;
using System.IO;
using Microsoft.Data.Sqlite;

public class SqliteDatabase
{
    private const string SchemaFile = "clicker.sql";

    private readonly string path;
    private readonly string connectionString;

    public SqliteDatabase(string dbName)
    {
        path = Path.Combine(UnityEngine.Application.persistentDataPath, dbName);
        // No pooling: every call opens and closes its own connection, so nothing keeps the file
        // open and a test can delete its save folder afterwards.
        SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
        builder.DataSource = path;
        builder.Pooling = false;
        connectionString = builder.ToString();

        if (!File.Exists(path))
        {
            Create();
        }
    }

    // Makes the database file from the schema script in StreamingAssets.
    private void Create()
    {
        string script = File.ReadAllText(Path.Combine(UnityEngine.Application.streamingAssetsPath, SchemaFile));
        string folder = Path.GetDirectoryName(Path.GetFullPath(path));
        Directory.CreateDirectory(folder);
        try
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                using (SqliteTransaction transaction = connection.BeginTransaction())
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    command.CommandText = script;
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
            }
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            // A half-made file would be taken as a finished one on the next start.
            File.Delete(path);
            throw new global::SqliteException(e.Message);
        }
    }

    public DataTable ExecuteQuery(string query)
    {
        DataTable table = new DataTable();
        try
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = query;
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            table.Columns.Add(reader.GetName(i));
                        }
                        while (reader.Read())
                        {
                            object[] values = new object[reader.FieldCount];
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                values[i] = ToValue(reader.GetValue(i));
                            }
                            table.AddRow(values);
                        }
                    }
                }
            }
        }
        catch (Microsoft.Data.Sqlite.SqliteException e)
        {
            throw new global::SqliteException(e.Message);
        }
        return table;
    }

    // GetValue follows the value's storage class: INTEGER -> long, REAL -> double, TEXT -> string,
    // BLOB -> byte[], NULL -> DBNull.
    private static object ToValue(object value)
    {
        if (value == null || value is DBNull)
        {
            return null;
        }
        if (value is long)
        {
            // The game casts with (int); its numbers all fit in an int.
            return (int)(long)value;
        }
        return value;
    }
}
