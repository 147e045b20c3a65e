/*
 * Wraps a single bool, fFailureActionsOnNonCrashFailures, in a struct.
 */
namespace dormeLio.SAT.Updater.Manual.Windows
{
    public struct SERVICE_FAILURE_ACTIONS_FLAG
    {
        public bool fFailureActionsOnNonCrashFailures;
    }
}
