/*
 * JSON payload for starting a service by name, with the executable's path and name and a flag
 * allowing installation when needed.
 */
using Newtonsoft.Json;

namespace dormeLio.SAT.Updater.Manual.ObjectModel
{
    public class IniciarServico
    {
        [JsonProperty("nomeServico")]
        public string NomeServico { get; set; }

        [JsonProperty("caminhoExecutavel")]
        public string CaminhoExecutavel { get; set; }

        [JsonProperty("nomeExecutavel")]
        public string NomeExecutavel { get; set; }

        [JsonProperty("instalarSeNecessario")]
        public bool InstalarSeNecessario { get; set; }
    }
}
