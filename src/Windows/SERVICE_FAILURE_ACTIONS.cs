using System;
using System.Runtime.InteropServices;

namespace dormeLio.SAT.Updater.Manual.Windows
{
    /// <summary>
    /// Failure actions of a service, laid out as Windows' SERVICE_FAILURE_ACTIONSW. lpsaActions
    /// points at cActions SC_ACTION entries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct SERVICE_FAILURE_ACTIONS
    {
        public int dwResetPeriod;
        public string lpRebootMsg;
        public string lpCommand;
        public int cActions;
        public IntPtr lpsaActions;
    }
}
