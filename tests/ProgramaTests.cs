/*
 * Runs the compiled program under mono, with a fresh Ambiente for each test and the answers
 * scripted on standard input. The checks cover the paths that do not end in "UPDATE FINALIZADO COM
 * SUCESSO", plus one where an ignored failure lets the update finish. Each test asserts the
 * console messages and the exit code. A code of -1 can be compared directly because Executar casts
 * it to sbyte.
 */
using System.IO;
using Xunit;

namespace dormeLio.SAT.Updater.Manual.Tests
{
    /// <summary>
    /// O programa compilado, do início ao fim, nos caminhos que não chegam ao fim do update.
    /// </summary>
    public class ProgramaTests
    {
        [Fact]
        public void SemInstalacao_AvisaEAguardaEnter()
        {
            using (var ambiente = new Ambiente())
            {
                // With the installation gone, the program only warns and waits for Enter. The "\n"
                // input answers that wait, and the exit code is 0.
                Directory.Delete(ambiente.Instalacao, true);

                var (codigo, saida) = ambiente.Executar("\n");

                Assert.Contains("Não foi encontrada a instalação do ralsaTra Cliente SAT", saida);
                Assert.DoesNotContain("Deseja baixar", saida);
                Assert.Equal(0, codigo);
            }
        }

        /// <summary>
        /// No zip is published, so each run ends at the download. The version folder is still
        /// expected to exist, since it is created before the download. "talvez\n\n" traces as an
        /// unrecognized answer, then an empty line that selects latest.
        /// </summary>
        [Theory]
        [InlineData("S\n1.6.0\n", "1.6.0", false)]
        [InlineData("\n", "latest", false)]
        [InlineData("n\n", "latest", false)]
        [InlineData("talvez\n\n", "latest", true)]
        public void Versao_PerguntadaAoUsuario(string respostas, string versao, bool naoReconhecida)
        {
            using (var ambiente = new Ambiente())
            {
                var (_, saida) = ambiente.Executar(respostas);

                Assert.Contains("Deseja baixar uma versão específica?", saida);
                Assert.Equal(naoReconhecida, saida.Contains("Resposta não reconhecida."));
                Assert.Contains("Baixando arquivo de update updater_v_" + versao + ".zip", saida);
                Assert.True(Directory.Exists(ambiente.PastaExecucao(versao)));
            }
        }

        [Theory]
        [InlineData("", "2.0")]
        [InlineData("autoRun", "latest")]
        public void Versao_PreConfigurada_NaoPergunta_EAutoRunAIgnora(string argumento, string versao)
        {
            // The preconfigured "2.0" is used without asking. When autoRun is given, the
            // preconfigured value is ignored and latest is downloaded.
            using (var ambiente = new Ambiente("2.0"))
            {
                var (_, saida) = ambiente.Executar("\n", argumento);

                Assert.DoesNotContain("Deseja baixar", saida);
                Assert.Contains("Baixando arquivo de update updater_v_" + versao + ".zip", saida);
            }
        }

        [Fact]
        public void FalhaAoCriarPastas_MostraMensagemESaiComMenosUm()
        {
            using (var ambiente = new Ambiente())
            {
                // A file named ralsaTraUpdater occupies the path where the updater's folder must
                // go, so creating the folder structure fails.
                File.WriteAllText(Path.Combine(ambiente.Instalacao, "ralsaTraUpdater"), "");

                var (codigo, saida) = ambiente.Executar("", "autoRun");

                Assert.Contains("Ocorreu um erro ao criar a estrutura de pastas necessárias para o updater.", saida);
                Assert.Equal(-1, codigo);
            }
        }

        [Fact]
        public void VersaoInexistenteNoServidor_ErroNoDownloadESaiComMenosUm()
        {
            using (var ambiente = new Ambiente())
            {
                var (codigo, saida) = ambiente.Executar("", "autoRun", "specificVersion#9.9");

                Assert.Contains("Erro ao baixar o arquivo.", saida);
                Assert.Contains("Ocorreu um erro na inicialização do programa.", saida);
                Assert.DoesNotContain("UPDATE FINALIZADO", saida);
                Assert.Equal(-1, codigo);
            }
        }

        /// <summary>
        /// The null case publishes a zip without a script. The empty-list case's message appears in
        /// every run, so the line that sets that case apart is the common load error.
        /// </summary>
        [Theory]
        [InlineData(null, "Arquivo de script de configuração não encontrado.")]
        [InlineData("{ comandos: [", "Ocorreu um erro para carregar o arquivo de configuração.")]
        [InlineData(@"{""comandos"":[]}", "Buscando arquivo de configuração...")]
        public void ScriptAusenteInvalidoOuSemComandos_SaiComMenosUm(string script, string mensagem)
        {
            using (var ambiente = new Ambiente())
            {
                ambiente.Publicar("1.6.0", script);

                var (codigo, saida) = ambiente.Executar("", "autoRun", "specificVersion#1.6.0");

                Assert.Contains(mensagem, saida);
                Assert.Contains("Ocorreu um erro ao carregar o script de execução.", saida);
                Assert.Equal(-1, codigo);
            }
        }

        [Theory]
        [InlineData(false, -1)]
        [InlineData(true, 0)]
        public void ComandoComFalha_ParaOScriptSoSemIgnorarErrosScript(bool ignorarErrosScript, int codigoEsperado)
        {
            using (var ambiente = new Ambiente())
            {
                // The first command copies from a folder that does not exist. The installation
                // starts without arquivo.dll, so its presence shows whether the second copy ran
                // after the failure.
                string falha = @"{""nomeComando"":""copiarArquivosPasta"",""copiarArquivosPasta"":{""pastaOrigem"":""/nao/existe"",""pastaDestino"":""/nao/existe""}}";
                ambiente.Publicar("1.6.0", $@"{{""ignorarErrosScript"":{ignorarErrosScript.ToString().ToLower()},""comandos"":[{falha},{Ambiente.CopiarParaInstalacao}]}}", "arquivo.dll");

                var (codigo, saida) = ambiente.Executar("", "autoRun", "specificVersion#1.6.0");

                Assert.Contains("O diretório de origem ou de destino não existem.", saida);
                Assert.Equal(ignorarErrosScript, File.Exists(Path.Combine(ambiente.Instalacao, "arquivo.dll")));
                Assert.Equal(ignorarErrosScript, saida.Contains("UPDATE FINALIZADO COM SUCESSO"));
                Assert.Equal(codigoEsperado, codigo);
            }
        }
    }
}
