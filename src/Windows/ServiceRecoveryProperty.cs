/*
 * Sets a Windows service's recovery configuration: the failure actions with their delays, the
 * reset period, the command, the reboot message, and whether the actions also apply to non-crash
 * failures. It opens the service control manager and then the service, packs the actions into an
 * unmanaged buffer and applies two configuration calls through WIN32API, throwing a Win32Exception
 * whenever a Win32 call fails. The handles and the buffer are released in finally blocks even when
 * a step throws.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace dormeLio.SAT.Updater.Manual.Windows
{
    public class ServiceRecoveryProperty
    {
        public static void ChangeRecoveryProperty(String scName, List<SC_ACTION> scActions, int resetPeriod,
       string command, bool fFailureActionsOnNonCrashFailures,
       string rebootMsg)
        {
            SafeServiceHandle scmHandle = null, scHandle = null;

            IntPtr failureActions = IntPtr.Zero;

            try
            {
                // Null machine and database names open the service control manager on the local
                // machine with its default database.
                scmHandle = WIN32API.OpenSCManager(null, null, 1);

                if (scmHandle.IsInvalid)
                {
                    throw new Win32Exception();
                }

                scHandle = WIN32API.OpenService(scmHandle, scName, (int)WIN32API.SERVICE_ACCESS.SERVICE_ALL_ACCESS);

                if (scHandle.IsInvalid)
                {
                    throw new Win32Exception();
                }

                int scActionCount = scActions.Count;

                // Each action becomes a Type, Delay pair of ints, matching the native SC_ACTION
                // layout; for example, two actions give [type0, delay0, type1, delay1], with i
                // advancing twice per action.
                var actions = new int[scActionCount * 2];
                bool hasReboot = false;
                int i = 0;
                foreach (var scAction in scActions)
                {
                    actions[i] = scAction.Type;
                    actions[++i] = scAction.Delay;
                    i++;
                    if (scAction.Type == (int)SC_ACTION_TYPE.RebootComputer)
                    {
                        hasReboot = true;
                    }
                }

                // A reboot action needs the shutdown privilege enabled in the caller's token, so
                // it is turned on before the configuration is changed.
                if (hasReboot)
                {
                    GrantShutdownPrivilege();
                }

                // The buffer holds actions.Length ints, for example 4 × 4 = 16 bytes for two
                // actions, and is freed in finally after both calls have used it.
                failureActions = Marshal.AllocHGlobal(actions.Length * Marshal.SizeOf(typeof(int)));

                Marshal.Copy(actions, 0, failureActions, actions.Length);

                var sfa = new SERVICE_FAILURE_ACTIONS();
                // cActions counts actions, not ints, so it is half of actions.Length.
                sfa.cActions = scActionCount;
                sfa.dwResetPeriod = resetPeriod;
                sfa.lpCommand = command;
                sfa.lpRebootMsg = rebootMsg;
                sfa.lpsaActions = failureActions;

                if (!WIN32API.ChangeServiceFailureActions(scHandle,
                    (int)WIN32API.SERVICE_INFO_LEVEL.SERVICE_CONFIG_FAILURE_ACTIONS, ref sfa))
                {
                    throw new Win32Exception();
                }

                // The non-crash flag is set by a second call, only after the actions were applied;
                // if this call fails, the new actions remain in place.
                var flag = new SERVICE_FAILURE_ACTIONS_FLAG();
                flag.fFailureActionsOnNonCrashFailures = fFailureActionsOnNonCrashFailures;
                if (!WIN32API.FailureActionsOnNonCrashFailures(scHandle,
                    (int)WIN32API.SERVICE_INFO_LEVEL.SERVICE_CONFIG_FAILURE_ACTIONS_FLAG, ref flag))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                // close the service handle
                if (scmHandle != null && !scmHandle.IsInvalid)
                {
                    scmHandle.Dispose();
                    scmHandle = null;
                }

                if (scHandle != null && !scHandle.IsInvalid)
                {
                    scHandle.Dispose();
                    scHandle = null;
                }

                if (failureActions != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(failureActions);
                    failureActions = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Enables SE_SHUTDOWN_NAME in the current process token: it opens the token for adjusting
        /// and querying, looks up the privilege's LUID on the local system, then adjusts the token
        /// with that single privilege marked enabled.
        /// </summary>
        static void GrantShutdownPrivilege()
        {
            SafeTokenHandle hToken = null;

            try
            {
                if (!WIN32API.OpenProcessToken(Process.GetCurrentProcess().Handle,
                        (int)(WIN32API.TOKEN_ADJUST_PRIVILEGES |
                              WIN32API.TOKEN_QUERY), out hToken))
                {
                    throw new Win32Exception();
                }

                Int64 luid = 0;

                if (!WIN32API.LookupPrivilegeValue(null,
                        WIN32API.SE_SHUTDOWN_NAME, ref luid))
                {
                    throw new Win32Exception();
                }

                var token = new TOKEN_PRIVILEGES();
                token.PrivilegeCount = 1;
                token.Privileges.Luid = luid;
                token.Privileges.Attributes = (int)WIN32API.SE_PRIVILEGE_ENABLED;

                int dwSize = 0;
                // Passing 0 and IntPtr.Zero for the previous state means the old privilege
                // settings are not returned.
                if (!WIN32API.AdjustTokenPrivileges(hToken, false,
                    ref token, 0, IntPtr.Zero, ref dwSize))
                {
                    throw new Win32Exception();
                }
            }
            finally
            {
                // close token handle
                if (hToken != null && !hToken.IsInvalid)
                {
                    hToken.Dispose();
                    hToken = null;
                }
            }
        }
    }
}
