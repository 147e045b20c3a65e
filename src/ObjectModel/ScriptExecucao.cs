/*
 * Root of the execution script JSON: a version label and timestamp, the ordered command list, a
 * rollback command list, and a flag that lets script failures be ignored.
 */
using Newtonsoft.Json;
using dormeLio.SAT.Updater.Manual.Helper;
using System;
using System.Collections.Generic;

namespace dormeLio.SAT.Updater.Manual.ObjectModel
{
    public class ScriptExecucao
    {
        /// <summary>
        /// Instrui o programa a ignorar falhas de execução nos scripts
        /// </summary>
        [JsonProperty("ignorarErrosScript")]
        public bool IgnorarErrosScript { get; set; }

        [JsonProperty("versao")]
        public string Versao { get; set; }

        /// <summary>
        /// Nullable, so an absent or null date reads without error; date text uses dd/MM/yyyy
        /// HH:mm:ss.
        /// </summary>
        [JsonProperty("dataHoraVersao")]
        [JsonConverter(typeof(CustomDateTimeConverter))]
        public DateTime? DataHoraVersao { get; set; }

        [JsonProperty("comandos")]
        public List<Comando> Comandos { get; set; }

        [JsonProperty("comandosRollback")]
        public List<Comando> ComandosRollback { get; set; }
    }
}
