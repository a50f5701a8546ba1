// Starts the stand-ins: "sql PORT" (SQL Server over PostgreSQL), "apply FILE" (runs a T-SQL file through the
// SQL Server stand-in's engine) and "sms PORT USERNAME PASSWORD FILE" (the SMS gateway, writing the messages it
// accepts to FILE). PostgreSQL is reached through PGHOST, PGUSER, PGPASSWORD and PGDATABASE.
using System;
using System.Collections.Generic;
using System.IO;
using Npgsql;

static class Program
{
    static void Main(string[] args)
    {
        Func<string, string> env = Environment.GetEnvironmentVariable;
        string connectionString = "Host=" + env("PGHOST") + ";Username=" + env("PGUSER") + ";Password=" + env("PGPASSWORD") + ";Database=" + env("PGDATABASE");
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
            case "sms":
                new SmsGateway(args[2], args[3], args[4]).Listen(int.Parse(args[1]));
                break;
        }
    }
}
