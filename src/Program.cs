/*
 * Runs the application by showing frmFtp in a Windows Forms message loop.
 */
using System;
using System.Windows.Forms;

namespace ftp_img
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmFtp());
        }
    }
}
