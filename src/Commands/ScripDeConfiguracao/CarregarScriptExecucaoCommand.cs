/*
 * Loads the update script from ConfigurationConstants.ScriptExecucaoFilePath with Json.NET and
 * hands it back in the result. It also prints the command names in execution order. A missing
 * file, a parse error or an empty command list all end with Success = false. Only on success is
 * result.ScriptExecucao filled.
 */
using dormeLio.SAT.Updater.Manual.Commands.LerScripDeConfiguracao;
using dormeLio.SAT.Updater.Manual.Configuration;
using dormeLio.SAT.Updater.Manual.ObjectModel;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands.ScripDeConfiguracao
{
    public class CarregarScriptExecucaoCommand : CommandBase<CarregarScriptExecucaoCommandResult>
    {
        /// <summary>
        /// Executa o comando Async
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected override async Task ExecuteCoreAsync(CarregarScriptExecucaoCommandResult result)
        {
            if (File.Exists(ConfigurationConstants.ScriptExecucaoFilePath))
            {
                try
                {
                    // Reads the whole file and maps it with Json.NET. Malformed JSON throws and is
                    // handled by the catch below.
                    ScriptExecucao scriptExecucao = JsonConvert.DeserializeObject<ScriptExecucao>(File.ReadAllText(ConfigurationConstants.ScriptExecucaoFilePath));

                    // An empty list is treated as failure with no message and leaves
                    // ScriptExecucao unset. A null deserialized object or a null Comandos throws
                    // here and is handled by the catch below.
                    if (scriptExecucao.Comandos.Count > 0)
                    {
                        result.ScriptExecucao = scriptExecucao;

                        Console.WriteLine("Parametrizações encontradas.");
                        Console.ForegroundColor = ConsoleColor.Yellow;

                        Console.WriteLine(Environment.NewLine);
                        Console.WriteLine("Abaixo a sequencia de execução:");

                        // The console color stays blue after this method returns, since it is not
                        // reset.
                        Console.ForegroundColor = ConsoleColor.Blue;
                        foreach (var comando in scriptExecucao.Comandos)
                        {
                            Console.WriteLine(comando.NomeComando);
                        }
                                

                        result.Success = true;
                    }
                    else
                    {
                        result.Success = false;
                    }
                }
                catch (Exception)
                {
                    // The exception detail is discarded; only this generic line is printed.
                    Console.WriteLine("Ocorreu um erro para carregar o arquivo de configuração.");

                    result.Success = false;
                }
            }
            else
            {
                Console.WriteLine("Arquivo de script de configuração não encontrado.");

                result.Success = false;
            }
        }
    }
}
