/*
 * Runs one sync pass on demand with the shared settings and history path, and routes the sync's
 * log into a read-only text box on the page. The status label reports whether the sync call
 * returned true. The button stays disabled while a run is awaited, so two runs cannot overlap from
 * this page.
 */
using ClassLibrary;
using Microsoft.Extensions.Logging;
using SyrianIntService;
using System;
using System.Windows.Forms;

namespace EInvoiceSystemForm
{
    /// <summary>Runs the Syrian sync (which keeps its own schedule through the history file) and shows its log.</summary>
    public class SyncPage : UserControl
    {
        private readonly Label statusLabel = new Label { Name = "statusLabel", Dock = DockStyle.Top, Height = 30, Text = "Not run yet" };
        private readonly TextBox logBox = new TextBox { Name = "logBox", Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public SyncPage(JsonSettingInfo settings, string historyFilePath)
        {
            var syncButton = new Button { Name = "syncButton", Text = "Sync now", Dock = DockStyle.Top, Height = 40 };
            syncButton.Click += async (sender, e) =>
            {
                syncButton.Enabled = false;
                statusLabel.Text = "Syncing...";
                bool ran = await SyrianIntServiceSync.SyrianServiceIntSync(historyFilePath, new TextBoxLogger(logBox), settings);
                statusLabel.Text = ran ? "Sync finished at " + DateTime.Now.ToString("T") : "Nothing sent: outside the schedule, or the run failed (see the log)";
                syncButton.Enabled = true;
            };
            // The fill control is added before the top-docked ones; because docking works in
            // reverse order of adding, the button ends up topmost, the label sits under it and the
            // log box fills the rest.
            Controls.Add(logBox);
            Controls.Add(statusLabel);
            Controls.Add(syncButton);
        }

        /// <summary>Writes the sync's log into the page.</summary>
        private class TextBoxLogger : ILogger
        {
            private readonly TextBox box;

            public TextBoxLogger(TextBox box)
            {
                this.box = box;
            }

            /// <summary>
            /// Scopes are not kept; a using block over this null result does nothing.
            /// </summary>
            public IDisposable BeginScope<TState>(TState state) => null;

            /// <summary>
            /// Every log level is written.
            /// </summary>
            public bool IsEnabled(LogLevel logLevel) => true;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                string line = logLevel + ": " + formatter(state, exception) + Environment.NewLine;
                // Log can be called from a thread other than the UI thread; in that case
                // BeginInvoke queues the append on the UI thread without blocking the caller.
                if (box.InvokeRequired) box.BeginInvoke((Action)(() => box.AppendText(line)));
                else box.AppendText(line);
            }
        }
    }
}
