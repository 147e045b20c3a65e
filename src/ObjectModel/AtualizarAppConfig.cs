/*
 * JSON payload of an atualizarAppConfig step, holding one app config path.
 */
using Newtonsoft.Json;

namespace dormeLio.SAT.Updater.Manual.ObjectModel
{
    public class AtualizarAppConfig
    {
        [JsonProperty("pathAppConfig")]
        public string PathAppConfig { get; set; }
    }
}
