/*
 * JSON payload naming an executable to start by its folder path and file name.
 */
using Newtonsoft.Json;

namespace dormeLio.SAT.Updater.Manual.ObjectModel
{
    public class IniciarExecutavel
    {
        [JsonProperty("caminhoExecutavel")]
        public string CaminhoExecutavel { get; set; }

        [JsonProperty("nomeExecutavel")]
        public string NomeExecutavel { get; set; }
    }
}
