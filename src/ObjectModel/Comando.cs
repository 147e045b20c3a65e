/*
 * Describes one script step: a nomeComando string plus optional payload objects for starting or
 * stopping an executable or service, copying folder contents and updating the app config. Nothing
 * in this class ties the filled payload to nomeComando.
 */
using Newtonsoft.Json;

namespace dormeLio.SAT.Updater.Manual.ObjectModel
{
    public class Comando
    {
        [JsonProperty("nomeComando")]
        public string NomeComando { get; set; }

        /// <summary>
        /// Ignore drops null payloads when writing, so a step serializes with only the keys it
        /// actually uses.
        /// </summary>
        [JsonProperty("iniciarExecutavel", NullValueHandling = NullValueHandling.Ignore)]
        public IniciarExecutavel IniciarExecutavel { get; set; }

        [JsonProperty("pararExecutavel", NullValueHandling = NullValueHandling.Ignore)]
        public PararExecutavel PararExecutavel { get; set; }

        [JsonProperty("pararServico", NullValueHandling = NullValueHandling.Ignore)]
        public PararServico PararServico { get; set; }

        [JsonProperty("iniciarServico", NullValueHandling = NullValueHandling.Ignore)]
        public IniciarServico IniciarServico { get; set; }

        [JsonProperty("copiarArquivosPasta", NullValueHandling = NullValueHandling.Ignore)]
        public CopiarArquivosPasta CopiarArquivosPasta { get; set; }

        [JsonProperty("atualizarAppConfig", NullValueHandling = NullValueHandling.Ignore)]
        public AtualizarAppConfig AtualizarAppConfig { get; set; }

    }
}
