/*
 * Wraps a service or service-manager handle so it is closed with CloseServiceHandle when disposed
 * or finalized; zero and -1 count as invalid and are never released.
 */
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

namespace dormeLio.SAT.Updater.Manual.Windows
{
    /// <summary>
    /// Code deriving from or using this type must have unmanaged-code permission under code access
    /// security.
    /// </summary>
    [SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
    [SecurityPermission(SecurityAction.Demand, UnmanagedCode = true)]
    public class SafeServiceHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        // Called by P/Invoke when returning SafeHandles
        internal SafeServiceHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Free the service handle
        /// </summary>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        protected override bool ReleaseHandle()
        {
            return WIN32API.CloseServiceHandle(handle);
        }
    }
}
