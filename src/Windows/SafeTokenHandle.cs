/*
 * Owns a process token handle and closes it with CloseHandle when disposed or finalized; zero and
 * -1 count as invalid.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace dormeLio.SAT.Updater.Manual.Windows
{
    [SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    public class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        // Called by P/Invoke when returning SafeHandles
        private SafeTokenHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Takes ownership of an existing raw handle, so the caller must not close that handle
        /// separately.
        /// </summary>
        internal SafeTokenHandle(IntPtr handle)
            : base(true)
        {
            SetHandle(handle);
        }

        /// <summary>
        /// Free the security token handle
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return WIN32API.CloseHandle(handle);
        }
    }
}
