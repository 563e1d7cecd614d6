using Microsoft.Extensions.Logging;
using System;
using System.Data.SqlClient;

namespace ClassLibrary
{
    public static class Utility
    {
        /// <summary>The next free Number of a table.</summary>
        public static int GetNumber(ILogger _logger, string tableName, SqlConnection connection)
        {
            using (var cmd = new SqlCommand("SELECT COALESCE(MAX(Number), 0) + 1 FROM " + tableName, connection))
            {
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        /// <summary>Is the time of day of <paramref name="now"/> inside the window (which may pass midnight)?</summary>
        public static bool CompareDateTime(DateTime now, DateTime start, DateTime end)
        {
            TimeSpan time = now.TimeOfDay, from = start.TimeOfDay, to = end.TimeOfDay;
            return from <= to ? time >= from && time <= to : time >= from || time <= to;
        }
    }
}
