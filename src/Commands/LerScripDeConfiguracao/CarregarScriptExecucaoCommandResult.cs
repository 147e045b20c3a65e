/*
 * Carries the loaded script; ScriptExecucao is set only when loading succeeds with at least one
 * command, otherwise it stays null.
 */
using dormeLio.SAT.Updater.Manual.ObjectModel;

namespace dormeLio.SAT.Updater.Manual.Commands.LerScripDeConfiguracao
{
    public class CarregarScriptExecucaoCommandResult : CommandResult
    {
        public ScriptExecucao ScriptExecucao { get; set; }

        public CarregarScriptExecucaoCommandResult() { }
    }
}
