/*
 * Outcome of one command: a success flag, a fault flag with its error, and validation errors.
 */
using dormeLio.SAT.Updater.Manual.Commands.Errors;

namespace dormeLio.SAT.Updater.Manual.Commands
{
    public class CommandResult
    {
        public bool Success { get; set; }
        public bool IsFaulted { get; set; }
        public Error FaultError { get; set; }
        public Error[] Errors { get; set; }
    }
}
