// Part of the SQL Server stand-in (see Program.cs): the database, made on SQLite from the
// project's schema file. Tables are created as the file says; each stored procedure is kept by
// name with its declared parameters and defaults, and its body is run on SQLite when called.
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// <summary>A message that goes back to the client as an error token.</summary>
class SqlError(string message) : Exception(message);

/// <summary>One result set: column names and rows.</summary>
record ResultSet(string[] Names, List<object[]> Rows);

record Procedure(string Name, List<(string Name, object Default, bool HasDefault)> Parameters, string Body);

class Database
{
    readonly SqliteConnection connection = new("Data Source=:memory:");
    readonly Dictionary<string, Procedure> procedures = new(StringComparer.OrdinalIgnoreCase);

    public Database(string schemaFile)
    {
        connection.Open();
        foreach (string batch in Regex.Split(File.ReadAllText(schemaFile), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
        {
            string text = Regex.Replace(batch, @"--[^\n]*", "").Trim();
            if (text.Length == 0) continue;
            Match proc = Regex.Match(text, @"^CREATE\s+PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*?)\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!proc.Success)
            {
                using var command = new SqliteCommand(text, connection);
                command.ExecuteNonQuery();
                continue;
            }
            var parameters = new List<(string, object, bool)>();
            foreach (Match p in Regex.Matches(proc.Groups[2].Value, @"@(\w+)\s+\w+(?:\s*\([^)]*\))?(?:\s*=\s*('[^']*'|[^,\s]+))?"))
            {
                object value = DBNull.Value;
                if (p.Groups[2].Success)
                {
                    using var command = new SqliteCommand("SELECT " + p.Groups[2].Value, connection);
                    value = command.ExecuteScalar() ?? DBNull.Value;
                }
                parameters.Add((p.Groups[1].Value, value, p.Groups[2].Success));
            }
            procedures[proc.Groups[1].Value] = new Procedure(proc.Groups[1].Value, parameters, proc.Groups[3].Value);
        }
    }

    /// <summary>
    /// Runs a procedure with the arguments sent (by name, without @); those not sent take their
    /// declared defaults. Returns its result sets and the rows its statements changed (-1: none).
    /// </summary>
    public (List<ResultSet> Results, int RecordsAffected) Execute(string name, Dictionary<string, object> arguments)
    {
        lock (connection)
        {
            if (!procedures.TryGetValue(name, out Procedure procedure))
                throw new SqlError("Could not find stored procedure '" + name + "'.");
            foreach (string sent in arguments.Keys)
                if (!procedure.Parameters.Exists(p => p.Name.Equals(sent, StringComparison.OrdinalIgnoreCase)))
                    throw new SqlError("@" + sent + " is not a parameter for procedure " + procedure.Name + ".");
            using var command = new SqliteCommand(procedure.Body, connection);
            foreach (var parameter in procedure.Parameters)
            {
                var sent = arguments.FirstOrDefault(a => a.Key.Equals(parameter.Name, StringComparison.OrdinalIgnoreCase));
                if (sent.Key == null && !parameter.HasDefault)
                    throw new SqlError("Procedure or function '" + procedure.Name + "' expects parameter '@" + parameter.Name + "', which was not supplied.");
                command.Parameters.AddWithValue("@" + parameter.Name, sent.Key == null ? parameter.Default : sent.Value ?? DBNull.Value);
            }
            var results = new List<ResultSet>();
            try
            {
                using SqliteDataReader reader = command.ExecuteReader();
                do
                {
                    if (reader.FieldCount == 0) continue;
                    var set = new ResultSet(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray(), []);
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        set.Rows.Add(row);
                    }
                    results.Add(set);
                } while (reader.NextResult());
                return (results, reader.RecordsAffected);
            }
            catch (SqliteException e)
            {
                throw new SqlError(e.Message);
            }
        }
    }
}
