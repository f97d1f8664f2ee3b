using Microsoft.Data.Sqlite;
using SqlServer;
using Xunit;

namespace DalveZo.Tests;

// One SQL Server stand-in on 127.0.0.1:1433 (the port DalveZo's cloud strings name) for the whole run, on a fresh database.
public sealed class SqlFixture : IDisposable
{
    /// <summary>
    /// Tests pass this ready-made string wherever the library expects a connection string rather
    /// than a config path.
    /// </summary>
    public const string Local = "Data Source=127.0.0.1; Initial Catalog=PMLOCAL; User ID=sa; Password=<PASSWORD>";
    public readonly string Dir = Directory.CreateTempSubdirectory("dalvezo").FullName;
    public readonly string LocalConfig;
    readonly SqlServerStandIn _server;

    public SqlFixture()
    {
        _server = new SqlServerStandIn(Path.Combine(Dir, "pm.db"));
        _server.Start();
        // The ini's lines are read by the library as they stand.
        LocalConfig = Config("local", "01:PM", "07:2", "07:127.0.0.1", "07:PMLOCAL");
        Insert("FUNCIONARIOS", 7, "Ana", "1111", true);
        Insert("FUNCIONARIOS", 8, "Bia", "2222", false);
        Insert("USUARIO", 5, 1, "joao", "s3nha", "João", "Entregador", true, "10;20", "MOB", "4321", false);
        Insert("MOVCAIXA", 1, new DateTime(2024, 5, 1, 8, 0, 0), new DateTime(2024, 5, 1, 18, 0, 0));
        // The null becomes DBNull in Insert, leaving this row without a closing time.
        Insert("MOVCAIXA", 2, new DateTime(2024, 5, 2, 8, 30, 0), null);
        Insert("MOVCAIXA", 3, new DateTime(2024, 5, 3, 8, 0, 0), new DateTime(2024, 5, 3, 12, 0, 0));
        Insert("TIPOINTEGRACAO", 3, "iFood", "user", "pw", "tok", "C:\\PM", "C:\\Sis", "cid", "csec");
        Insert("EMPRESA", 1, 10, "Loja 1", "Pizzaria");
        Insert("LOJAS", "9001");
        Insert("LOJAS", "9002");
        Insert("LOJAHORA", 1, 10, 2, "08:00", "18:00", true);
        Insert("LOJAHORA", 1, 10, 3, "09:00", "17:00", false);
        Insert("SISTEMA", 4, "2.0");
    }

    /// <summary>
    /// Creates the folder if needed, overwrites its pmconfig.ini and returns the full path, so
    /// reusing a folder replaces the earlier file.
    /// </summary>
    public string Config(string folder, params string[] lines)
    {
        var file = Path.Combine(Directory.CreateDirectory(Path.Combine(Dir, folder)).FullName, "pmconfig.ini");
        File.WriteAllLines(file, lines);
        return file;
    }

    void Insert(string table, params object?[] values)
    {
        using var c = new SqliteConnection($"Data Source={Path.Combine(Dir, "pm.db")}");
        c.Open();
        using var cmd = c.CreateCommand();
        // Values go in as parameters @p0 to @pn, while the table name is placed in the text
        // directly.
        cmd.CommandText = $"INSERT INTO {table} VALUES ({string.Join(",", values.Select((_, i) => "@p" + i))})";
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
        cmd.ExecuteNonQuery();
    }

    public void Dispose()
    {
        _server.Dispose();
        // Releasing pooled SQLite handles first keeps the open pm.db from blocking the directory
        // delete.
        SqliteConnection.ClearAllPools();
        Directory.Delete(Dir, true);
    }
}

/// <summary>
/// Binds the name used by [Collection("sql")] to the shared fixture.
/// </summary>
[CollectionDefinition("sql")]
public class SqlCollection : ICollectionFixture<SqlFixture> { }
