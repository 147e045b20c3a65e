/*
 * Result type derived from CommandResult that adds nothing beyond an empty constructor.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.EstruturaDePastas
{
    public class CriarEstruturaDePastasCommandResult : CommandResult
    {
        public CriarEstruturaDePastasCommandResult() { }
    }
}
