/*
 * Starts the Windows Forms application and runs MainForm, handing it the directory the program
 * runs from.
 */
using System;
using System.Windows.Forms;

namespace EInvoiceSystemForm
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            // This must run before any window is created, or Windows Forms throws
            // InvalidOperationException.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(AppDomain.CurrentDomain.BaseDirectory));
        }
    }
}
