/*
 * Keeps a group of buttons colored as a single-selection set: the constructor paints every listed
 * button in the default color, and Highlight gives the selected color to the matching button and
 * resets all the others.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NavigationView
{
    public class NavigationButtons
    {
        private List<Button> buttons;
        private Color defaultColor;
        private Color selectedColor;

        public NavigationButtons(List<Button> buttons, Color defaultColor, Color selectedColor)
        {
            this.buttons = buttons;
            this.defaultColor = defaultColor;
            this.selectedColor = selectedColor;
            SetButtonColor();
        }

        private void SetButtonColor()
        {
            foreach (var btn in buttons)
            {
                btn.BackColor = defaultColor;
            }
        }

        public void Highlight(Button selectedButton)
        {
            foreach (var btn in buttons)
            {
                // Matching is by reference, so a button that is not in the list matches nothing
                // and every listed button ends in the default color.
                if (btn == selectedButton)
                {
                    selectedButton.BackColor = selectedColor;
                }
                else
                {
                    btn.BackColor = defaultColor;
                }
            }
        }
    }
}
