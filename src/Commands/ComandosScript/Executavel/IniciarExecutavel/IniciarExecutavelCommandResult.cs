/*
 * Result of starting an executable; it adds no members to CommandResult.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Executavel.IniciarExecutavel
{
    public class IniciarExecutavelCommandResult : CommandResult
    {
        
    }
}
