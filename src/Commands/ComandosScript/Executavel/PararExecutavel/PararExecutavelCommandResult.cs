/*
 * Result of stopping an executable; it adds no members to CommandResult.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Executavel.PararExecutavel
{
    public class PararExecutavelCommandResult : CommandResult
    {
    }
}
