/*
 * End-to-end tests of the main form. Two tests start the external database and tax-service
 * processes, run the sync page against them, and check the rows written to the integration table.
 * Two others check button highlighting and page switching with no processes at all. Controls are
 * located by name anywhere in the form's control tree.
 */
using EInvoiceSystemForm;
using NavigationView;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace EInvoiceForm.Tests
{
    public class EInvoiceSystemFormTests
    {
        /// <summary>
        /// Find searches nested controls too, and Single throws when the name matches no control or
        /// more than one, so names used here must be unique within the form.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>Clicks the page's "Sync now" and lets the form run until the sync has finished.</summary>
        static string Sync(Form form)
        {
            Find<Button>(form, "syncButton").PerformClick();
            var status = Find<Label>(form, "statusLabel");
            // Keeps pumping the form's message queue on the test thread while the label still
            // starts with "Syncing", so the label can change. It gives up after 60 seconds and
            // returns the text either way, so a timeout fails an assertion on the text instead of
            // hanging.
            for (var clock = Stopwatch.StartNew(); status.Text.StartsWith("Syncing") && clock.Elapsed < TimeSpan.FromSeconds(60);)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return status.Text;
        }

        [Fact]
        public void SyncSendsTheUnsentBillsAndRecordsTheTaxSystemsAnswers()
        {
            using (var standIns = new StandInProcesses())
            using (var form = new MainForm(standIns.Folder))
            {
                // Bill 1003 gets a zero item total before the form opens, and the test then
                // expects it alone to stay unsent, with status 0 and an empty e-invoice number.
                standIns.Database.Execute("UPDATE mnrBill SET TotalItem = 0 WHERE Number = 1003");
                form.Show();

                Assert.StartsWith("Sync finished", Sync(form));

                // Only integration rows with SystemFlag 4 are read, and ordering by bill number
                // lines rows[0], rows[1] and rows[2] up with bills 1001, 1002 and 1003.
                var rows = standIns.Database.Query("SELECT b.Number, i.Status, i.StatusResponse, i.BillApiResponse, b.EFaturaNumber FROM mnrBillIntegration i JOIN mnrBill b ON b.ID = i.BillID WHERE i.SystemFlag = 4 ORDER BY b.Number");
                Assert.Equal(new[] { (1001, 1, "مرسلة"), (1002, 1, "مرسلة"), (1003, 0, "غير مرسلة") }, rows.Select(r => ((int)r["Number"], (int)r["Status"], (string)r["StatusResponse"])));
                Assert.Matches("^[0-9]{6}$", (string)rows[0]["BillApiResponse"]);
                // The e-invoice number is checked only at its fixed start and end; the part in
                // between is not asserted.
                Assert.StartsWith("#100200300_Elbevia Trading_001#1001_", (string)rows[0]["EFaturaNumber"]);
                Assert.EndsWith("_AlElbevia#b1a1e0d0-5c4b-4a39-8e27-1f0e9d8c7b01#", (string)rows[0]["EFaturaNumber"]);
                Assert.EndsWith("_AlElbevia#c0de0000-0000-4000-8000-000000000002#", (string)rows[1]["EFaturaNumber"]);
                Assert.Equal("", rows[2]["EFaturaNumber"]);
            }
        }

        [Fact]
        public void NothingIsSentOutsideTheExportWindow()
        {
            using (var standIns = new StandInProcesses())
            {
                // Moves the export window to one and two hours from now, in the sortable "s"
                // format, so the current time falls before it.
                string start = DateTime.Now.AddHours(1).ToString("s"), end = DateTime.Now.AddHours(2).ToString("s");
                // These replacements only work while the shipped settings file holds exactly these
                // two timestamps; otherwise the window stays as shipped.
                standIns.Settings(text => text.Replace("2024-01-01T00:00:00", start).Replace("2024-01-01T23:59:59", end));
                using (var form = new MainForm(standIns.Folder))
                {
                    form.Show();

                    Assert.StartsWith("Nothing sent", Sync(form));

                    // Not even an unsent row may be written.
                    Assert.Empty(standIns.Database.Query("SELECT * FROM mnrBillIntegration"));
                }
            }
        }

        [Fact]
        public void ANavigationButtonHighlightsItselfAndBringsItsPageToTheFront()
        {
            // Runs from the test output folder with no processes started, so only navigation is
            // exercised.
            using (var form = new MainForm(AppDomain.CurrentDomain.BaseDirectory))
            {
                form.Show();
                Button sync = Find<Button>(form, "SyriansyncButton"), settings = Find<Button>(form, "SettingsButton");
                var pages = Find<Panel>(form, "contentPanel").Controls;

                settings.PerformClick();
                Assert.Equal((MainForm.SelectedButtonColor, MainForm.DefaultButtonColor), (settings.BackColor, sync.BackColor));
                // The page brought to the front is expected at index 0 of the content panel's
                // controls.
                Assert.IsType<SettingsPage>(pages[0]);

                sync.PerformClick();
                Assert.Equal((MainForm.DefaultButtonColor, MainForm.SelectedButtonColor), (settings.BackColor, sync.BackColor));
                Assert.IsType<SyncPage>(pages[0]);
            }
        }

        [Fact]
        public void AnIndexPastThePagesShowsNothingElse()
        {
            using (var panel = new Panel())
            {
                var pages = new List<UserControl> { new UserControl(), new UserControl() };
                var navigation = new NavigationControl(pages, panel);

                // Index 2 is past the two pages, and the panel is expected to keep showing page 1
                // from the previous call.
                navigation.Display(1);
                navigation.Display(2);

                Assert.Same(pages[1], panel.Controls[0]);
            }
        }
    }
}
