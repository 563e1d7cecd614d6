/*
 * Runs SQL against the EInvoice catalog on a local server at the given port. Execute runs a
 * statement for its side effects, and Query returns every result row as a dictionary from column
 * name to value. Each call opens and disposes its own connection, so calls share nothing but the
 * connection string.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace EInvoice.Tests
{
    /// <summary>The tests' own client of the EInvoice catalog in the SQL Server stand-in (built by both test projects).</summary>
    public sealed class TestDatabase
    {
        readonly string connectionString;

        public TestDatabase(int port)
        {
            connectionString = "Data Source=127.0.0.1," + port + ";Initial Catalog=EInvoice;User ID=sa;Password=Elbevia#2024;MultipleActiveResultSets=True";
        }

        public void Execute(string sql)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public List<Dictionary<string, object>> Query(string sql)
        {
            var rows = new List<Dictionary<string, object>>();
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Keys are the column names, so a result with two columns of the same name
                        // makes ToDictionary throw; alias such columns in the query. NULL cells
                        // come back as DBNull.Value from GetValue, not as null.
                        rows.Add(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetValue));
                    }
                }
            }
            return rows;
        }
    }
}
