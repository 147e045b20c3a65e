/*
 * Outcome of the folder-copy command; it adds no members of its own.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.SistemaArquivos.CopiarArquivosPasta
{
    public class CopiarArquivosPastaCommandResult : CommandResult
    {
        public CopiarArquivosPastaCommandResult() { }
    }
}
