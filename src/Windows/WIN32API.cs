/*
 * Declares the Win32 entry points and constants needed to change a service's failure actions and
 * to enable a privilege on the process token. The handles flow from one call to the next.
 * OpenSCManager returns a manager handle for OpenService, and its service handle goes to the two
 * ChangeServiceConfig2W aliases. OpenProcessToken returns a token handle, which
 * AdjustTokenPrivileges uses with the LUID that LookupPrivilegeValue fills.
 */
using System;
using System.Runtime.InteropServices;

namespace dormeLio.SAT.Updater.Manual.Windows
{
    /// <summary>
    /// P/Invoke declarations of the Service Control Manager and token calls used to set a
    /// service's recovery actions. Each sets the last Win32 error read by Win32Exception.
    /// </summary>
    public static class WIN32API
    {
        /// <summary>
        /// These access rights are combined with OR for OpenProcessToken (0x0020 | 0x0008 =
        /// 0x0028), which takes an int and so needs a cast.
        /// </summary>
        public const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        public const uint TOKEN_QUERY = 0x0008;
        /// <summary>
        /// This value goes into the attributes of the single privilege entry in TOKEN_PRIVILEGES to
        /// turn that privilege on.
        /// </summary>
        public const uint SE_PRIVILEGE_ENABLED = 0x0002;
        public const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

        /// <summary>
        /// OpenSCManager and OpenService take an int, so the value must be cast; 0xF01FF fits
        /// within int's positive range.
        /// </summary>
        public enum SERVICE_ACCESS : uint
        {
            SERVICE_ALL_ACCESS = 0xF01FF,
        }

        /// <summary>
        /// These values are passed as dwInfoLevel. Level 2 must go with a SERVICE_FAILURE_ACTIONS
        /// argument and level 4 with SERVICE_FAILURE_ACTIONS_FLAG, because the native call reads
        /// lpInfo according to the level.
        /// </summary>
        public enum SERVICE_INFO_LEVEL
        {
            SERVICE_CONFIG_FAILURE_ACTIONS = 2,
            SERVICE_CONFIG_FAILURE_ACTIONS_FLAG = 4,
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeServiceHandle OpenSCManager(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeServiceHandle OpenService(SafeServiceHandle hSCManager, string lpServiceName, int dwDesiredAccess);

        /// <summary>
        /// Both aliases bind the same native ChangeServiceConfig2W, each with its own ref struct
        /// type, so the marshaller knows which layout to pass.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ChangeServiceFailureActions(SafeServiceHandle hService, int dwInfoLevel, ref SERVICE_FAILURE_ACTIONS lpInfo);

        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2W", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool FailureActionsOnNonCrashFailures(SafeServiceHandle hService, int dwInfoLevel, ref SERVICE_FAILURE_ACTIONS_FLAG lpInfo);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool OpenProcessToken(IntPtr ProcessHandle, int DesiredAccess, out SafeTokenHandle TokenHandle);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool LookupPrivilegeValue(string lpSystemName, string lpName, ref long lpLuid);

        /// <summary>
        /// Passing IntPtr.Zero as PreviousState allows a BufferLength of 0. A true result alone
        /// does not prove that the privilege was granted, because Windows also reports partial
        /// assignment through the last error.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AdjustTokenPrivileges(SafeTokenHandle TokenHandle, [MarshalAs(UnmanagedType.Bool)] bool DisableAllPrivileges,
            ref TOKEN_PRIVILEGES NewState, int BufferLength, IntPtr PreviousState, ref int ReturnLength);
    }
}
