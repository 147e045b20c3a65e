/*
 * Calls the script command classes in-process, outside the compiled program, and checks their
 * Success flags and their effect on files and processes. xUnit builds a new instance for each
 * test, so each test gets a fresh Ambiente that is deleted on Dispose. ConfigurationConstants is
 * static and is set up once per process. Its folder paths therefore come from the Raiz of
 * whichever test touched it first. Its UrlServidorUpdate stays shared, so the tests that need it
 * reassign it.
 */
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.AppConfig.AtualizarAppConfig;
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Executavel.IniciarExecutavel;
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.Executavel.PararExecutavel;
using dormeLio.SAT.Updater.Manual.Commands.ComandosScript.SistemaArquivos.CopiarArquivosPasta;
using dormeLio.SAT.Updater.Manual.Configuration;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace dormeLio.SAT.Updater.Manual.Tests
{
    /// <summary>
    /// Os comandos do script, chamados como ExecutarScriptExecucaoCommand os chama.
    /// </summary>
    public class ComandosScriptTests : IDisposable
    {
        /// <summary>
        /// This field is created anew for each test, because xUnit constructs the class once per
        /// test.
        /// </summary>
        private readonly Ambiente _ambiente = new Ambiente();

        public ComandosScriptTests()
        {
            // ConfigurationConstants monta seus caminhos a partir desta variável ao ser carregada.
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", Path.Combine(_ambiente.Raiz, "pf"));
        }

        public void Dispose() => _ambiente.Dispose();

        [Fact]
        public async Task PararExecutavel_MataOsProcessosDoNome_ESemProcessoTambemTemSucesso()
        {
            // The command is given "clienteParar.EXE" while the process is named clienteParar. The
            // extension must therefore be dropped, in any letter case, for the match to succeed.
            // The second call finds no process and is still expected to succeed.
            var processo = _ambiente.IniciarProcesso("clienteParar");

            Assert.True((await new PararExecutavelCommand("clienteParar.EXE").ExecuteAsync()).Success);
            Assert.True(processo.WaitForExit(5000));
            Assert.True((await new PararExecutavelCommand("clienteParar.exe").ExecuteAsync()).Success);
        }

        [Fact]
        public async Task IniciarExecutavel_IniciaDaPasta_EJaEmExecucaoFalha()
        {
            string marca = Path.Combine(_ambiente.Raiz, "iniciado");
            // A shell script named cliente.exe writes a marker file. chmod makes the script
            // executable so that it can be launched on Unix.
            File.WriteAllText(Path.Combine(_ambiente.Instalacao, "cliente.exe"), "#!/bin/sh\ntouch '" + marca + "'\n");
            Process.Start("chmod", "+x '" + Path.Combine(_ambiente.Instalacao, "cliente.exe") + "'").WaitForExit();

            Assert.True((await new IniciarExecutavelCommand(_ambiente.Instalacao, "cliente.exe").ExecuteAsync()).Success);
            // Starting the program does not wait for it, so the test polls for the marker up to 50
            // times 100 ms, which is 5 seconds.
            for (int i = 0; i < 50 && !File.Exists(marca); i++) Thread.Sleep(100);
            Assert.True(File.Exists(marca));

            _ambiente.IniciarProcesso("clienteRodando");
            // A clienteRodando process is already running, so starting the same name is expected
            // to fail.
            Assert.False((await new IniciarExecutavelCommand(_ambiente.Raiz, "clienteRodando.exe").ExecuteAsync()).Success);
        }

        [Fact]
        public async Task CopiarArquivosPasta_SemSubstituirSeExistirOuSemPasta_Falha()
        {
            string origem = Directory.CreateDirectory(Path.Combine(_ambiente.Raiz, "origem")).FullName;
            File.WriteAllText(Path.Combine(origem, "arquivo.dll"), "novo");
            File.WriteAllText(Path.Combine(_ambiente.Instalacao, "arquivo.dll"), "antigo");

            // With substituirSeExistir set to false and the file already present, the copy fails
            // and the old content must stay.
            Assert.False((await new CopiarArquivosPastaCommand(origem, _ambiente.Instalacao, false).ExecuteAsync()).Success);
            Assert.Equal("antigo", File.ReadAllText(Path.Combine(_ambiente.Instalacao, "arquivo.dll")));
            // A missing destination fails even when replacing is allowed.
            Assert.False((await new CopiarArquivosPastaCommand(origem, Path.Combine(_ambiente.Raiz, "nao_existe"), true).ExecuteAsync()).Success);
        }

        [Fact]
        public void ReplaceVariableByFolderValue_TrocaSoOsMarcadores()
        {
            // Markers are matched regardless of letter case. The second marker's spelling, as it
            // stands, resolves to PathRalsatraInstall. Text that is not a marker comes back
            // unchanged.
            Assert.Equal(ConfigurationConstants.UpdaterFilesFolder, ConfigurationConstants.ReplaceVariableByFolderValue("ConfigurationConstants.UpdaterFilesFolder"));
            Assert.Equal(ConfigurationConstants.PathRalsatraInstall, ConfigurationConstants.ReplaceVariableByFolderValue("configurationconstatns.pathenotasinstall"));
            Assert.Equal(ConfigurationConstants.AppConfigOriginalFile, ConfigurationConstants.ReplaceVariableByFolderValue("CONFIGURATIONCONSTANTS.APPCONFIGORIGINALFILE"));
            Assert.Equal("/outra/pasta", ConfigurationConstants.ReplaceVariableByFolderValue("/outra/pasta"));
        }

        [Fact]
        public async Task AtualizarAppConfig_SemEmpresaOuSemConfigNoServidor_Falha()
        {
            string config = Path.Combine(_ambiente.Instalacao, "dormeLio.SAT.UI.exe.config");
            string semEmpresa = "<configuration><appSettings>" + Ambiente.Chave("empresa.subscription.id", "sub1") + "</appSettings></configuration>";
            File.WriteAllText(config, semEmpresa);
            ConfigurationConstants.UrlServidorUpdate = new Uri(_ambiente.Servidor).AbsoluteUri;

            Assert.False((await new AtualizarAppConfigCommand(config).ExecuteAsync()).Success);
            // Without empresa.id the command fails before writing, so the file keeps its exact
            // content.
            Assert.Equal(semEmpresa, File.ReadAllText(config));

            File.WriteAllText(config, semEmpresa.Replace("</appSettings>", Ambiente.Chave("empresa.id", "emp1") + "</appSettings>"));
            // With empresa.id present but nothing served under api/sub1/emp1/sat/config, the
            // download fails.
            Assert.False((await new AtualizarAppConfigCommand(config).ExecuteAsync()).Success);
        }

        [Fact]
        public async Task AtualizarAppConfig_ConfigBaixadoSemAsChavesLocais_AsAcrescenta()
        {
            string config = Path.Combine(_ambiente.Instalacao, "dormeLio.SAT.UI.exe.config");
            File.WriteAllText(config, "<configuration><appSettings>" + Ambiente.Chave("empresa.id", "emp1")
                + Ambiente.Chave("empresa.subscription.id", "sub1") + Ambiente.Chave("assinaturaAC", "local") + "</appSettings></configuration>");
            // The served config holds only chaveNova, so every kept or added key below must come
            // from the local file or from the command itself.
            _ambiente.Servir("api/sub1/emp1/sat/config", "<configuration><appSettings>" + Ambiente.Chave("chaveNova", "servidor") + "</appSettings></configuration>");
            ConfigurationConstants.UrlServidorUpdate = new Uri(_ambiente.Servidor).AbsoluteUri;

            Assert.True((await new AtualizarAppConfigCommand(config).ExecuteAsync()).Success);
            string novo = File.ReadAllText(config);
            Assert.Contains(Ambiente.Chave("assinaturaAC", "local"), novo);
            Assert.Contains(Ambiente.Chave("assinaturaAcSubstituida", "false"), novo);
            Assert.Contains(Ambiente.Chave("usarImpressaoCompletaCupom", "true"), novo);
        }
    }
}
