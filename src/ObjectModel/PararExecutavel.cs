/*
 * JSON payload naming the executable that a stop step refers to.
 */
using Newtonsoft.Json;

namespace dormeLio.SAT.Updater.Manual.ObjectModel
{
    public class PararExecutavel
    {
        [JsonProperty("nomeExecutavel")]
        public string NomeExecutavel { get; set; }
    }
}
