/*
 * Holds a response's action block: a target in IrPara, a list of string parameters and a data
 * string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalvaNia.Models
{
    public class HttpClientResponseActionModel
    {
        [JsonProperty("irPara")]
        public string IrPara { get; set; }
        [JsonProperty("parametros")]
        public List<string> Parametros { get; set; }
        [JsonProperty("dados")]
        public string Dados { get; set; }
    }
}
