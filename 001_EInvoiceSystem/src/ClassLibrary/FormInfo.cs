using System;

namespace ClassLibrary
{
    /// <summary>One settings page: the gateway, the SQL Server database and the export schedule.</summary>
    public class FormInfo
    {
        public string BaseUrl { get; set; }
        public string CompanyName { get; set; }
        public string Servername { get; set; }
        public string DbSql { get; set; }
        public string Username { get; set; }
        /// <summary>Cipher text of <see cref="CryptographyClassLibrary"/>'s encryption.</summary>
        public string Password { get; set; }
        /// <summary>true: Windows (integrated) authentication.</summary>
        public bool ConnectionType { get; set; }
        /// <summary>Unit of <see cref="ExportSyncInterval"/>: 0 minutes, 1 hours, 2 days, 3 months.</summary>
        public int ExportTime { get; set; }
        public int ExportSyncInterval { get; set; }
        /// <summary>Start and end of the daily export window (time of day).</summary>
        public DateTime ExportStartTime { get; set; }
        public DateTime ExportEndTime { get; set; }
    }
}
