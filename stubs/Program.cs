// Starts the stand-ins: "sql PORT" (SQL Server over PostgreSQL), "apply FILE" (runs a T-SQL file through the
// SQL Server stand-in's engine) and "sms PORT" (the SMS gateway). PostgreSQL is reached through PGDATABASE,
// PGHOST and PGUSER (default: drawsim on the local socket, as postgres).
using System;
using System.Collections.Generic;
using System.IO;
using Npgsql;

static class Program
{
    static void Main(string[] args)
    {
        string connectionString = "Host=" + (Environment.GetEnvironmentVariable("PGHOST") ?? "/var/run/postgresql")
            + ";Username=" + (Environment.GetEnvironmentVariable("PGUSER") ?? "postgres")
            + ";Database=" + (Environment.GetEnvironmentVariable("PGDATABASE") ?? "drawsim");
        switch (args[0])
        {
            case "sql":
                using (var pg = new NpgsqlConnection(connectionString))
                {
                    pg.Open();
                    new NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tsql.sql")), pg).ExecuteNonQuery();
                }
                new TdsServer(connectionString).Listen(int.Parse(args[1]));
                break;
            case "apply":
                using (var session = new TSqlSession(connectionString))
                {
                    session.Execute(File.ReadAllText(args[1]), new Dictionary<string, object>(), result => Console.WriteLine(result.Count + " row(s)"));
                }
                break;
        }
    }
}
