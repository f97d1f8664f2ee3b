// Stands in for SQL Server: serves a SQLite database file over TDS (created from DalveZo/schema.sql when missing).
// Usage: dotnet run --project stubs/SqlServer -- <database file> [port, 1433]
using SqlServer;

if (args.Length == 0) { Console.Error.WriteLine("usage: SqlServer <database file> [port]"); return 1; }
int port = args.Length > 1 ? int.Parse(args[1]) : 1433;
using var server = new SqlServerStandIn(args[0], port);
server.Start();
Console.WriteLine($"SQL Server stand-in on 127.0.0.1:{port}, database {Path.GetFullPath(args[0])}");
Thread.Sleep(Timeout.Infinite);
return 0;
