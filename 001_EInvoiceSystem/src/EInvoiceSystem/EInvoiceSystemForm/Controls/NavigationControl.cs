/*
 * Shows one of several user controls inside a panel: the constructor docks each control to fill
 * the panel and adds it, so they are stacked, and Display brings the control at a list index to
 * the front.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NavigationView
{
    public class NavigationControl
    {
        private Panel panel;
        private List<UserControl> userControlList = new List<UserControl>();

        public NavigationControl(List<UserControl> userControlList, Panel panel)
        {
            this.userControlList = userControlList;
            this.panel = panel;
            AddUserControls();
        }

        private void AddUserControls()
        {
            for (var i = 0; i < userControlList.Count(); i++)
            {
                userControlList[i].Dock = DockStyle.Fill;
                panel.Controls.Add(userControlList[i]);
            }
        }

        public void Display(int index)
        {
            // Only the upper bound is checked, so an index equal to or past the count does
            // nothing.
            if (index < userControlList.Count())
            {
                userControlList[index].BringToFront();
            }
        }
    }
}
