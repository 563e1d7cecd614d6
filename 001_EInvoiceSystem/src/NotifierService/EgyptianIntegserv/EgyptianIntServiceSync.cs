/*
 * Runs a scheduled export of bills when the configured interval has passed and the clock is inside
 * the configured window. It loads the last-run record from a JSON history file and adds the
 * interval to the last successful run time. When the export is due, it calls CallPack and writes
 * the record back with a status code. CallPack opens a SQL Server connection and copies it, the
 * logger, user settings and token into static fields of EgyptianIntServiceQuery and
 * EgyptianIntServiceApi. It then authenticates, reads issuer and bill data, sends the bills and
 * updates statuses, in that order.
 */
namespace EgyptianIntegService
{
    using ClassLibrary;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Threading.Tasks;
    using static CryptographyClassLibrary.Cryptography;

    public class EgyptianIntServiceSync
    {
        /// <summary>
        /// Status written to the history file after a successful export; failures write 2 instead.
        /// It is not reassigned here, so success records 0.
        /// </summary>
        private static int ExportFlag = 0;
        private static ClassLibrary.JsonFileHandeling JsonFileHandeling = new ();
        /// <summary>
        /// Static, so the catch block can still write back whatever record was loaded before the
        /// failure.
        /// </summary>
        private static SynchTimeInfo SynchTimeInfoObj = new ();
        private static string JsonData = "";

        /// <summary>
        /// Returns true only when an export ran and CallPack succeeded. A run that was not yet due
        /// also returns false, so the result alone does not separate a skipped run from a failed
        /// one.
        /// </summary>
        public static async Task<bool> EgyptianServiceIntSync(UserInfoDTO UserInfoobj, string EgyptHistoryFilePath, string CurrentPath, ILogger _logger)
        {
            var ok = false;
            try
            {
                if(File.Exists(EgyptHistoryFilePath))
                {
                    JsonData = ClassLibrary.JsonFileHandeling.ReadFile(_logger, EgyptHistoryFilePath);
                    if(!string.IsNullOrEmpty(JsonData))
                    {
                        // Text without this property name is treated as no history, and a fresh
                        // record is used instead of deserializing.
                        if(JsonData.Contains("SuccessExportLastRunTime"))
                        {
                            SynchTimeInfoObj = JsonConvert.DeserializeObject<SynchTimeInfo>(JsonData);
                        }
                        else
                        {
                            SynchTimeInfoObj = new ();
                        }
                    }
                    else
                    {
                        SynchTimeInfoObj = new ();
                    }
                }
                else
                {
                    SynchTimeInfoObj = new ();
                }

                var timer = SynchTimeInfoObj.SuccessExportLastRunTime;
                // ExportTime picks the unit: 0 is minutes, 1 hours, 2 days and 3 months. Any other
                // value leaves timer at the last run time. Example: last run 10:00, ExportTime 1
                // and interval 2 give 12:00.
                switch(UserInfoobj.SettingInfoList[1].FormInfo.ExportTime)
                {
                    case 0:
                        timer = timer.AddMinutes(UserInfoobj.SettingInfoList[1].FormInfo.ExportSyncInterval);
                        break;
                    case 1:
                        timer = timer.AddHours(UserInfoobj.SettingInfoList[1].FormInfo.ExportSyncInterval);
                        break;
                    case 2:
                        timer = timer.AddDays(UserInfoobj.SettingInfoList[1].FormInfo.ExportSyncInterval);
                        break;
                    case 3:
                        timer = timer.AddMonths(UserInfoobj.SettingInfoList[1].FormInfo.ExportSyncInterval);
                        break;
                }

                var dt = DateTime.Now;
                var isWithinWindow = ClassLibrary.Utility.CompareDateTime(dt, UserInfoobj.SettingInfoList[1].FormInfo.ExportStartTime,
                    UserInfoobj.SettingInfoList[1].FormInfo.ExportEndTime);

                // Both conditions must hold. With the example above, a check at 12:05 inside the
                // window runs the export, while one at 11:59 does nothing and writes no history.
                if(dt > timer && isWithinWindow)
                {
                    ok = await CallPack(_logger, CurrentPath, ExportFlag, UserInfoobj);
                    // History is written only after an export attempt, carrying ExportFlag on
                    // success and 2 on failure.
                    JsonFileHandeling.Write(_logger, ok ? ExportFlag : 2, EgyptHistoryFilePath, SynchTimeInfoObj);
                }
            }
            catch(Exception ex)
            {
                // Any exception records status 2, including a failure while reading the file or
                // indexing SettingInfoList.
                JsonFileHandeling.Write(_logger, 2, EgyptHistoryFilePath, SynchTimeInfoObj);
                _logger.LogError(ex.Message);
            }
            return ok;
        }

