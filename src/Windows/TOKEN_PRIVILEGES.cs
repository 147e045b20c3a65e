using System.Runtime.InteropServices;

namespace dormeLio.SAT.Updater.Manual.Windows
{
    /// <summary>
    /// A token privilege list of one entry. Pack 4 places the LUID right after the 4-byte count,
    /// as Windows lays it out.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct TOKEN_PRIVILEGES
    {
        public int PrivilegeCount;
        public LUID_AND_ATTRIBUTES Privileges;
    }
}
