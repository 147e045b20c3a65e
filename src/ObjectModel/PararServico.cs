/*
 * JSON payload for stopping a service, identified by its service name and executable name.
 */
using Newtonsoft.Json;

namespace dormeLio.SAT.Updater.Manual.ObjectModel
{
    public class PararServico
    {
        [JsonProperty("nomeServico")]
        public string NomeServico { get; set; }

        [JsonProperty("nomeExecutavel")]
        public string NomeExecutavel { get; set; }
    }
}
