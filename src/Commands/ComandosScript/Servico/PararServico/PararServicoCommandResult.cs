/*
 * Outcome of the service-stop command; it adds no members of its own.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Servico.PararServico
{
    public class PararServicoCommandResult : CommandResult
    {
        public PararServicoCommandResult() { }
    }
}
