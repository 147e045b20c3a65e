/*
 * Runs one complete update in a shared class fixture, and every test then inspects that single
 * run. The setup is an installation holding an old arquivo.dll and a config with company ids. The
 * server side has a config under api/sub1/emp1/sat/config and a 1.6.0 zip whose script has five
 * commands. A sleep process is started under the updater's name. The program is then run as the
 * client would run it. The tests check the resulting folders, log, console output, installed
 * files, merged config and exit code.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace dormeLio.SAT.Updater.Manual.Tests
{
    /// <summary>
    /// Um update completo, como o cliente o inicia (autoRun apiCallUpdate specificVersion#1.6.0),
    /// com uma cópia anterior do updater em execução. Os testes abaixo leem esta única execução.
    /// </summary>
    public class AtualizacaoCompleta : System.IDisposable
    {
        /// <summary>
        /// This field initializer runs before the constructor body, so Instalacao already exists
        /// when the files below are written.
        /// </summary>
        public readonly Ambiente Ambiente = new Ambiente();
        public readonly Process CopiaAnterior;
        public readonly int Codigo;
        public readonly string Saida;
        public readonly string PastaExecucao;

        public AtualizacaoCompleta()
        {
            // The content "antigo" lets the backup check tell the pre-update copy apart from the
            // zip's "novo".
            File.WriteAllText(Path.Combine(Ambiente.Instalacao, "arquivo.dll"), "antigo");
            // empresa.id and empresa.subscription.id match the served path
            // api/sub1/emp1/sat/config. assinaturaAC and proxy.url hold local values that the
            // merge is expected to keep.
            File.WriteAllText(Path.Combine(Ambiente.Instalacao, "dormeLio.SAT.UI.exe.config"), "<configuration><appSettings>"
                + Ambiente.Chave("empresa.id", "emp1") + Ambiente.Chave("empresa.subscription.id", "sub1")
                + Ambiente.Chave("assinaturaAC", "local") + Ambiente.Chave("proxy.url", "http://proxy.local") + "</appSettings></configuration>");
            // Every served value is "servidor". After the run, only chaveNova is expected to carry
            // it; the two flags are expected to come out as "false" and "true", and the local keys
            // are expected to win.
            Ambiente.Servir("api/sub1/emp1/sat/config", "<configuration><appSettings>"
                + Ambiente.Chave("assinaturaAC", "servidor") + Ambiente.Chave("assinaturaAcSubstituida", "servidor")
                + Ambiente.Chave("usarImpressaoCompletaCupom", "servidor") + Ambiente.Chave("proxy.url", "servidor")
                + Ambiente.Chave("chaveNova", "servidor") + "</appSettings></configuration>");
            // iniciarExecutavel points at a path that does not exist, and comandoDesconhecido is
            // unknown. The run is still expected to reach atualizarAppConfig and exit with 0 even
            // though ignorarErrosScript is false, so neither command is expected to stop the
            // script.
            Ambiente.Publicar("1.6.0", @"{""ignorarErrosScript"":false,""comandos"":[
                {""nomeComando"":""pararExecutavel"",""pararExecutavel"":{""nomeExecutavel"":""dormeLio.SAT.UI.exe""}},
                {""nomeComando"":""iniciarExecutavel"",""iniciarExecutavel"":{""caminhoExecutavel"":""/nao/existe"",""nomeExecutavel"":""nao.exe""}},
                {""nomeComando"":""comandoDesconhecido""},
                " + Ambiente.CopiarParaInstalacao + @",
                {""nomeComando"":""atualizarAppConfig"",""atualizarAppConfig"":{""pathAppConfig"":""ConfigurationConstants.AppConfigOriginalFile""}}]}", "arquivo.dll");
            // A sleep process named like the updater, without an extension, is the earlier copy
            // that the run must find and kill.
            CopiaAnterior = Ambiente.IniciarProcesso("dormeLio.SAT.Updater.Manual");

            (Codigo, Saida) = Ambiente.Executar("", "autoRun", "apiCallUpdate", "specificVersion#1.6.0");
            // Single throws unless the run created exactly one execution folder for 1.6.0.
            PastaExecucao = Ambiente.PastaExecucao("1.6.0");
        }

        /// <summary>
        /// The given path segments are joined under the execution folder, for example Ler("Backup",
        /// "arquivo.dll").
        /// </summary>
        public string Ler(params string[] caminho) => File.ReadAllText(Path.Combine(new[] { PastaExecucao }.Concat(caminho).ToArray()));

        /// <summary>
        /// xUnit disposes the fixture once, after every test in the class has run. This kills the
        /// leftover processes and deletes Raiz.
        /// </summary>
        public void Dispose() => Ambiente.Dispose();
    }

    public class AtualizacaoCompletaTests : IClassFixture<AtualizacaoCompleta>
    {
        private readonly AtualizacaoCompleta _execucao;

        public AtualizacaoCompletaTests(AtualizacaoCompleta execucao)
        {
            _execucao = execucao;
        }

        [Fact]
        public void EstruturaDePastas_DaVersaoEDaExecucao()
        {
            // The folder name is a timestamp made of two digits, two digits and four digits, then
            // three two-digit groups after the underscore.
            Assert.Matches(@"^\d{2}-\d{2}-\d{4}_\d{2}-\d{2}-\d{2}$", Path.GetFileName(_execucao.PastaExecucao));
            // The names are sorted because GetDirectories gives no order; the comparison also
            // requires exactly these five subfolders.
            Assert.Equal(new[] { "AppConfig", "Backup", "ExecutionLog", "UpdaterFiles", "UpdaterZipFile" },
                Directory.GetDirectories(_execucao.PastaExecucao).Select(Path.GetFileName).OrderBy(p => p));
        }

        [Fact]
        public void LogDaExecucao_GuardaOQueOConsoleMostrou()
        {
            // The log file's name ends with the execution folder's name, so both carry the same
            // timestamp.
            string log = _execucao.Ler("ExecutionLog", "ralsaTra_manual_updater_log_" + Path.GetFileName(_execucao.PastaExecucao) + ".txt");

            Assert.Contains("Processo anterior encontrado", log);
            Assert.Contains("Executando o comando: atualizarAppConfig", log);
            Assert.Contains("UPDATE FINALIZADO COM SUCESSO", log);
        }

        [Fact]
        public void CopiaAnteriorEmExecucao_EhParada()
        {
            // The message must carry the PID of the process started in the fixture, and
            // WaitForExit then confirms that the process really ended.
            Assert.Contains($"Processo anterior encontrado, foi morto sob id: {_execucao.CopiaAnterior.Id}", _execucao.Saida);
            Assert.True(_execucao.CopiaAnterior.WaitForExit(5000));
        }

        [Fact]
        public void ChamadaDeApi_Registrada()
        {
            Assert.Contains("Auto update executado através de chamada de uma API", _execucao.Saida);
            // The logged time uses the same groups as the folder name but separates the date and
            // time with a space.
            Assert.Matches(@"DateTime: \d{2}-\d{2}-\d{4} \d{2}-\d{2}-\d{2}", _execucao.Saida);
        }

        [Fact]
        public void Download_DoZipDaVersao()
        {
            Assert.Contains("Arquivo baixado com sucesso...", _execucao.Saida);
            // A byte-for-byte comparison shows that the zip was saved unchanged under
            // UpdaterZipFile.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_execucao.Ambiente.Servidor, "updater", "updater_v_1.6.0.zip")),
                File.ReadAllBytes(Path.Combine(_execucao.PastaExecucao, "UpdaterZipFile", "updater_v_1.6.0.zip")));
        }

        [Fact]
        public void Descompactacao_EBackups()
        {
            // UpdaterFiles holds the extracted content, Backup holds the installation's previous
            // file, and AppConfig holds the config as it was before the merge, still with its
            // local value.
            Assert.Equal("novo", _execucao.Ler("UpdaterFiles", "arquivo.dll"));
            Assert.Contains("arquivo.dll - Backup realizado", _execucao.Saida);
            Assert.Equal("antigo", _execucao.Ler("Backup", "arquivo.dll"));
            Assert.Contains("<add key=\"assinaturaAC\" value=\"local\" />", _execucao.Ler("AppConfig", "dormeLio.SAT.UI.exe.config"));
        }

        [Fact]
        public void Script_ListadoEExecutadoEmOrdem()
        {
            string[] comandos = { "pararExecutavel", "iniciarExecutavel", "comandoDesconhecido", "copiarArquivosPasta", "atualizarAppConfig" };
            // The listing is matched with "\n" line ends, which holds where the program writes
            // Unix newlines, as under mono here.
            Assert.Contains("Abaixo a sequencia de execução:\n" + string.Join("\n", comandos), _execucao.Saida);
            // The patterns joined by ".*" enforce the order of the commands. Newlines are replaced
            // first because "." does not match "\n" without the Singleline option.
            Assert.Matches(string.Join(".*", comandos.Select(c => "Executando o comando: " + c)), Regex.Replace(_execucao.Saida, "\n", " "));
            Assert.Contains("Comando não identificado", _execucao.Saida);
        }

        [Fact]
        public void CopiarArquivosPasta_SubstituiNaInstalacaoSemOScript()
        {
            Assert.Equal("novo", File.ReadAllText(Path.Combine(_execucao.Ambiente.Instalacao, "arquivo.dll")));
            // The zip's scriptExecucao.json must not reach the installation even though
            // copiarArquivosPasta copies the extracted folder.
            Assert.False(File.Exists(Path.Combine(_execucao.Ambiente.Instalacao, "scriptExecucao.json")));
        }

        [Fact]
        public void AtualizarAppConfig_BaixaOConfigEMantemOsValoresLocais()
        {
            string config = File.ReadAllText(Path.Combine(_execucao.Ambiente.Instalacao, "dormeLio.SAT.UI.exe.config"));

            Assert.Contains(Ambiente.Chave("chaveNova", "servidor"), config);
            Assert.Contains(Ambiente.Chave("assinaturaAC", "local"), config);
            Assert.Contains(Ambiente.Chave("assinaturaAcSubstituida", "false"), config);
            Assert.Contains(Ambiente.Chave("usarImpressaoCompletaCupom", "true"), config);
            Assert.Contains(Ambiente.Chave("proxy.url", "http://proxy.local"), config);
            // proxy.porta is absent both locally and on the server, yet it is expected with an
            // empty value.
            Assert.Contains(Ambiente.Chave("proxy.porta", ""), config);
        }

        [Fact]
        public void Fim_UpdateFinalizadoComCodigoZero()
        {
            Assert.Contains("UPDATE FINALIZADO COM SUCESSO", _execucao.Saida);
            // Codigo was cast to sbyte, so a 0 here is a real success and not a truncated code.
            Assert.Equal(0, _execucao.Codigo);
        }
    }
}
