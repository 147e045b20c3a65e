/*
 * Outcome of the updater start command; it adds no members of its own.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.StartUpdater
{
    public class StartUpdaterCommandResult : CommandResult
    {
        public StartUpdaterCommandResult() { }
    }
}
