/*
 * Starts the Windows Forms message loop with frmMainIFS as its window.
 */
using System;
using System.Windows.Forms;

namespace F12temp
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new frmMainIFS());
        }
    }
}
