/*
 * Outcome of the script-execution command; it adds no members of its own.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.ExecutarScriptExecucao
{
    public class ExecutarScriptExecucaoCommandResult : CommandResult
    {
        public ExecutarScriptExecucaoCommandResult() { }
    }
}
