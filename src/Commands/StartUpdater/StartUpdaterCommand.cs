/*
 * Runs the preparation phase of an update. It downloads the update zip, extracts it, backs up each
 * installed file whose name matches an extracted file, and copies the current
 * AppConfigOriginalFile aside. The steps run strictly in this order and only after a successful
 * download. The file list taken after extraction drives the backup step. Only a failed download
 * sets Success = false. Errors in extraction or copying are not caught here and propagate to the
 * caller.
 */
using dormeLio.SAT.Updater.Manual.Commands.DownloadFile;
using dormeLio.SAT.Updater.Manual.Configuration;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands.StartUpdater
{
    public class StartUpdaterCommand : CommandBase<StartUpdaterCommandResult>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="isAutoRun">Informa se o processo de update está sendo feito via código</param>
        public StartUpdaterCommand(bool isAutoRun)
        {
            IsAutoRun = isAutoRun;
        }

        /// <summary>
        /// Informa se o processo de update está sendo feito via código
        /// </summary>
        private bool IsAutoRun { get; set; }

        /// <summary>
        /// Executa o comando Async
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected override async Task ExecuteCoreAsync(StartUpdaterCommandResult result)
        {
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine("Iniciando o update...");

            Console.WriteLine("Baixando arquivo de update " + ConfigurationConstants.UpdateFileName + "...");

            // Passing true makes the download command delete any existing file at UpdaterZipFile
            // first, so a zip left from an earlier run is not reused.
            var comandoBaixar = new DownloadFileCommand(ConfigurationConstants.UrlUpdateFile,
                                    ConfigurationConstants.UpdaterZipFile, true);

            var resultadoComandoBaixar = await comandoBaixar.ExecuteAsync();

            if (resultadoComandoBaixar.Success)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;

                Console.WriteLine(Environment.NewLine);
                Console.WriteLine("Descompactando arquivo de update...");

                string[] updaterFiles;

                // DotNetZip opens the downloaded archive, and ExtractAll writes its entries under
                // UpdaterFilesFolder.
                using (ZipFile updaterFile = ZipFile.Read(ConfigurationConstants.UpdaterZipFile))
                {
                    updaterFile.ExtractAll(ConfigurationConstants.UpdaterFilesFolder);
                    // The list comes from the folder, not the archive. It holds only the folder's
                    // top-level files, including any that were already there, and nothing from
                    // subfolders.
                    updaterFiles = Directory.GetFiles(ConfigurationConstants.UpdaterFilesFolder);

                    Console.WriteLine(Environment.NewLine);
                    Console.WriteLine("Arquivos do update descompactados:");

                    Console.ForegroundColor = ConsoleColor.Blue;
                    foreach (var updaterFilePath in updaterFiles)
                    {
                        FileInfo fileInfo = new FileInfo(updaterFilePath);
                        Console.WriteLine(fileInfo.Name);
                    }
                }

                Console.ForegroundColor = ConsoleColor.Yellow;

                // The short pauses only happen in interactive runs.
                if (!IsAutoRun)
                {
                    Thread.Sleep(500);
                }

                Console.WriteLine(Environment.NewLine);
                Console.WriteLine("Buscando arquivos iguais na instalação anterior para backup...");

                Console.ForegroundColor = ConsoleColor.Blue;
                foreach (var updaterFilePath in updaterFiles)
                {
                    FileInfo fileInfo = new FileInfo(updaterFilePath);
                    // Files are matched by name alone. For example, an extracted "x.dll" backs up
                    // the file "x.dll" directly under PathRalsatraInstall.
                    string originalSystemFilePath = Path.Combine(ConfigurationConstants.PathRalsatraInstall, fileInfo.Name);
                    BackupIfFileExists(fileInfo.Name, originalSystemFilePath);
                }

                Console.ForegroundColor = ConsoleColor.Yellow;

                if (!IsAutoRun)
                {
                    Thread.Sleep(500);
                }
                
                Console.WriteLine(Environment.NewLine);
                Console.WriteLine("Copiando o arquivo de app.config...");

                Console.ForegroundColor = ConsoleColor.Blue;
                BackupAppConfigFile();

                result.Success = true;
            }
            else
            {
                // No message is printed here, because the download command already printed its own
                // error line.
                result.Success = false;
            }
        }

        /// <summary>
        /// Faz o backup do arquivo caso ele exista
        /// </summary>
        private void BackupIfFileExists(String originalFileName, String originalFilePath)
        {
            // Files absent from the installation are skipped silently, so a file that is new in
            // the update produces no backup.
            if (File.Exists(originalFilePath))
            {
                string destFile = Path.Combine(ConfigurationConstants.BackupFolder, originalFileName);
                FileInfo originalFileInfo = new FileInfo(originalFilePath);
                // Overwrite is true, so an earlier backup with the same name is replaced.
                // BackupFolder has to exist, or CopyTo throws.
                originalFileInfo.CopyTo(destFile, true);
                Console.WriteLine(originalFileName + " - Backup realizado");
            }
        }

        /// <summary>
        /// Salva o arquivo de appConfig antigo em temporário
        /// </summary>
        private void BackupAppConfigFile()
        {
            if (File.Exists(ConfigurationConstants.AppConfigOriginalFile))
            {
                // The copy goes to AppConfigFolder under AppConfigFileName and replaces any
                // earlier copy. If AppConfigOriginalFile is missing, nothing is copied and nothing
                // is printed.
                var destAppConfigFile = Path.Combine(ConfigurationConstants.AppConfigFolder, ConfigurationConstants.AppConfigFileName);
                FileInfo appConfigFileInfo = new FileInfo(ConfigurationConstants.AppConfigOriginalFile);
                appConfigFileInfo.CopyTo(destAppConfigFile, true);
                Console.WriteLine(ConfigurationConstants.AppConfigFileName + " - Backup realizado");
            }
        }
    }
}
