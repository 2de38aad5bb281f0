/*
 * Starts the app with visual styles and GDI+ text rendering off by default, running Form1 on an
 * STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace Listen_Mode
{
    static class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
