using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// Os testes matam processos por nome e mexem nos campos estáticos de ConfigurationConstants.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dormeLio.SAT.Updater.Manual.Tests
{
    /// <summary>
    /// Uma instalação temporária do cliente, uma pasta servida como servidor de updates (file://) e o
    /// programa compilado, executado sob mono como o README o inicia.
    /// </summary>
    public class Ambiente : IDisposable
    {
        public readonly string Raiz = Path.Combine(Path.GetTempPath(), "updater_" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> _processos = new List<Process>();

        public string Instalacao => Path.Combine(Raiz, "pf", "ralsaTra", "ralsaTra Gateway - Cliente SAT");
        public string Servidor => Path.Combine(Raiz, "srv");
        private string Programa => Path.Combine(Raiz, "bin");

        /// <summary>
        /// Passo do script que copia os arquivos do update para a instalação, substituindo os existentes.
        /// </summary>
        public const string CopiarParaInstalacao = @"{""nomeComando"":""copiarArquivosPasta"",""copiarArquivosPasta"":{""pastaOrigem"":""ConfigurationConstants.UpdaterFilesFolder"",""pastaDestino"":""CONFIGURATIONCONSTATNS.PATHENOTASINSTALL"",""substituirSeExistir"":true}}";

        public Ambiente(string versaoPreConfigurada = "")
        {
            Directory.CreateDirectory(Instalacao);
            File.WriteAllText(Path.Combine(Instalacao, "dormeLio.SAT.UI.exe"), "");
            Directory.CreateDirectory(Programa);

            string origem = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var arquivo in new[] { "dormeLio.SAT.Updater.Manual.exe", "DotNetZip.dll", "Newtonsoft.Json.dll" })
            {
                File.Copy(Path.Combine(origem, arquivo), Path.Combine(Programa, arquivo));
            }

            File.WriteAllText(Path.Combine(Programa, "dormeLio.SAT.Updater.Manual.exe.config"),
                "<configuration><appSettings>" + Chave("VersaoPreConfigurada", versaoPreConfigurada)
                + Chave("UrlServidorUpdate", new Uri(Servidor).AbsoluteUri) + "</appSettings></configuration>");
        }

        public static string Chave(string chave, string valor) => $"<add key=\"{chave}\" value=\"{valor}\" />";

        public void Servir(string caminho, string conteudo)
        {
            string arquivo = Path.Combine(Servidor, caminho);
            Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
            File.WriteAllText(arquivo, conteudo);
        }

        /// <summary>
        /// Publica updater_v_versao.zip com o script (null: sem script) e os arquivos, cujo conteúdo é "novo".
        /// </summary>
        public void Publicar(string versao, string scriptExecucao, params string[] arquivos)
        {
            Directory.CreateDirectory(Path.Combine(Servidor, "updater"));
            using (var zip = new ZipFile())
            {
                if (scriptExecucao != null)
                {
                    zip.AddEntry("scriptExecucao.json", scriptExecucao);
                }

                foreach (var arquivo in arquivos)
                {
                    zip.AddEntry(arquivo, "novo");
                }

                zip.Save(Path.Combine(Servidor, "updater", "updater_v_" + versao + ".zip"));
            }
        }

        /// <summary>
        /// Executa o programa com a entrada dada e devolve o código de saída e o que ele mostrou.
        /// </summary>
        public (int Codigo, string Saida) Executar(string entrada, params string[] argumentos)
        {
            var inicio = new ProcessStartInfo("mono", "\"" + Path.Combine(Programa, "dormeLio.SAT.Updater.Manual.exe") + "\" " + string.Join(" ", argumentos))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            inicio.EnvironmentVariables["ProgramFiles(x86)"] = Path.Combine(Raiz, "pf");
            inicio.EnvironmentVariables["MONO_IOMAP"] = "all";

            using (var processo = Process.Start(inicio))
            {
                processo.StandardInput.Write(entrada);
                processo.StandardInput.Close();
                string saida = processo.StandardOutput.ReadToEnd();
                processo.WaitForExit();
                // Fora do Windows só o byte baixo do código chega: -1 vira 255.
                return ((sbyte)processo.ExitCode, saida);
            }
        }

        /// <summary>
        /// A pasta da única execução da versão, em ralsaTraUpdater.
        /// </summary>
        public string PastaExecucao(string versao) => Directory.GetDirectories(Path.Combine(Instalacao, "ralsaTraUpdater", versao)).Single();

        /// <summary>
        /// Inicia um processo nativo com o nome dado (uma cópia de sleep), que fica em execução.
        /// </summary>
        public Process IniciarProcesso(string nome)
        {
            string executavel = Path.Combine(Raiz, nome);
            File.Copy("/bin/sleep", executavel);
            var processo = Process.Start(new ProcessStartInfo(executavel, "60") { UseShellExecute = false });
            _processos.Add(processo);
            Thread.Sleep(200);
            return processo;
        }

        public void Dispose()
        {
            foreach (var processo in _processos.Where(p => !p.HasExited))
            {
                processo.Kill();
            }

            Directory.Delete(Raiz, true);
        }
    }
}
