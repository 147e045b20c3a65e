/*
 * Result of starting a service; it adds no members to CommandResult.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Servico.IniciarServico
{
    public class IniciarServicoCommandResult : CommandResult
    {
        
    }
}
