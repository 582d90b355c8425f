using System;
using System.Threading;
using System.Windows.Forms;

namespace cmInstaller
{
    static class Program
    {
        /// <summary>
        /// Single instance: the process that gets the mutex runs MainForm, another one asks it to
        /// show itself and ends.
        /// </summary>
        [STAThread]
        static void Main()
        {
            using (var lMutex = new Mutex(true, "cmInstaller", out bool lCreatedNew))
            {
                if (!lCreatedNew)
                {
                    NativeMethods.PostMessage((IntPtr)NativeMethods.HWND_BROADCAST, NativeMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
            }
        }
    }
}
