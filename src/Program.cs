/*
 * Starts the Windows Forms application with visual styles enabled and runs a main_form built from
 * the command-line arguments until it closes.
 */
using System;
using System.Windows.Forms;

namespace spv40_odt
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new main_form(args));
        }
    }
}
