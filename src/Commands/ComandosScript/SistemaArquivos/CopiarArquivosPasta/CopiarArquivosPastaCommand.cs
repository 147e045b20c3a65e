/*
 * Copies the top-level files of one folder into another, skipping any file named
 * scriptExecucao.json, and reports through Success whether every file made it. Both folder paths
 * are passed through ConfigurationConstants.ReplaceVariableByFolderValue when the command is
 * built. An existing destination file is overwritten only when SubstituirSeExistir is true.
 * Otherwise that file is left alone and the run is marked failed, while the remaining files are
 * still copied. The first exception ends the loop.
 */
using dormeLio.SAT.Updater.Manual.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace dormeLio.SAT.Updater.Manual.Commands.ComandosScript.SistemaArquivos.CopiarArquivosPasta
{
    public class CopiarArquivosPastaCommand : CommandBase<CopiarArquivosPastaCommandResult>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="pastaOrigem">Pasta de origem</param>
        /// <param name="pastaDestino">Pasta de destino</param>
        /// <param name="substituirSeExistir">Indica se o arquivo deve ser substituido caso exista</param>
        public CopiarArquivosPastaCommand(String pastaOrigem, String pastaDestino, bool substituirSeExistir)
        {
            PastaOrigem = ConfigurationConstants.ReplaceVariableByFolderValue(pastaOrigem);
            PastaDestino = ConfigurationConstants.ReplaceVariableByFolderValue(pastaDestino);
            SubstituirSeExistir = substituirSeExistir;
        }

        /// <summary>
        /// Pasta de origem
        /// </summary>
        protected string PastaOrigem { get; private set; }

        /// <summary>
        /// Pasta de destino
        /// </summary>
        protected string PastaDestino { get; private set; }

        /// <summary>
        /// Indica se o arquivo deve ser substituido caso exista
        /// </summary>
        protected bool SubstituirSeExistir { get; private set; }

        /// <summary>
        /// Executa o comando Async
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected override async Task ExecuteCoreAsync(CopiarArquivosPastaCommandResult result)
        {
            bool copiaOk = true;
            // Both folders must already exist. No folder is created, and a missing one fails the
            // command before any file is touched.
            if (Directory.Exists(PastaOrigem) && Directory.Exists(PastaDestino))
            {
                // GetFiles lists only the top level of PastaOrigem, so files in subfolders are
                // never copied.
                string[] files = Directory.GetFiles(PastaOrigem);
                try
                {
                    foreach (var filePath in files)
                    {
                        FileInfo fileInfo = new FileInfo(filePath);

                        // The comparison is exact and case-sensitive, so a file named
                        // "ScriptExecucao.json" would still be copied.
                        if (fileInfo.Name != "scriptExecucao.json")
                        {
                            FileInfo fileOriginalInfo = new FileInfo(Path.Combine(PastaDestino, fileInfo.Name));

                            if (fileOriginalInfo.Exists)
                            {
                                if (SubstituirSeExistir)
                                {
                                    fileInfo.CopyTo(fileOriginalInfo.FullName, true);
                                    Console.WriteLine("Arquivo " + fileInfo.Name + " copiado com sucesso.");
                                }
                                else
                                {
                                    Console.WriteLine("O arquivo " + fileInfo.Name + " já existia e a opção de SubstituirSeExistir estava definida como false.");
                                    // The flag is lowered but the loop continues. Example: with
                                    // three files where one already exists at the destination and
                                    // SubstituirSeExistir is false, two are copied and Success
                                    // ends false.
                                    copiaOk = false;
                                }
                            }
                            else
                            {
                                // With overwrite false, a file that appears at the destination
                                // between the Exists check and this copy makes CopyTo throw
                                // IOException, which is caught below.
                                fileInfo.CopyTo(fileOriginalInfo.FullName, false);
                                Console.WriteLine("Arquivo " + fileInfo.Name + " copiado com sucesso.");
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any exception stops the remaining copies. Files already copied stay in
                    // place, since nothing is undone.
                    Console.WriteLine("Ocorreu um erro ao copiar o arquivo. Mais detalhes:" + ex.Message);
                    copiaOk = false;
                }
            }
            else
            {
                Console.WriteLine("O diretório de origem ou de destino não existem.");
                copiaOk = false;
            }

            result.Success = copiaOk;
        }
    }
}
