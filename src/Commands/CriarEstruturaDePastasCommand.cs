/*
 * Creates the updater's folder tree under the install folder and reports Success true only when
 * every listed folder exists or was created; any exception sets Success false instead of
 * propagating.
 */
using dormeLio.SAT.Updater.Manual.Commands.EstruturaDePastas;
using dormeLio.SAT.Updater.Manual.Configuration;
using System;
using System.IO;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands
{
    public class CriarEstruturaDePastasCommand : CommandBase<CriarEstruturaDePastasCommandResult>
    {
        protected override async Task ExecuteCoreAsync(CriarEstruturaDePastasCommandResult result)
        {
            try
            {
                // Each path is built from UpdaterVersion and ExecutionTime, so the version must
                // already be chosen when this runs; CreateDirectory also creates any missing
                // parent folders along the way.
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
            catch (Exception)
            {
                result.Success = false;
            }
        }

        /// <summary>
        /// IO errors are caught in ExecuteCoreAsync, which then leaves Success false.
        /// </summary>
        private void CheckIfFolderExistsAndCreate(string path)
        {
            // Existing folders are left untouched, so running this twice does no harm.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
