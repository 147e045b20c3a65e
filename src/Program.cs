/*
 * Console entry point that reads the run flags, checks the client is installed, settles the
 * version, then chains folder creation, updater start, script loading and script execution. Each
 * step runs only after the one before it succeeds, and a failure ends in OcorreuErro, which exits
 * with code -1. Once the folders exist, console output is also copied to a per-run log file. In
 * autoRun mode the version prompt and the pauses are skipped, and the process exits with code 0.
 */
using dormeLio.SAT.Updater.Manual.Commands;
using dormeLio.SAT.Updater.Manual.Commands.EstruturaDePastas;
using dormeLio.SAT.Updater.Manual.Commands.ExecutarScriptExecucao;
using dormeLio.SAT.Updater.Manual.Commands.LerScripDeConfiguracao;
using dormeLio.SAT.Updater.Manual.Commands.ScripDeConfiguracao;
using dormeLio.SAT.Updater.Manual.Commands.StartUpdater;
using dormeLio.SAT.Updater.Manual.Configuration;
using dormeLio.SAT.Updater.Manual.Helper;
using Newtonsoft.Json;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual
{
    class Program
    {
        /// <summary>
        /// Set from the command line in Main; _isAutoRun skips the version prompt, the pauses and
        /// the final key wait, though the not-installed path and OcorreuErro still read a line.
        /// </summary>
        static bool _isAutoRun = false;
        static bool _isApiCallUpdate = false;
        static string _specificVersion = string.Empty;

        static async Task Main(string[] args)
        {
            // Sets TLS 1.2 as the protocol for later HTTPS calls in this process that go through
            // ServicePointManager.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Adiciona no contexto a informação que foi um autorun
            for (int i = 0; i != args.Length; i++)
            {
                if (args[i] == "autoRun")
                {
                    _isAutoRun = true;
                }

                if (args[i] == "apiCallUpdate")
                {
                    _isApiCallUpdate = true;
                }

                // The other arguments must match exactly, but this one is found by substring; for
                // example, specificVersion#1.6.0 splits into an empty string and 1.6.0, giving
                // version 1.6.0, while a bare specificVersion# leaves the version empty.
                if (args[i].Contains("specificVersion#"))
                {
                    var split = args[i].Split(new string[] { "specificVersion#" }, StringSplitOptions.None);
                    if (split.Length > 1)
                    {
                        _specificVersion = split[1];
                    }
                }    
            }

            // Valida se o Ralsatra está instalado
            string destinationFolder = ConfigurationConstants.PathRalsatraInstall;

            // Both the install folder and the client executable must be present; when either is
            // missing, nothing is created, not even the folder tree.
            if (!Directory.Exists(destinationFolder) || !File.Exists(Path.Combine(destinationFolder, "dormeLio.SAT.UI.exe")))
            {
                Titulo();
                Console.WriteLine("Não foi encontrada a instalação do ralsaTra Cliente SAT. Por favor, utilize o instalador do ralsaTra para instalar o sistema.");
                Console.WriteLine("Pressione qualquer tecla para finalizar...");
                Console.ReadLine();
                return;
            }

            Titulo();

            #region validação de atualização

            string versaoPreConfigurada = ConfigurationManager.AppSettings["VersaoPreConfigurada"];

            // In autoRun the command-line version replaces the configured one, even when it is
            // empty; with no specificVersion argument the prompt loop below exits at once and
            // UpdaterVersion stays unset, so it reads as latest.
            if (_isAutoRun)
            {
                versaoPreConfigurada = _specificVersion;
            }

            if (string.IsNullOrEmpty(versaoPreConfigurada))
            {
                bool resposta = false;
                do
                {
                    if (_isAutoRun)
                        break;

                    Console.WriteLine("Deseja baixar uma versão específica? (S/Enter) - (Enter - Baixará a última versão)");
                    string resp = Console.ReadLine();

                    // S, N and a plain Enter are accepted in any case; only S asks for a version,
                    // so N and Enter keep latest, and any other answer repeats the question.
                    if (resp.ToUpper() == "S" || resp.ToUpper() == "N" || string.IsNullOrEmpty(resp))
                    {
                        resposta = true;

                        if (resp.ToUpper() == "S")
                        {
                            Console.WriteLine("Digite a versão desejada");
                            ConfigurationConstants.UpdaterVersion = Console.ReadLine();
                        }
                    }
                    else
                    {
                        resposta = false;
                        Console.WriteLine("Resposta não reconhecida.");
                    }
                } while (!resposta);
            }
            else
            {
                // The version must be fixed here, before the folder command, because every per-run
                // folder path is built from UpdaterVersion.
                ConfigurationConstants.UpdaterVersion = versaoPreConfigurada;
            }

            #endregion

            CommandResult result;

            // Criar estrutura de pastas
            result = await new CriarEstruturaDePastasCommand().ExecuteAsync();
            if (result.Success)
            {
                // Trocando o objeto de saida do console para dump em arquivo
                var dumper = new ConsoleFileOutput(ConfigurationConstants.LogFile, Console.Out);
                // The dumper is installed only now because LogFile lies inside ExecutionLogFolder,
                // which the folder command has just created; from here on, console text also goes
                // to that file.
                Console.SetOut(dumper);

                Process currentProcess = Process.GetCurrentProcess();

                // Ends every other running instance of this updater, keeping the current one by
                // comparing process ids; errors from a single process, such as one that has
                // already exited, are swallowed so the loop goes on.
                foreach (var process in Process.GetProcessesByName("dormeLio.SAT.Updater.Manual"))
                {
                    try
                    {
                        if (process.Id != currentProcess.Id)
                        {
                            Console.WriteLine($"Processo anterior encontrado, foi morto sob id: {process.Id} | nome: {process.ProcessName}");
                            process.Kill();
                        }
                    }
                    catch { }
                }

                if (_isApiCallUpdate)
                {
                    Console.WriteLine("Auto update executado através de chamada de uma API");
                    Console.WriteLine($"DateTime: {DateTime.Now:dd-MM-yyyy HH-mm-ss}");
                    Console.WriteLine();
                }

                // Iniciando o programa
                result = await new StartUpdaterCommand(_isAutoRun).ExecuteAsync();
                if (result.Success)
                {
                    // Interactive runs pause two seconds, clear the screen and redraw the title
                    // between stages; autoRun skips this.
                    if (!_isAutoRun)
                    {
                        System.Threading.Thread.Sleep(2000);
                        Console.Clear();
                        Titulo();
                    }

                    // Carregar script de execução
                    Console.WriteLine("Buscando arquivo de configuração...");
                    CarregarScriptExecucaoCommandResult resultadoCarregarScriptExecucaoCommand = await new CarregarScriptExecucaoCommand().ExecuteAsync();

                    if (resultadoCarregarScriptExecucaoCommand.Success)
                    {
                        if (!_isAutoRun)
                        {
                            System.Threading.Thread.Sleep(2000);
                            Console.Clear();
                            Titulo();
                        }
                        // Executar script de execução
                        Console.WriteLine("Iniciando a execução dos scripts...");
                        var resultadoExecutarScriptExecucao = await new ExecutarScriptExecucaoCommand(_isAutoRun, resultadoCarregarScriptExecucaoCommand.ScriptExecucao).ExecuteAsync();

                        // A failed execution ends the program only when the script does not set
                        // ignorarErrosScript; with the flag set, the run continues to the success
                        // message.
                        if (!resultadoExecutarScriptExecucao.Success && !resultadoCarregarScriptExecucaoCommand.ScriptExecucao.IgnorarErrosScript)
                        {
                            Console.WriteLine("Ocorreu um erro ao carregar o script de execução.");
                            OcorreuErro();
                        }
                    }
                    else
                    {
                        Console.WriteLine("Ocorreu um erro ao carregar o script de execução.");
                        OcorreuErro();
                    }
                }
                else
                {
                    Console.WriteLine("Ocorreu um erro na inicialização do programa.");
                    OcorreuErro();
                }

                if (!_isAutoRun)
                {
                    System.Threading.Thread.Sleep(4000);
                    Console.Clear();
                    Titulo();
                }

                // This point is reached only when no step called OcorreuErro, since that method
                // exits the process, so the success banner also appears when script errors were
                // ignored.
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("UPDATE FINALIZADO COM SUCESSO");
                Console.WriteLine();
                Console.ForegroundColor = ConsoleColor.Red;
                if (!_isAutoRun)
                {
                    Console.WriteLine("Pressione qualquer tecla para finalizar...");
                    // Closes the log file before waiting for input, so the file is complete while
                    // the window stays open.
                    dumper.Close();
                    Console.ReadLine();
                }
                else
                {
                    Console.WriteLine("Auto execução detectada, finalizando o programa automaticamente.");
                    dumper.Close();
                    Environment.Exit(0);
                }
            }
            else
            {
                Console.WriteLine("Ocorreu um erro ao criar a estrutura de pastas necessárias para o updater.");
                OcorreuErro();
            }
        }

        /// <summary>
        /// Shared failure exit: waits for a line of input, even in autoRun, then ends the whole
        /// process with code -1, so no caller continues after it.
        /// </summary>
        private static void OcorreuErro()
        {
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine("Pressione qualquer tecla para finalizar...");
            Console.ReadLine();
            Environment.Exit(-1);
        }

        private static void Titulo()
        {
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine("*****************************************************************************************");
            Console.WriteLine("*                              ralsaTra Client SAT Updater                                *");
            Console.WriteLine("*****************************************************************************************");
        }
    }
}
