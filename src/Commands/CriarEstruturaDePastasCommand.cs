using dormeLio.SAT.Updater.Manual.Commands.EstruturaDePastas;
using dormeLio.SAT.Updater.Manual.Configuration;
using System.IO;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands
{
    /// <summary>
    /// Creates the per-version, per-run folder tree. The paths depend on UpdaterVersion, so it must
    /// run after the version is chosen.
    /// </summary>
    public class CriarEstruturaDePastasCommand : CommandBase<CriarEstruturaDePastasCommandResult>
    {
        protected override async Task ExecuteCoreAsync(CriarEstruturaDePastasCommandResult result)
        {
            CheckIfFolderExistsAndCreate(ConfigurationConstants.UpdaterFolder);
            CheckIfFolderExistsAndCreate(ConfigurationConstants.UpdaterVersionFolder);
            CheckIfFolderExistsAndCreate(ConfigurationConstants.UpdaterExecutionTimeFolder);
            CheckIfFolderExistsAndCreate(ConfigurationConstants.UpdaterZipFileFolder);
            CheckIfFolderExistsAndCreate(ConfigurationConstants.ExecutionLogFolder);
            CheckIfFolderExistsAndCreate(ConfigurationConstants.UpdaterFilesFolder);
            CheckIfFolderExistsAndCreate(ConfigurationConstants.BackupFolder);
            CheckIfFolderExistsAndCreate(ConfigurationConstants.AppConfigFolder);

            result.Success = true;
        }

        /// <summary>
        /// IO errors are not ValidationException, so they escape ExecuteAsync instead of setting
        /// Success to false.
        /// </summary>
        private void CheckIfFolderExistsAndCreate(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
