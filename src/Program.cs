using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SlimOfficeLoader
{
    static class Program
    {
        /// <summary>
        /// Windows Forms and the folder dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Zkontrolovat, zda je držena klávesa Shift
            bool isShiftPressed = (Control.ModifierKeys == Keys.Shift);

            // Exact match: Shift held together with Ctrl or Alt does not count and the loader
            // launches normally.
            if (isShiftPressed)
            {
                // Pokud je držena Shift, otevřít MainForm bez spuštění SlimOffice
                Application.Run(new MainForm());
            }
            else
            {
                // Pokud ne, spustit SlimOffice a okamžitě se ukončit
                MainForm mainForm = new MainForm();
                // Starting from Load means the constructor has already run the copy; if the start
                // fails, the form stays open for fixing the paths.
                mainForm.Load += (sender, e) =>
                {
                    mainForm.StartSlimOffice();
                };
                Application.Run(mainForm);
            }
        }
    }
}
