/*
 * Holds the paths, file names and server address the updater works with, derived in a chain from
 * Program Files, the install folder, the chosen version and the start time of the run. The static
 * fields are computed once, at type initialization, while the expression-bodied properties are
 * recomputed on every read, so the folder paths follow UpdaterVersion even when it is set later.
 * Script text can name some of these paths through placeholder tokens that
 * ReplaceVariableByFolderValue resolves.
 */
using System;
using System.Configuration;
using System.IO;

namespace dormeLio.SAT.Updater.Manual.Configuration
{
    public static class ConfigurationConstants
    {
        private static string _version;

        /// <summary>
        /// Obtém a versão do updater a ser baixada - Exemplo: 1.6.0
        /// </summary>
        public static string UpdaterVersion
        {
            get
            {
                // Null or empty falls back to latest, so an unset version gives
                // updater_v_latest.zip and a latest version folder.
                if (string.IsNullOrEmpty(_version))
                {
                    _version = "latest";
                }

                return _version;
            }
            set
            {
                _version = value;
            }
        }

        /// <summary>
        /// Date execução do programa vai sempre retornar o mesmo valor dispois de chamado uma primeira vez.
        /// </summary>
        public static string ExecutionTime = $"{DateTime.Now:dd-MM-yyyy_HH-mm-ss}";

        public static string ProgramFilesx86 = GetProgramFilesx86();

        public static string PathRalsatraInstall = Path.Combine(ProgramFilesx86, @"ralsaTra\ralsaTra Gateway - Cliente SAT");

        public static string UpdaterFolder = Path.Combine(PathRalsatraInstall, "ralsaTraUpdater");

        /// <summary>
        /// Example: with version 1.6.0 this is the install folder plus ralsaTraUpdater\1.6.0, and
        /// UpdateFileName is updater_v_1.6.0.zip.
        /// </summary>
        public static string UpdaterVersionFolder => Path.Combine(UpdaterFolder, UpdaterVersion);

        public static string UpdateFileName => "updater_v_" + UpdaterVersion + ".zip";

        /// <summary>
        /// Endereço base do servidor de updates, lido da configuração do programa (UrlServidorUpdate).
        /// </summary>
        public static string UrlServidorUpdate = ConfigurationManager.AppSettings["UrlServidorUpdate"];

        /// <summary>
        /// Example: version 1.6.0 gives the server address followed by
        /// /updater/updater_v_1.6.0.zip.
        /// </summary>
        public static string UrlUpdateFile => $"{UrlServidorUpdate}/updater/{UpdateFileName}";

        /// <summary>
        /// Each run gets its own folder under the version folder, named by ExecutionTime, so the
        /// logs, downloads and backups of separate runs stay apart.
        /// </summary>
        public static string UpdaterExecutionTimeFolder => Path.Combine(UpdaterVersionFolder, ExecutionTime);

        public static string ExecutionLogFolder => Path.Combine(UpdaterExecutionTimeFolder, "ExecutionLog");

        public static string UpdaterZipFileFolder => Path.Combine(UpdaterExecutionTimeFolder, "UpdaterZipFile");
        public static string UpdaterZipFile => Path.Combine(UpdaterZipFileFolder, UpdateFileName);
        public static string UpdaterFilesFolder => Path.Combine(UpdaterExecutionTimeFolder, "UpdaterFiles");

        public static string BackupFolder => Path.Combine(UpdaterExecutionTimeFolder, "Backup");

        public static string AppConfigFolder => Path.Combine(UpdaterExecutionTimeFolder, "AppConfig");
        public static string AppConfigFileName => "dormeLio.SAT.UI.exe.config";
        public static string AppConfigOriginalFile => Path.Combine(PathRalsatraInstall, AppConfigFileName);
        public static string ScriptExecucaoFilePath => Path.Combine(UpdaterFilesFolder, "scriptExecucao.json");

        public static string LogFile => Path.Combine(ExecutionLogFolder, $"ralsaTra_manual_updater_log_{ExecutionTime}.txt");

        public static bool Windows64Bits
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        private static string GetProgramFilesx86()
        {
            // Picks the 32-bit Program Files folder when the process is 64-bit, the OS is 64-bit,
            // or a 32-bit process runs under WOW64 (PROCESSOR_ARCHITEW6432 set); otherwise the
            // plain ProgramFiles variable is used.
            if (8 == IntPtr.Size
                || Windows64Bits
                || (!String.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432"))))
            {
                return Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            }

            return Environment.GetEnvironmentVariable("ProgramFiles");
        }

        public static string ReplaceVariableByFolderValue(string folder)
        {
            // Compares case-insensitively through ToUpper, so a null argument throws; a string
            // that matches none of the tokens comes back unchanged.
            if (folder.ToUpper() == "CONFIGURATIONCONSTANTS.UPDATERFILESFOLDER")
            {
                folder = ConfigurationConstants.UpdaterFilesFolder;
            }

            if (folder.ToUpper() == "CONFIGURATIONCONSTATNS.PATHENOTASINSTALL")
            {
                folder = ConfigurationConstants.PathRalsatraInstall;
            }

            if (folder.ToUpper() == "CONFIGURATIONCONSTANTS.APPCONFIGORIGINALFILE")
            {
                folder = ConfigurationConstants.AppConfigOriginalFile;
            }

            return folder;
        }
    }
}
