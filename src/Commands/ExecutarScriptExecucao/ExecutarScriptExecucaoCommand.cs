/*
 * Executes a loaded update script. It walks ScriptExecucao.Comandos in order and matches each
 * NomeComando case-insensitively to one of six command types. It then builds that command from the
 * entry's matching sub-object and awaits its ExecuteAsync. IgnorarErrosScript decides what a
 * failure means: when false, the first failing or throwing command ends the loop and sets Success
 * to false; when true, the failure is only logged and the loop goes on. IsAutoRun skips
 * "iniciarexecutavel" entries and the pause between commands.
 */
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.AppConfig.AtualizarAppConfig;
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Executavel.IniciarExecutavel;
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Executavel.PararExecutavel;
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Servico.IniciarServico;
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Servico.PararServico;
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.SistemaArquivos.CopiarArquivosPasta;
using dormeLio.SAT.Updater.Manual.ObjectModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands.ExecutarScriptExecucao
{
    public class ExecutarScriptExecucaoCommand : CommandBase<ExecutarScriptExecucaoCommandResult>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="isAutoRun">Informa se o processo de update está sendo feito via código</param>
        /// <param name="scriptExecucao">Script de execução a ser usado no update</param>
        public ExecutarScriptExecucaoCommand(bool isAutoRun, ScriptExecucao scriptExecucao)
        {
            // Stored without checks. A null script only shows up when ExecuteCoreAsync reads its
            // Comandos.
            ScriptExecucao = scriptExecucao;
            IsAutoRun = isAutoRun;
        }

        /// <summary>
        /// Script de execução a ser usado no update
        /// </summary>
        protected ScriptExecucao ScriptExecucao { get; private set; }

        /// <summary>
        /// Informa se o processo de update está sendo feito via código
        /// </summary>
        private bool IsAutoRun { get; set; }

        /// <summary>
        /// Executa o comando Async
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected override async Task ExecuteCoreAsync(ExecutarScriptExecucaoCommandResult result)
        {
            // The list is enumerated directly, so a null Comandos throws before any command runs.
            // An empty list leaves Success true with nothing executed.
            List<Comando> comandos = ScriptExecucao.Comandos;
            // Read once before the loop, so the same flag governs every command in the script.
            bool ignorarErrosScript = ScriptExecucao.IgnorarErrosScript;

            // Success starts true and is only ever lowered, when a failure is not ignored. Ignored
            // failures and unknown commands leave it true. Example: for [pararservico fails,
            // copiararquivospasta succeeds] with IgnorarErrosScript true, both run and Success
            // ends true.
            result.Success = true;

            foreach (var comando in comandos)
            {
                Console.WriteLine(Environment.NewLine);
                Console.WriteLine("Executando o comando: " + comando.NomeComando);

                // Set inside a case to stop the whole loop, because a break inside the switch only
                // leaves the switch and never reaches the foreach.
                bool breakForeach = false;
                // ToLower makes matching case-insensitive, so "PararServico" and "pararservico"
                // reach the same case. This call sits outside every try, so a null NomeComando
                // throws out of the method.
                switch (comando.NomeComando.ToLower())
                {
                    // Construction and execution both sit inside the try. A missing sub-object,
                    // such as a null PararExecutavel, therefore raises inside it and is handled
                    // exactly like a command that returned Success = false.
                    case "pararexecutavel":
                        try
                        {
                            PararExecutavelCommand comandoPararExecutavel = new PararExecutavelCommand(comando.PararExecutavel.NomeExecutavel);
                            var resultadoComandoPararExecutavel = await comandoPararExecutavel.ExecuteAsync();
                            // A command that returns normally with Success false counts as a
                            // failure, the same as one that throws.
                            if (!resultadoComandoPararExecutavel.Success)
                            {
                                if (!ignorarErrosScript)
                                {
                                    breakForeach = true;
                                    result.Success = false;
                                    // This break leaves only the switch. The breakForeach check
                                    // after the switch is what ends the outer loop.
                                    break;
                                }
                                else
                                {
                                    Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // The exception is discarded without logging. When failures are not
                            // ignored, any console output about it comes only from the command
                            // itself.
                            if (!ignorarErrosScript)
                            {
                                breakForeach = true;
                                result.Success = false;
                                break;
                            }
                            else
                            {
                                Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                            }
                        }
                        break;

                    case "iniciarexecutavel":
                        // In auto-run mode executables are never started. The entry is skipped
                        // with no output, counts as neither success nor failure, and the loop goes
                        // on.
                        if (IsAutoRun)
                        {
                            break;
                        }

                        try
                        {
                            // Both the path and the executable name are taken as-is from the
                            // entry's IniciarExecutavel object.
                            IniciarExecutavelCommand comandoIniciarExecutavel
                                                                            = new IniciarExecutavelCommand(
                                                                                        comando.IniciarExecutavel.CaminhoExecutavel,
                                                                                        comando.IniciarExecutavel.NomeExecutavel);

                            var resultadoComandoIniciarExecutavel = await comandoIniciarExecutavel.ExecuteAsync();

                            if (!resultadoComandoIniciarExecutavel.Success)
                            {
                                if (!ignorarErrosScript)
                                {
                                    breakForeach = true;
                                    result.Success = false;
                                    break;
                                }
                                else
                                {
                                    Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            if (!ignorarErrosScript)
                            {
                                breakForeach = true;
                                result.Success = false;
                                break;
                            }
                            else
                            {
                                Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                            }
                        }

                        break;

                    // PararServicoCommand doesn't catch its own WaitForStatus timeout. A service
                    // that doesn't stop within 120 seconds therefore arrives at the catch below,
                    // not as a Success = false result.
                    case "pararservico":
                        try
                        {
                            PararServicoCommand comandoPararServico = new PararServicoCommand(
                                           comando.PararServico.NomeServico, comando.PararServico.NomeExecutavel);

                            var resultadoComandoPararServico = await comandoPararServico.ExecuteAsync();

                            if (!resultadoComandoPararServico.Success)
                            {
                                if (!ignorarErrosScript)
                                {
                                    breakForeach = true;
                                    result.Success = false;
                                    break;
                                }
                                else
                                {
                                    Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            if (!ignorarErrosScript)
                            {
                                breakForeach = true;
                                result.Success = false;
                                break;
                            }
                            else
                            {
                                Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                            }
                        }
                        break;

                    case "iniciarservico":
                        try
                        {
                            // InstalarSeNecessario is passed through from the script as the fourth
                            // argument; what it controls is decided inside IniciarServicoCommand.
                            IniciarServicoCommand comandoIniciarServico
                                            = new IniciarServicoCommand(
                                                        comando.IniciarServico.NomeServico,
                                                        comando.IniciarServico.CaminhoExecutavel,
                                                        comando.IniciarServico.NomeExecutavel,
                                                        comando.IniciarServico.InstalarSeNecessario);

                            var resultadoComandoIniciarServico = await comandoIniciarServico.ExecuteAsync();

                            if (!resultadoComandoIniciarServico.Success)
                            {
                                if (!ignorarErrosScript)
                                {
                                    breakForeach = true;
                                    result.Success = false;
                                    break;
                                }
                                else
                                {
                                    Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            if (!ignorarErrosScript)
                            {
                                breakForeach = true;
                                result.Success = false;
                                break;
                            }
                            else
                            {
                                Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                            }
                        }

                        break;

                    // The folder paths are passed raw, and CopiarArquivosPastaCommand resolves
                    // them in its constructor. A single existing file with SubstituirSeExistir
                    // false is enough to fail this step.
                    case "copiararquivospasta":
                        try
                        {
                            CopiarArquivosPastaCommand comandoCopiarArquivosPasta
                                            = new CopiarArquivosPastaCommand(
                                                        comando.CopiarArquivosPasta.PastaOrigem,
                                                        comando.CopiarArquivosPasta.PastaDestino,
                                                        comando.CopiarArquivosPasta.SubstituirSeExistir);

                            var resultadoComandoCopiarArquivosPasta = await comandoCopiarArquivosPasta.ExecuteAsync();

                            if (!resultadoComandoCopiarArquivosPasta.Success)
                            {
                                if (!ignorarErrosScript)
                                {
                                    breakForeach = true;
                                    result.Success = false;
                                    break;
                                }
                                else
                                {
                                    Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            if (!ignorarErrosScript)
                            {
                                breakForeach = true;
                                result.Success = false;
                                break;
                            }
                            else
                            {
                                Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                            }
                        }

                        break;

                    case "atualizarappconfig":
                        try
                        {
                            // Only PathAppConfig is taken from the entry.
                            AtualizarAppConfigCommand comandoAtualizarAppConfig
                                            = new AtualizarAppConfigCommand(
                                                        comando.AtualizarAppConfig.PathAppConfig
                                            );

                            var resultadoComandoAtualizarAppConfig = await comandoAtualizarAppConfig.ExecuteAsync();

                            if (!resultadoComandoAtualizarAppConfig.Success)
                            {
                                if (!ignorarErrosScript)
                                {
                                    breakForeach = true;
                                    result.Success = false;
                                    break;
                                }
                                else
                                {
                                    Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            if (!ignorarErrosScript)
                            {
                                breakForeach = true;
                                result.Success = false;
                                break;
                            }
                            else
                            {
                                Console.WriteLine("Foram encontrados erros na execução do comando " + comando.NomeComando + ", porém IgnorarErrosScripts foi definido como true; Continuando...");
                            }
                        }

                        break;

                    // Unrecognised names are logged and skipped. They never change Success or stop
                    // the loop, even when IgnorarErrosScript is false.
                    default:
                        Console.WriteLine("Comando não identificado");
                        break;
                }

                // Checked right after the switch, so a non-ignored failure ends the loop before
                // the pause below.
                if (breakForeach)
                {
                    break;
                }

                // Interactive runs pause 2 seconds after every command that doesn't end the loop,
                // including the last one and unknown ones. Thread.Sleep blocks the thread rather
                // than yielding. Example: five successful commands add about 10 seconds.
                if (!IsAutoRun)
                {
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }
    }
}
