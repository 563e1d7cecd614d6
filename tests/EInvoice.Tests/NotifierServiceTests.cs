using ClassLibrary;
using EgyptianIntegService;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using TaxServicesStandIn;
using Xunit;

namespace EInvoice.Tests
{
    public class NotifierServiceTests
    {
        /// <summary>Starts the worker on the folder and stops it once its first sync run has stamped the history file.</summary>
        static async Task RunWorker(StandIns standIns)
        {
            // CurrentPath is the program folder StandIns prepared, so the worker reads
            // UserInfo.json there and writes its history, PreviousUUID.txt and so on into it.
            var worker = new Worker(NullLogger<Worker>.Instance) { CurrentPath = standIns.Folder };
            await worker.StartAsync(CancellationToken.None);
            // Polls every 100 ms for at most 300 tries, about 30 seconds. If the file never
            // appears, the loop just ends and the worker is stopped anyway, so a hung run shows up
            // as failing assertions rather than a hung test.
            for (int i = 0; i < 300 && !File.Exists(standIns.Folder + "EgyptHistory.json"); i++) await Task.Delay(100);
            await worker.StopAsync(CancellationToken.None);
        }

        [Fact]
        public async Task SyncRunSignsAndSendsTheBillsAndRecordsWhatEtaAccepted()
        {
            await using var standIns = await new StandIns().Start();
            await RunWorker(standIns);

            var invoice = Assert.Single(standIns.Eta.Documents);
            Assert.Equal("Valid", invoice.Value.Status);
            // Receipts are ordered by receiptNumber so their chain order is known, then reduced to
            // their uuids.
            var receipts = standIns.Eta.Receipts.OrderBy(r => r.Value.Json["header"]["receiptNumber"].ToString()).Select(r => r.Key).ToList();
            Assert.Equal(2, receipts.Count);
            // The first receipt has an empty previousUUID and the second points at the first, so
            // the receipts form a chain.
            Assert.Equal(new[] { "", receipts[0] }, receipts.Select(uuid => standIns.Eta.Receipts[uuid].Json["header"]["previousUUID"].ToString()));
            // After the run, PreviousUUID.txt holds the uuid of the last accepted receipt, which
            // is the start point for the next chain.
            Assert.Equal(receipts[1], File.ReadAllText(standIns.Folder + "PreviousUUID.txt"));
            var rows = standIns.Database.Query("SELECT Notes, Status, StatusResponse, BillApiResponse FROM mnrBillIntegration WHERE SystemFlag = 3 ORDER BY BillID");
            // Notes "1" marks the invoice row and "2" the receipt rows. Status 4 goes with
            // "Valid", and BillApiResponse holds the key ETA stored each document under.
            Assert.Equal(new[] { ("1", 4, "Valid", invoice.Key), ("2", 4, "Valid", receipts[0]), ("2", 4, "Valid", receipts[1]) },
                rows.Select(r => ((string)r["Notes"], (int)r["Status"], (string)r["StatusResponse"], (string)r["BillApiResponse"])));
            var history = JsonConvert.DeserializeObject<SynchTimeInfo>(File.ReadAllText(standIns.Folder + "EgyptHistory.json"));
            // The history stamp must fall within the last minute, so the test proves it was
            // written by this run.
            Assert.InRange(history.SuccessExportLastRunTime, DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public async Task ARefusedInvoiceOrReceiptIsRecordedNotResentAndTheReceiptChainStaysOnTheLastAcceptedOne()
        {
            await using var earlier = await new StandIns().Start();
            await RunWorker(earlier);
            await using var standIns = await new StandIns().Start();
            // ETA already holds this invoice (its internalID) and the first receipt (its uuid), so it refuses both.
            var invoice = earlier.Eta.Documents.Single();
            // The first receipt of the chain is the one with an empty previousUUID.
            var first = earlier.Eta.Receipts.Single(r => r.Value.Json["header"]["previousUUID"].ToString() == "");
            standIns.Eta.Documents[invoice.Key] = invoice.Value;
            standIns.Eta.Receipts[first.Key] = first.Value;
            await RunWorker(standIns);

            var rows = standIns.Database.Query("SELECT ID, Notes, Status, BillApiResponse, Response FROM mnrBillIntegration ORDER BY BillID");
            // Both refused documents are recorded with Status 0. Only the second receipt reaches
            // 4.
            Assert.Equal(new[] { ("1", 0), ("2", 0), ("2", 4) }, rows.Select(r => ((string)r["Notes"], (int)r["Status"])));
            Assert.Contains("already submitted", (string)rows[0]["Response"]);
            // The invoice's refusal text lands in Response, while the receipt's refusal lands in
            // BillApiResponse.
            Assert.Contains("uuid does not match", (string)rows[1]["BillApiResponse"]);
            string accepted = File.ReadAllText(standIns.Folder + "PreviousUUID.txt");
            Assert.Equal(accepted, (string)rows[2]["BillApiResponse"]);
            // The accepted receipt has an empty previousUUID: the refused first receipt did not
            // become the chain's predecessor.
            Assert.Equal("", standIns.Eta.Receipts[accepted].Json["header"]["previousUUID"].ToString());

            // RunWorker waits only for this file to exist, so it must be removed or the second run
            // would be stopped at once.
            File.Delete(standIns.Folder + "EgyptHistory.json");
            await RunWorker(standIns);
            // Identical row IDs after the second run show that refused documents were not resent
            // and no rows were added.
            Assert.Equal(rows.Select(r => r["ID"]), standIns.Database.Query("SELECT ID FROM mnrBillIntegration ORDER BY BillID").Select(r => r["ID"]));
        }

        [Fact]
        public async Task NothingIsSentOutsideTheExportWindow()
        {
            await using var standIns = await new StandIns().Start();
            // The window is moved one to two hours ahead. The "s" format matches the shipped
            // timestamps that are replaced on the next line.
            string start = DateTime.Now.AddHours(1).ToString("s"), end = DateTime.Now.AddHours(2).ToString("s");
            standIns.Settings(text => text.Replace("2024-01-01T00:00:00", start).Replace("2024-01-01T23:59:59", end));
            var userInfo = JsonConvert.DeserializeObject<UserInfoDTO>(File.ReadAllText(standIns.Folder + "UserInfo.json"));

            // Called directly, so the false result can be checked. Outside the window it sends
            // nothing and writes no history file.
            Assert.False(await EgyptianIntServiceSync.EgyptianServiceIntSync(userInfo, standIns.Folder + "EgyptHistory.json", standIns.Folder, NullLogger.Instance));

            Assert.Empty(standIns.Eta.Documents);
            Assert.Empty(standIns.Eta.Receipts);
            Assert.False(File.Exists(standIns.Folder + "EgyptHistory.json"));
        }

        [Fact]
        public async Task ARefusedEtaLoginStopsTheRunBeforeAnythingIsSent()
        {
            await using var standIns = await new StandIns().Start();
            // Changing the secret makes the ETA login fail.
            standIns.Settings(text => text.Replace("eta-client-secret", "wrong-secret"));
            await RunWorker(standIns);

            Assert.Empty(standIns.Eta.Documents);
            Assert.Empty(standIns.Eta.Receipts);
            Assert.Empty(standIns.Database.Query("SELECT * FROM mnrBillIntegration"));
            var history = JsonConvert.DeserializeObject<SynchTimeInfo>(File.ReadAllText(standIns.Folder + "EgyptHistory.json"));
            // The history file is still written, which also ends RunWorker's wait, but its export
            // time stays at the default.
            Assert.Equal(default, history.SuccessExportLastRunTime);
        }

        [Fact]
        public async Task StatusRefreshTakesEachSentEgyptianRowsStatusFromEta()
        {
            await using var standIns = await new StandIns().Start();
            // U1 is known as invalid with an error and U2 as submitted. U3 is unknown to ETA.
            standIns.Eta.Documents["U1"] = new EtaDocument { Json = new JsonObject(), Status = "Invalid", Errors = { "totalAmount does not add up" } };
            standIns.Eta.Receipts["U2"] = new EtaDocument { Json = new JsonObject(), Status = "Submitted" };
            // Rows 1 to 3 are Egyptian (SystemFlag 3) with Status 1. Row 4 has SystemFlag 4 and
            // must be left alone.
            standIns.Database.Execute(@"INSERT INTO mnrBillIntegration (ID, Number, BillID, Date, SystemFlag, Status, BillApiResponse, StatusResponse, Notes, Response) VALUES
                ('a0000000-0000-4000-8000-000000000001', 1, 'b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b01', '2024-06-02', 3, 1, 'U1', 'Unknown', '1', ''),
                ('a0000000-0000-4000-8000-000000000002', 2, 'b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b02', '2024-06-02', 3, 1, 'U2', 'Unknown', '2', ''),
                ('a0000000-0000-4000-8000-000000000003', 3, 'b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b03', '2024-06-02', 3, 1, 'U3', 'Unknown', '1', ''),
                ('a0000000-0000-4000-8000-000000000004', 4, 'b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b04', '2024-06-02', 4, 1, 'R1', 'sent', NULL, NULL)");
            await RunWorker(standIns);

            var rows = standIns.Database.Query("SELECT BillApiResponse, SystemFlag, Status, StatusResponse, Response FROM mnrBillIntegration ORDER BY BillApiResponse");
            // Ordering by BillApiResponse gives R1, U1, U2, U3.
            Assert.Equal(new[] { "R1", "U1", "U2", "U3" }, rows.Select(r => r["BillApiResponse"]));
            Assert.Equal((4, 1), (rows[0]["SystemFlag"], rows[0]["Status"]));
            // Invalid maps to Status 2, and ETA's error text is copied into Response.
            Assert.Equal((2, "Invalid"), (rows[1]["Status"], rows[1]["StatusResponse"]));
            Assert.Contains("totalAmount does not add up", (string)rows[1]["Response"]);
            Assert.Equal((3, "Submitted"), (rows[2]["Status"], rows[2]["StatusResponse"]));
            // A uuid ETA does not know leaves the row's Status and StatusResponse unchanged.
            Assert.Equal((1, "Unknown"), (rows[3]["Status"], rows[3]["StatusResponse"]));
        }

        [Fact]
        public async Task GatewayGivesTheCompanysActiveIntegrationSubscriptions()
        {
            await using var standIns = await new StandIns().Start();
            // There are three subscriptions: one active and one inactive for the same application,
            // plus an active one for another application.
            standIns.Config.Gateway.Subscriptions["Elbevia Trading"] = JsonNode.Parse(@"[
                { ""ApplicationsId"": ""f1d142e8-e9b7-41e7-43a9-08d693e759b3"", ""IsActive"": true, ""OId"": [ 1003, 17 ], ""minorVersion"": 1 },
                { ""ApplicationsId"": ""f1d142e8-e9b7-41e7-43a9-08d693e759b3"", ""IsActive"": false, ""OId"": [ 1004 ], ""minorVersion"": 1 },
                { ""ApplicationsId"": ""00000000-0000-4000-8000-000000000001"", ""IsActive"": true, ""OId"": [ 1004 ], ""minorVersion"": 2 } ]").AsArray();
            var userInfo = JsonConvert.DeserializeObject<UserInfoDTO>(File.ReadAllText(standIns.Folder + "UserInfo.json"));
            var api = new Api();

            string token = await api.ApiAuth(NullLogger.Instance, userInfo);
            var subscribe = await api.GetSubscriptionsByName(NullLogger.Instance, userInfo.SettingInfoList[0], token);

            // Of the active matching subscription's OId [1003, 17], only 1003 is expected. The
            // inactive subscription and the other application's subscription contribute nothing.
            Assert.Equal(new[] { 1003 }, subscribe.OId);
        }

        [Theory]
        [InlineData("23:30", true)]
        [InlineData("12:00", false)]
        public void AnExportWindowMayPassMidnight(string now, bool inside)
        {
            DateTime At(string time) => DateTime.Parse("2020-02-02 " + time);
            // The window runs from 22:00 to 06:00 the next morning. The checked time lies 1000
            // days after the window's date, so only the time of day may decide: 23:30 is inside
            // and 12:00 is outside.
            Assert.Equal(inside, Utility.CompareDateTime(At(now).AddDays(1000), At("22:00"), At("06:00")));
        }
    }
}
