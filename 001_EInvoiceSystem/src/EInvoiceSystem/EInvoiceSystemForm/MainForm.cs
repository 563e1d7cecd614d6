/*
 * Builds the main window in code. It reads the settings file once, gives the same settings object
 * to both pages and pairs each page with a button in a left strip. A click highlights its button
 * and shows the page at the same index, so the title array and the pages list must stay in the
 * same order. The first page is shown at start.
 */
using ClassLibrary;
using NavigationView;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EInvoiceSystemForm
{
    /// <summary>The navigation buttons on the left and their pages on the right; the settings are SyrianSetting.json in <c>folder</c>.</summary>
    public class MainForm : Form
    {
        public static readonly Color DefaultButtonColor = Color.WhiteSmoke;
        public static readonly Color SelectedButtonColor = Color.LightSteelBlue;
        private readonly NavigationButtons navigationButtons;
        private readonly NavigationControl navigationControl;

        public MainForm(string folder)
        {
            Text = "E-Invoice System";
            ClientSize = new Size(760, 460);
            // A missing or malformed settings file throws here, in the constructor, before the
            // window appears.
            var settings = JsonConvert.DeserializeObject<JsonSettingInfo>(File.ReadAllText(Path.Combine(folder, "SyrianSetting.json")));
            var pages = new List<UserControl> { new SyncPage(settings, Path.Combine(folder, "SyrianHistory.json")), new SettingsPage(settings) };
            var buttons = new List<Button>();
            var content = new Panel { Name = "contentPanel", Dock = DockStyle.Fill };
            var strip = new FlowLayoutPanel { Dock = DockStyle.Left, Width = 160, FlowDirection = FlowDirection.TopDown };
            // The fill panel is added before the left-docked strip; WinForms docks in reverse
            // order of adding, so the strip takes the left edge and the panel fills the rest.
            Controls.Add(content);
            Controls.Add(strip);
            foreach (var title in new[] { "Syrian sync", "Settings" })
            {
                // For example, "Syrian sync" gives the name "SyriansyncButton".
                var button = new Button { Name = title.Replace(" ", "") + "Button", Text = title, Size = new Size(150, 40), FlatStyle = FlatStyle.Flat };
                buttons.Add(button);
                strip.Controls.Add(button);
            }
            navigationButtons = new NavigationButtons(buttons, DefaultButtonColor, SelectedButtonColor);
            navigationControl = new NavigationControl(pages, content);
            for (var i = 0; i < buttons.Count; i++)
            {
                // This copy is made on every pass; without it, each handler would capture the
                // shared loop variable, which is 2 by the time any click runs.
                var index = i;
                buttons[i].Click += (sender, e) =>
                {
                    navigationButtons.Highlight(buttons[index]);
                    navigationControl.Display(index);
                };
            }
            navigationButtons.Highlight(buttons[0]);
            navigationControl.Display(0);
        }
    }
}
