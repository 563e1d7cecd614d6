/*
 * Checks whether a bill export is due and, if so, opens a SQL Server connection and has the API
 * class send the bills not yet synchronised. SyrianServiceIntSync reads the last successful export
 * time from a JSON history file, adds the configured interval, and requires the current time to be
 * past that point and accepted by the start/end window check. When due, it awaits CallPack, which
 * builds the connection string, opens the connection, stores it in
 * SyrianIntServiceQuery.connection and awaits SendAllBillNotSync. The history file is then written
 * with ExportFlag on success or 2 on failure. The file contents and last-run object live in static
 * fields.
 */
using ClassLibrary;
using CryptographyClassLibrary;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace SyrianIntService
{
    public static class SyrianIntServiceSync
    {
        /// <summary>
        /// Stays 0 in this class; it is passed to CallPack and written as the status after a
        /// successful export.
        /// </summary>
        private static int ExportFlag = 0;
        private static JsonFileHandeling JsonFileHandeling = new JsonFileHandeling();
        private static SynchTimeInfo SynchTimeInfoObj = new SynchTimeInfo();
        /// <summary>
        /// Keeps the raw text of the most recent history-file read between calls.
        /// </summary>
        private static string JsonData = "";

        public static async Task<bool> SyrianServiceIntSync(string SyrianHistoryFilePath, ILogger _logger, JsonSettingInfo JsonSettingInfo)
        {
            bool ok = false;

           
            try
            {               
                if (File.Exists(SyrianHistoryFilePath))
                {
                    JsonData = JsonFileHandeling.ReadFile(_logger, SyrianHistoryFilePath);
                    if (string.IsNullOrEmpty(JsonData) == false)
                    {
                        // Only text mentioning SuccessExportLastRunTime is deserialized; a
                        // missing, empty or unrelated file falls back to a fresh SynchTimeInfo.
                        if (JsonData.Contains("SuccessExportLastRunTime"))
                        {
                            SynchTimeInfoObj = JsonConvert.DeserializeObject<SynchTimeInfo>(JsonData);

                        }
                        else
                        {
                            SynchTimeInfoObj = new SynchTimeInfo();
                        }

                    }
                    else
                    {
                        SynchTimeInfoObj = new SynchTimeInfo();
                    }
                }
                else
                {
                    SynchTimeInfoObj = new SynchTimeInfo();

                }
                DateTime LastSyncDay = SynchTimeInfoObj.SuccessExportLastRunTime;

                // The unit comes from ExportTime: 0 minutes, 1 hours, 2 days, 3 months; any other
                // value leaves LastSyncDay unchanged. Example: last run 10:00, unit 1, interval 2
                // gives 12:00, so a check at 11:59 exports nothing.
                switch (JsonSettingInfo.FormInfo.ExportTime)
                {
                    case 0:
                        LastSyncDay = LastSyncDay.AddMinutes(JsonSettingInfo.FormInfo.ExportSyncInterval);

                        break;
                    case 1:
                        LastSyncDay = LastSyncDay.AddHours(JsonSettingInfo.FormInfo.ExportSyncInterval);

                        break;
                    case 2:
                        LastSyncDay = LastSyncDay.AddDays(JsonSettingInfo.FormInfo.ExportSyncInterval);

                        break;
                    case 3:
                        LastSyncDay = LastSyncDay.AddMonths(JsonSettingInfo.FormInfo.ExportSyncInterval);

                        break;
                }


                DateTime CurrentDateTime = DateTime.Now;

                var ExportTime = Utility.CompareDateTime(CurrentDateTime, JsonSettingInfo.FormInfo.ExportStartTime, JsonSettingInfo.FormInfo.ExportEndTime);


                // Both gates must pass; otherwise ok stays false and the history file is left
                // untouched.
                if (CurrentDateTime > LastSyncDay && ExportTime)
                {

                    {

                        ok = await CallPack( _logger, ExportFlag, JsonSettingInfo);
                        if (ok)
                        {
                            // The same SynchTimeInfoObj read above is passed on both paths; only
                            // the status flag differs.
                            JsonFileHandeling.Write(_logger, ExportFlag, SyrianHistoryFilePath, SynchTimeInfoObj);

                        }
                        else
                        {
                            JsonFileHandeling.Write(_logger, 2, SyrianHistoryFilePath, SynchTimeInfoObj);

                        }
                    }

                }



            }
            catch (Exception ex)
            {

                // Any exception, including one from reading or parsing the history file, writes
                // status 2 and returns false.
                JsonFileHandeling.Write(_logger, 2, SyrianHistoryFilePath, SynchTimeInfoObj);
                _logger.LogError(ex.Message);
                return false;
            }



            return ok;
        }



        /// <summary>
        /// Returns false when building or opening the connection or sending the bills throws,
        /// otherwise true.
        /// </summary>
        public static async Task<bool> CallPack(ILogger _logger, int SyncFlag, JsonSettingInfo JsonSettingInfo)
        {

            var ConnectionString = "";
            SqlConnection connection = null;

            try
            {
                _logger.LogInformation("callback start ");

                var PasswordDec = Cryptography.DecryptCipherTextToPlainText(JsonSettingInfo.FormInfo.Password);

                string IntegratedSecu = "false";

                // Both branches differ only in Integrated Security; when it is true, SQL Server
                // uses Windows credentials and ignores User ID and Password. Connect Timeout=0
                // makes the open wait without limit.
                if (JsonSettingInfo.FormInfo.ConnectionType)
                {
                    IntegratedSecu = "true";

                    ConnectionString = "Data Source=" + JsonSettingInfo.FormInfo.Servername + ";Initial Catalog=" + JsonSettingInfo.FormInfo.DbSql + ";Integrated Security=" + IntegratedSecu + ";Persist Security Info=false;User ID=" + JsonSettingInfo.FormInfo.Username + ";Password= '" + PasswordDec + "' ;Max Pool Size = 80;Packet Size=4096; Connect Timeout=0; MultipleActiveResultSets=True;";
                }
                else
                {
                    ConnectionString = "Data Source=" + JsonSettingInfo.FormInfo.Servername + ";Initial Catalog=" + JsonSettingInfo.FormInfo.DbSql + ";Integrated Security=" + IntegratedSecu + ";Persist Security Info=false;User ID=" + JsonSettingInfo.FormInfo.Username + ";Password= '" + PasswordDec + "' ;Max Pool Size = 80;Packet Size=4096; Connect Timeout=0; MultipleActiveResultSets=True;";
                }

                connection = new SqlConnection(ConnectionString);
                connection.Open();
                // Set before SendAllBillNotSync so the query code reaches this open connection;
                // the static reference remains after Close.
                SyrianIntServiceQuery.connection = connection;

                SyrianIntServiceApi SyrianIntServiceApi = new SyrianIntServiceApi();
                SyrianIntServiceApi.JsonSettingInfo = JsonSettingInfo;
                SyrianIntServiceApi._logger = _logger;
                await SyrianIntServiceApi.SendAllBillNotSync(_logger);
                _logger.LogInformation("callback finish ");
                connection.Close();

            }
            catch (Exception ex)
            {
                _logger.LogError("callback" + ex.Message);
                // The null check covers failures before the connection exists, such as during
                // password decryption.
                connection?.Close();
                return false;
            }


            return true;

        }
    }

}
