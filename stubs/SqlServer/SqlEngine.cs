// Stand-in for Microsoft SQL Server: the database engine behind the TDS front end (TdsServer.cs). Each catalog is a
// SQLite file run through Microsoft.Data.Sqlite; the T-SQL the programs send (plain statements with @parameters)
// runs as it is, stored procedures are kept in the catalog and run with their parameters, and the declared column
// types (uniqueidentifier, datetime, float, int, bit, nvarchar) give the result's SQL Server types.
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public enum ColumnKind { Int, BigInt, Float, Bit, Guid, DateTime, NVarChar }

    public sealed class ResultSet
    {
        public string[] Names;
        public ColumnKind[] Kinds;
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>What one batch or procedure call gave: its result sets, the rows it changed, or its error.</summary>
    public sealed class Reply
    {
        public List<ResultSet> Sets = new List<ResultSet>();
        public int Affected = -1;
        public string Error;
    }

    public sealed class SqlEngine
    {
        static readonly Regex CreateProcedure = new Regex(@"^(?:\s*--[^\n]*\n)*\s*CREATE\s+PROC(?:EDURE)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?(.*?)\bAS\b(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        static readonly Regex ProcedureParameter = new Regex(@"@(\w+)\s+\w+(?:\s*\([^)]*\))?(?:\s*=\s*('(?:[^']|'')*'|[^,\s]+))?", RegexOptions.IgnoreCase);
        static readonly Regex GoLine = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        /// <summary>
        /// SET NOCOUNT is removed, so row counts are still returned after SET NOCOUNT ON, unlike
        /// SQL Server, which then sends no counts.
        /// </summary>
        static readonly Regex NoCount = new Regex(@"\bSET\s+NOCOUNT\s+(ON|OFF)\s*;?", RegexOptions.IgnoreCase);
        static readonly Regex MaxLength = new Regex(@"\(\s*max\s*\)", RegexOptions.IgnoreCase);

        readonly string folder;
        readonly Dictionary<string, SqliteConnection> catalogs = new Dictionary<string, SqliteConnection>(StringComparer.OrdinalIgnoreCase);

        public SqlEngine(string folder)
        {
            Directory.CreateDirectory(folder);
            this.folder = folder;
        }

        public bool Exists(string catalog) => File.Exists(Path.Combine(folder, catalog + ".db"));

        SqliteConnection Open(string catalog)
        {
            lock (catalogs)
            {
                if (!catalogs.TryGetValue(catalog, out var connection))
                {
                    connection = new SqliteConnection("Data Source=" + Path.Combine(folder, catalog + ".db"));
                    connection.Open();
                    using (var cmd = new SqliteCommand("CREATE TABLE IF NOT EXISTS __procedures(name TEXT PRIMARY KEY COLLATE NOCASE, parameters TEXT, body TEXT)", connection))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catalogs[catalog] = connection;
                }
                return connection;
            }
        }

        /// <summary>Runs a script of batches separated by GO lines, as sqlcmd does; the first error stops it.</summary>
        public void RunScript(string catalog, string script)
        {
            foreach (var batch in GoLine.Split(script))
            {
                if (batch.Trim().Length == 0) continue;
                var reply = Execute(catalog, batch, new Dictionary<string, object>());
                if (reply.Error != null) throw new InvalidOperationException(reply.Error + Environment.NewLine + batch);
            }
        }

        public Reply Execute(string catalog, string sql, IDictionary<string, object> parameters)
        {
            var connection = Open(catalog);
            var reply = new Reply();
            lock (connection)
            {
                try
                {
                    var create = CreateProcedure.Match(sql);
                    if (create.Success)
                    {
                        // A second CREATE PROCEDURE with the same name replaces the stored one,
                        // unlike SQL Server, which fails because the object already exists.
                        Run(connection, "INSERT OR REPLACE INTO __procedures VALUES(@n, @p, @b)", new Dictionary<string, object> { ["n"] = create.Groups[1].Value, ["p"] = create.Groups[2].Value, ["b"] = create.Groups[3].Value }, reply);
                        reply.Affected = -1;
                    }
                    else
                    {
                        Run(connection, MaxLength.Replace(NoCount.Replace(sql, ""), ""), parameters, reply);
                    }
                }
                catch (Exception ex) when (ex is SqliteException || ex is FormatException || ex is InvalidCastException)
                {
                    reply.Error = ex.Message;
                }
            }
            return reply;
        }

        public Reply ExecuteProcedure(string catalog, string name, IDictionary<string, object> parameters)
        {
            // The schema is stripped, so every schema name finds the same procedure, unlike SQL
            // Server, where procedures belong to a schema.
            name = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']');
            var found = Execute(catalog, "SELECT parameters, body FROM __procedures WHERE name = @name", new Dictionary<string, object> { ["name"] = name });
            if (found.Error != null) return found;
            if (found.Sets[0].Rows.Count == 0) return new Reply { Error = "Could not find stored procedure '" + name + "'." };
            var row = found.Sets[0].Rows[0];
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // Arguments the procedure does not declare are ignored here, unlike SQL Server, which
            // fails with too many arguments specified.
            foreach (Match declared in ProcedureParameter.Matches((string)row[0]))
            {
                string parameter = declared.Groups[1].Value, literal = declared.Groups[2].Value;
                if (parameters.TryGetValue(parameter, out var value)) values[parameter] = value;
                else if (declared.Groups[2].Success) values[parameter] = Literal(literal);
                else return new Reply { Error = "Procedure or function '" + name + "' expects parameter '@" + parameter + "', which was not supplied." };
            }
            string body = Regex.Replace((string)row[1], @"^\s*BEGIN\b|\bEND\s*;?\s*$", "", RegexOptions.IgnoreCase);
            return Execute(catalog, body, values);
        }

        static object Literal(string text)
        {
            if (text.StartsWith("'")) return text.Substring(1, text.Length - 2).Replace("''", "'");
            if (text.Equals("NULL", StringComparison.OrdinalIgnoreCase)) return null;
            // An unquoted default becomes a double whatever the parameter's declared type, unlike
            // SQL Server, which converts it to that type.
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        static void Run(SqliteConnection connection, string sql, IDictionary<string, object> parameters, Reply reply)
        {
            using (var cmd = new SqliteCommand(sql, connection))
            {
                foreach (var parameter in parameters)
                {
                    cmd.Parameters.AddWithValue("@" + parameter.Key.TrimStart('@'), ToSqlite(parameter.Value));
                }
                using (var reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0) reply.Sets.Add(Read(reader));
                    } while (reader.NextResult());
                    reply.Affected = reader.RecordsAffected;
                }
            }
        }

        static object ToSqlite(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Guid guid: return guid.ToString("D");
                case DateTime time: return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case bool flag: return flag ? 1L : 0L;
                default: return value;
            }
        }

        static ResultSet Read(SqliteDataReader reader)
        {
            var set = new ResultSet { Names = new string[reader.FieldCount], Kinds = new ColumnKind[reader.FieldCount] };
            var declared = new string[reader.FieldCount];
            bool hasRow = reader.Read();
            for (int i = 0; i < set.Names.Length; i++)
            {
                set.Names[i] = reader.GetName(i);
                try { declared[i] = reader.GetDataTypeName(i).ToLowerInvariant(); } catch (InvalidOperationException) { }
            }
            for (; hasRow; hasRow = reader.Read())
            {
                var row = new object[set.Names.Length];
                for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                set.Rows.Add(row);
            }
            for (int i = 0; i < set.Kinds.Length; i++)
            {
                object sample = set.Rows.Find(r => r[i] != null)?[i];
                set.Kinds[i] = Kind(declared[i] ?? "", sample);
                foreach (var row in set.Rows)
                {
                    row[i] = row[i] == null ? null : Convert(set.Kinds[i], row[i]);
                }
            }
            return set;
        }

        static ColumnKind Kind(string declared, object sample)
        {
            if (declared.Contains("uniqueidentifier")) return ColumnKind.Guid;
            if (declared.Contains("date")) return ColumnKind.DateTime;
            if (declared == "bit") return ColumnKind.Bit;
            if (declared.Contains("bigint") || declared == "integer") return ColumnKind.BigInt;
            if (declared.Contains("int")) return ColumnKind.Int;
            if (declared.Contains("float") || declared.Contains("real") || declared.Contains("decimal") || declared.Contains("numeric") || declared.Contains("money")) return ColumnKind.Float;
            if (declared.Length == 0 && sample is long) return ColumnKind.BigInt;
            if (declared.Length == 0 && sample is double) return ColumnKind.Float;
            return ColumnKind.NVarChar;
        }

        static object Convert(ColumnKind kind, object value)
        {
            switch (kind)
            {
                case ColumnKind.Guid: return Guid.Parse(value.ToString());
                case ColumnKind.DateTime: return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
                case ColumnKind.Bit: return System.Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
                case ColumnKind.BigInt: return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case ColumnKind.Int: return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case ColumnKind.Float: return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                default: return System.Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