        /// <summary>
        /// Returns false when authentication yields an empty token or any step throws. A failed
        /// bill read is only logged and still returns true.
        /// </summary>
        public static async Task<bool> CallPack(ILogger _logger, string CurrentPath, int Flag, UserInfoDTO UserInfoobj)
        {
            var ok = true;
            var connectionString = "";
            SqlConnection connection = null;
            try
            {
                // The stored password is ciphertext and is decrypted just before it goes into the
                // connection string.
                var plaintext = DecryptCipherTextToPlainText(UserInfoobj.SettingInfoList[1].FormInfo.Password);
                var integratedSecurity = "false";
                // When ConnectionType is true, Integrated Security becomes true. User ID and
                // Password are appended in both branches.
                if(UserInfoobj.SettingInfoList[1].FormInfo.ConnectionType)
                {
                    integratedSecurity = "true";
                    connectionString = "Data Source=" + UserInfoobj.SettingInfoList[1].FormInfo.Servername +
                     ";Initial Catalog=" + UserInfoobj.SettingInfoList[1].FormInfo.DbSql +
                     ";Integrated Security=" + integratedSecurity +
                     ";Persist Security Info=false;User ID=" + UserInfoobj.SettingInfoList[1].FormInfo.Username +
                     ";Password= '" + plaintext +
                     "' ;Max Pool Size = 80;Packet Size=4096; Connect Timeout=0; MultipleActiveResultSets=True;";
                }
                else
                {
                    connectionString = "Data Source=" + UserInfoobj.SettingInfoList[1].FormInfo.Servername +
                      ";Initial Catalog=" + UserInfoobj.SettingInfoList[1].FormInfo.DbSql +
                      ";Integrated Security=" + integratedSecurity +
                      ";Persist Security Info=false;User ID=" + UserInfoobj.SettingInfoList[1].FormInfo.Username +
                      ";Password= '" + plaintext +
                      "' ;Max Pool Size = 80;Packet Size=4096; Connect Timeout=0; MultipleActiveResultSets=True;";
                }
                connection = new SqlConnection(connectionString);
                connection.Open();
                // The query methods below read these static fields, so they must be set before
                // GetIssuerInfo, GetBillsInfo or UpdateStatus run.
                EgyptianIntServiceQuery.connection = connection;
                EgyptianIntServiceQuery.CurrentPath = CurrentPath;

                EgyptianIntServiceApi._logger = EgyptianIntServiceQuery._logger = _logger;
                EgyptianIntServiceApi.UserInfoobj = EgyptianIntServiceQuery.UserInfoobj = UserInfoobj;
                var authResult = await EgyptianIntServiceApi.ApiAuth();
                // An empty string from ApiAuth means authentication failed, and then nothing is
                // queried or sent.
                if(authResult != "")
                {
                    EgyptianIntServiceApi.Token = EgyptianIntServiceQuery.Token = authResult;
                    _logger.LogInformation("before GetIssuerInfo ");
                    // The issuer record is kept in a static field of the query class rather than
                    // used in this method.
                    EgyptianIntServiceQuery.issuerrec = EgyptianIntServiceQuery.GetIssuerInfo();
                    _logger.LogInformation("after GetIssuerInfo ");
                    _logger.LogInformation("before  GetBillsInfo ");
                    var getBillsInfoRes = EgyptianIntServiceQuery.GetBillsInfo();
                    if(getBillsInfoRes)
                    {
                        _logger.LogInformation("after GetBillsInfo ");
                        _logger.LogInformation("before  SendBills ");
                        // SendBills takes the submission and receipt lists that GetBillsInfo
                        // filled in the query class's static fields.
                        await EgyptianIntServiceApi.SendBills(EgyptianIntServiceQuery.documentsubmissions_List,
                            EgyptianIntServiceQuery.ReceiptDocumentData_List, CurrentPath);
                        _logger.LogInformation("after SendBills ");
                    }
                    else
                    {
                        _logger.LogError("after GetBillsInfo faild");
                    }
                    _logger.LogInformation("before  UpdateStatus ");
                    // UpdateStatus runs whether or not the bills were read and sent, as long as a
                    // token was obtained.
                    await EgyptianIntServiceQuery.UpdateStatus();
                    _logger.LogInformation("after UpdateStatus ");
                }
                else
                {
                    _logger.LogInformation("ejept AuthToken is empty ");
                    ok = false;
                }
                // This closes the connection on the normal path. The catch block closes it as
                // well.
                connection.Close();
            }
            catch(Exception ex)
            {
                _logger.LogError("ejept CallPack" + ex.Message);
                ok = false;
                // connection is still null if the failure happened before it was created, for
                // example during decryption, hence the null-conditional call.
                connection?.Close();
            }
            return ok;
        }
    }
}
