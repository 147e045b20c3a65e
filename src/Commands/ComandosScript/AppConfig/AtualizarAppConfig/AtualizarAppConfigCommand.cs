/*
 * Replaces the app config file with a copy downloaded from the update server, while keeping some
 * local settings. It first reads the company id and subscription id from the current file and
 * builds the download URL from them. It also saves the proxy settings and a few flags. After the
 * download overwrites the file, it reopens the file, writes the saved values back (adding any keys
 * that are missing) and saves. Success follows the download result, and any exception marks
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using dormeLio.SAT.Updater.Manual.Commands.DownloadFile;
using dormeLio.SAT.Updater.Manual.Configuration;

namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.AppConfig.AtualizarAppConfig
{
    public class AtualizarAppConfigCommand : CommandBase<AtualizarAppConfigCommandResult>
    {
        public AtualizarAppConfigCommand(string pathAppConfig)
        {
            // The path is resolved once here, so the read, the download target and the reopen all
            // use the same resolved file.
            this.PathAppConfig = ConfigurationConstants.ReplaceVariableByFolderValue(pathAppConfig);
        }

        protected string PathAppConfig { get; private set; }

        protected override async Task ExecuteCoreAsync(AtualizarAppConfigCommandResult result)
        {
            Console.WriteLine(Environment.NewLine);
            Console.WriteLine("Iniciando o update...");
            Console.WriteLine("Baixando arquivo de App.config " + ConfigurationConstants.AppConfigFileName + "...");

            try
            {
                ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap
                {
                    ExeConfigFilename = this.PathAppConfig
                };
                System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                KeyValueConfigurationCollection settings = config.AppSettings.Settings;
                // These two keys are required. Without a null-conditional, a missing key makes the
                // indexer return null and `.Value` throw, which lands in the catch before any
                // download happens.
                var empresa = settings["empresa.id"].Value;
                var assinaturaId = settings["empresa.subscription.id"].Value;
                // Optional keys fall back to defaults when absent. A missing
                // "assinaturaAcSubstituida" becomes "false", so it is still written back below.
                var assinaturaAcOld = settings["assinaturaAC"]?.Value ?? "";
                var assinaturaAcSubstituida = settings["assinaturaAcSubstituida"]?.Value ?? "false";
                var usarImpressaoCompletaCupom = settings["usarImpressaoCompletaCupom"]?.Value ?? "true";

                // Campos que se repetem
                var camposExistentes = new Dictionary<string, string>()
                {
                    {"proxy.habilitado", settings["proxy.habilitado"]?.Value ?? "false"},
                    {"proxy.url", settings["proxy.url"]?.Value ?? ""},
                    {"proxy.porta", settings["proxy.porta"]?.Value ?? ""},
                    {"proxy.autenticacao.habilitada", settings["proxy.autenticacao.habilitada"]?.Value ?? "false"},
                    {"proxy.autenticacao.dominio", settings["proxy.autenticacao.dominio"]?.Value ?? ""},
                    {"proxy.autenticacao.usuario", settings["proxy.autenticacao.usuario"]?.Value ?? ""},
                };

                // For example, subscription "S1" and company "7" give UrlServidorUpdate +
                // "/api/S1/7/sat/config". The file is written straight over PathAppConfig.
                var resultado = await new DownloadFileCommand(ConfigurationConstants.UrlServidorUpdate + "/api/" + assinaturaId + "/" + empresa + "/sat/config", this.PathAppConfig, true).ExecuteAsync();

                if(resultado.Success)
                {
                    // The file must be reopened because the earlier config object holds the
                    // pre-download content. Saving that object would bring back the old values
                    // over the download.
                    config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
                    settings = config.AppSettings.Settings;

                    // These keys go through the loop below, which adds them when the downloaded
                    // file lacks them.
                    if (!string.IsNullOrEmpty(assinaturaAcOld))
                    {
                        // Add throws on a duplicate key. None of these three keys is among the
                        // proxy keys above, so no clash occurs.
                        camposExistentes.Add("assinaturaAC", assinaturaAcOld);
                    }

                    if (!string.IsNullOrEmpty(assinaturaAcSubstituida))
                    {
                        camposExistentes.Add("assinaturaAcSubstituida", assinaturaAcSubstituida);
                    }

                    if (!string.IsNullOrEmpty(usarImpressaoCompletaCupom))
                    {
                        camposExistentes.Add("usarImpressaoCompletaCupom", usarImpressaoCompletaCupom);
                    }

                    foreach (var campoExistente in camposExistentes)
                    {
                        // Keys are added when absent, so they survive even if the downloaded file
                        // lacks them.
                        if(settings[campoExistente.Key] != null)
                            settings[campoExistente.Key].Value = campoExistente.Value;
                        else
                            settings.Add(campoExistente.Key, campoExistente.Value);
                    }

                    // Modified mode writes only the settings changed or added by the loop back
                    // into the downloaded file.
                    config.Save(ConfigurationSaveMode.Modified);

                    result.Success = true;
                    Console.WriteLine("Sucesso ao atualizar o App.config.");
                }
                else
                {
                    result.Success = false;
                    Console.WriteLine("Falha ao atualizar o App.config.");
                }

            }
            catch (Exception ex)
            {
                // This covers missing required keys, an unreadable config file and exceptions from
                // the download or the save. Only the message is printed.
                result.Success = false;
                Console.WriteLine("Falha ao atualizar o App.config." + ex.Message);
            }
        }
    }
}
