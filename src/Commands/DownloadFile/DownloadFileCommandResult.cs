/*
 * Outcome of the file-download command; it adds no members of its own.
 */
namespace dormeLio.SAT.Updater.Manual.Commands.DownloadFile
{
    public class DownloadFileCommandResult : CommandResult
    {
        public DownloadFileCommandResult() { }
    }
}
