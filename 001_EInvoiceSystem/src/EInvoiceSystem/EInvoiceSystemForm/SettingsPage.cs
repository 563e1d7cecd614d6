/*
 * Shows the settings as one read-only, multi-line label that is built once in the constructor, so
 * later changes to the settings object are not shown.
 */
using ClassLibrary;
using System.Windows.Forms;

namespace EInvoiceSystemForm
{
    /// <summary>Shows the database and the schedule that the Syrian sync uses (SyrianSetting.json).</summary>
    public class SettingsPage : UserControl
    {
        public SettingsPage(JsonSettingInfo settings)
        {
            var info = settings.FormInfo;
            // Indexed by ExportTime, so only values 0 to 3 work; for example, ExportTime 1 with an
            // interval of 2 reads "Export every 2 hours".
            string[] units = { "minutes", "hours", "days", "months" };
            Controls.Add(new Label
            {
                Name = "settingsLabel",
                Dock = DockStyle.Fill,
                Text = "Server: " + info.Servername + "\nDatabase: " + info.DbSql + "\nUser: " + info.Username
                    + "\nExport every " + info.ExportSyncInterval + " " + units[info.ExportTime]
                    + " between " + info.ExportStartTime.ToString("t") + " and " + info.ExportEndTime.ToString("t"),
            });
        }
    }
}
