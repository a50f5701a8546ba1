// Stand-in for SQL Server's query engine: runs the T-SQL that the service sends on PostgreSQL through Npgsql.
// ScriptDom splits a batch into statements and tokenises them; each statement is rewritten token by token
// into PostgreSQL's dialect, with every variable and parameter handed on as a parameter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

class TSqlError : Exception
{
    public TSqlError(string message) : base(message)
    {
    }
}

class TSqlResult
{
    public string[] Names;
    public Type[] Types;
    public List<object[]> Rows;
    public long Count = -1;
}

class TSqlSession : IDisposable
{
    static readonly Dictionary<string, string> TypeNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "bit", "boolean" }, { "datetime", "timestamp(3)" }, { "nvarchar", "varchar" }
    };

    readonly NpgsqlConnection pg;
    // PostgreSQL folds names to lower case: result columns get back the spelling that the statement used
    readonly Dictionary<string, string> spellings = new Dictionary<string, string>();
    long lastCount;
    bool inTransaction;

    public TSqlSession(string connectionString)
    {
        pg = new NpgsqlConnection(connectionString);
        pg.Open();
    }

    public void Dispose()
    {
        pg.Dispose();
    }

    // Runs a batch; each statement's result set or row count goes to onResult.
    public void Execute(string batch, Dictionary<string, object> parameters, Action<TSqlResult> onResult)
    {
        TSqlScript script = (TSqlScript)new TSql150Parser(false).Parse(new StringReader(batch), out IList<ParseError> errors);
        if (errors.Count > 0)
        {
            throw new TSqlError("Incorrect syntax near line " + errors[0].Line + ": " + errors[0].Message);
        }
        var variables = new Dictionary<string, object>(parameters, StringComparer.OrdinalIgnoreCase);
        foreach (TSqlStatement statement in script.Batches.SelectMany(b => b.Statements))
        {
            Run(statement, variables, onResult);
        }
    }

    public void Transaction(string command)
    {
        Run(command, new List<object>());
        inTransaction = command == "BEGIN";
    }

    public void RollbackOpenTransaction()
    {
        if (inTransaction)
        {
            Transaction("ROLLBACK");
        }
    }

    void Run(TSqlStatement statement, Dictionary<string, object> variables, Action<TSqlResult> onResult)
    {
        switch (statement)
        {
            case DeclareVariableStatement declare:
                foreach (DeclareVariableElement element in declare.Declarations)
                {
                    // An initial value in the DECLARE is ignored and the variable starts as NULL,
                    // and declaring a name again resets it. SQL Server instead assigns the initial
                    // value and rejects a second declaration in the batch.
                    variables[element.VariableName.Value] = DBNull.Value;
                }
                return;
            case SetVariableStatement set:
                var values = new List<object>();
                string select = "SELECT " + Translate(set.ScriptTokenStream, set.Expression.FirstTokenIndex, set.Expression.LastTokenIndex, variables, values);
                Require(variables, set.Variable.Name);
                variables[set.Variable.Name] = Run(select, values).Rows[0][0];
                return;
            case BeginTransactionStatement:
                Transaction("BEGIN");
                return;
            case CommitTransactionStatement:
                Transaction("COMMIT");
                return;
            case RollbackTransactionStatement:
                Transaction("ROLLBACK");
                return;
        }
        var parameters = new List<object>();
        spellings.Clear();
        string sql = Translate(statement.ScriptTokenStream, statement.FirstTokenIndex, statement.LastTokenIndex, variables, parameters);
        TSqlResult result = Run(sql, parameters);
        result.Names = result.Names?.Select(n => spellings.GetValueOrDefault(n, n)).ToArray();
        lastCount = result.Count;
        onResult(result);
    }

    TSqlResult Run(string sql, List<object> parameters)
    {
        using (var command = new NpgsqlCommand(sql, pg))
        {
            foreach (object value in parameters)
            {
                command.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
            }
            try
            {
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    var result = new TSqlResult { Count = reader.RecordsAffected };
                    if (reader.FieldCount > 0)
                    {
                        result.Names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                        result.Types = Enumerable.Range(0, reader.FieldCount).Select(reader.GetFieldType).ToArray();
                        result.Rows = new List<object[]>();
                        while (reader.Read())
                        {
                            var row = new object[reader.FieldCount];
                            reader.GetValues(row);
                            result.Rows.Add(row);
                        }
                        result.Count = result.Rows.Count;
                    }
                    return result;
                }
            }
            catch (PostgresException e)
            {
                throw new TSqlError(e.MessageText + " (" + sql.Trim() + ")");
            }
        }
    }

    static void Require(Dictionary<string, object> variables, string name)
    {
        if (!variables.ContainsKey(name))
        {
            throw new TSqlError("Must declare the scalar variable \"" + name + "\".");
        }
    }

    // Rewrites the tokens first..last into PostgreSQL; variables become $n parameters added to parameters.
    string Translate(IList<TSqlParserToken> tokens, int first, int last, Dictionary<string, object> variables, List<object> parameters)
    {
        var sql = new StringBuilder();
        var suffix = new StringBuilder();
        var names = new List<string>();
        Func<int, int> next = i =>
        {
            do { i++; } while (i <= last && (tokens[i].TokenType == TSqlTokenType.WhiteSpace || tokens[i].TokenType == TSqlTokenType.SingleLineComment || tokens[i].TokenType == TSqlTokenType.MultilineComment));
            return i;
        };
        for (int i = first; i <= last; i++)
        {
            TSqlParserToken token = tokens[i];
            string text = token.Text;
            int after = next(i);
            string following = after <= last ? tokens[after].Text : "";
            if (following == "." && (text.Equals("dbo", StringComparison.OrdinalIgnoreCase) || text.Equals("[dbo]", StringComparison.OrdinalIgnoreCase)))
            {
                i = after;
                continue;
            }
            switch (token.TokenType)
            {
                case TSqlTokenType.WhiteSpace:
                case TSqlTokenType.SingleLineComment:
                case TSqlTokenType.MultilineComment:
                    sql.Append(' ');
                    continue;
                case TSqlTokenType.Semicolon:
                    continue;
                case TSqlTokenType.QuotedIdentifier:
                    text = text.Substring(1, text.Length - 2).Replace("]]", "]");
                    spellings.TryAdd(text.ToLowerInvariant(), text);
                    sql.Append('"').Append(text.ToLowerInvariant().Replace("\"", "\"\"")).Append('"');
                    continue;
                case TSqlTokenType.Variable:
                    if (text.StartsWith("@@"))
                    {
                        // Every @@ variable is replaced by the last statement's row count, so
                        // @@IDENTITY or @@TRANCOUNT also give that count. In SQL Server only
                        // @@ROWCOUNT means this.
                        sql.Append(lastCount < 0 ? 0 : lastCount);
                        continue;
                    }
                    Require(variables, text);
                    if (!names.Contains(text, StringComparer.OrdinalIgnoreCase))
                    {
                        names.Add(text);
                        parameters.Add(variables[text]);
                    }
                    sql.Append('$').Append(names.FindIndex(n => n.Equals(text, StringComparison.OrdinalIgnoreCase)) + 1);
                    continue;
                case TSqlTokenType.UnicodeStringLiteral:
                    sql.Append(text.Substring(1));
                    continue;
                case TSqlTokenType.Top:
                    // TOP (n) becomes LIMIT n at the end of the statement
                    int close = after;
                    // A TOP without parentheses, such as TOP 5, which SQL Server accepts, is not
                    // read as its own count here: the scan runs on to the next right parenthesis
                    // after it.
                    while (tokens[close].TokenType != TSqlTokenType.RightParenthesis)
                    {
                        close++;
                    }
                    suffix.Append(" LIMIT ").Append(Translate(tokens, next(after), close - 1, variables, parameters));
                    i = close;
                    continue;
                case TSqlTokenType.Identity:
                    // The IDENTITY seed and increment are dropped, so numbering follows
                    // PostgreSQL's default. SQL Server uses the given values.
                    sql.Append("generated by default as identity");
                    if (following == "(")
                    {
                        while (tokens[i].TokenType != TSqlTokenType.RightParenthesis)
                        {
                            i++;
                        }
                    }
                    continue;
                case TSqlTokenType.Insert:
                    sql.Append(text);
                    if (tokens[after].TokenType != TSqlTokenType.Into)
                    {
                        sql.Append(" INTO");
                    }
                    continue;
                case TSqlTokenType.Convert:
                case TSqlTokenType.Identifier:
                    if (text.Equals("output", StringComparison.OrdinalIgnoreCase))
                    {
                        // OUTPUT inserted.x, ... becomes RETURNING x, ... at the end of the statement
                        int end = after;
                        while (tokens[end].TokenType != TSqlTokenType.Values && tokens[end].TokenType != TSqlTokenType.Select)
                        {
                            end++;
                        }
                        suffix.Append(" RETURNING ").Append(Translate(tokens, after, end - 1, variables, parameters).Replace("inserted.", ""));
                        i = end - 1;
                        continue;
                    }
                    if (text.Equals("scope_identity", StringComparison.OrdinalIgnoreCase))
                    {
                        // lastval gives the value most recently drawn from any sequence in the
                        // session, including one drawn by a trigger. SQL Server's SCOPE_IDENTITY
                        // keeps to the current scope.
                        sql.Append("lastval");
                        continue;
                    }
                    if (following == "(" && (text.Equals("dateadd", StringComparison.OrdinalIgnoreCase) || text.Equals("datediff", StringComparison.OrdinalIgnoreCase) || token.TokenType == TSqlTokenType.Convert))
                    {
                        // the first argument (a date part or a type) is a name: hand it on as text
                        int argument = next(after);
                        sql.Append(text).Append("('").Append(tokens[argument].Text).Append('\'');
                        i = argument;
                        continue;
                    }
                    if (TypeNames.TryGetValue(text, out string type))
                    {
                        sql.Append(type);
                        if (following == "(" && tokens[next(after)].Text.Equals("max", StringComparison.OrdinalIgnoreCase))
                        {
                            i = next(next(after));
                        }
                        continue;
                    }
                    spellings.TryAdd(text.ToLowerInvariant(), text);
                    break;
            }
            sql.Append(text);
        }
        return sql.Append(suffix).ToString();
    }
}
