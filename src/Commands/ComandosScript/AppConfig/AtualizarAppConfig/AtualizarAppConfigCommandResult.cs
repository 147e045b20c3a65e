/*
 * Result of the app config update; it adds no members to CommandResult.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.AppConfig.AtualizarAppConfig
{
    public class AtualizarAppConfigCommandResult : CommandResult
    {
        
    }
}
