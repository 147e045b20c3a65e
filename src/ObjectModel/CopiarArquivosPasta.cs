/*
 * JSON payload of a folder-copy step: the source folder, the destination folder, and whether
 * existing files may be replaced.
 */
using Newtonsoft.Json;

namespace dormeLio.SAT.Updater.Manual.ObjectModel
{
    public class CopiarArquivosPasta
    {
        [JsonProperty("pastaOrigem")]
        public string PastaOrigem { get; set; }

        [JsonProperty("pastaDestino")]
        public string PastaDestino { get; set; }

        [JsonProperty("substituirSeExistir")]
        public bool SubstituirSeExistir { get; set; }
    }
}
