/*
 * Maps one server error entry. Its JSON names, such as iNumero and sTexto, differ from the
 * property names, so renaming a property leaves the wire format unchanged.
 */
using Newtonsoft.Json;

namespace TalvaNia.Models
{
    public class ErrorModel
    {
        [JsonProperty("iNumero")]
        public int Numero { get; set; }
        [JsonProperty("iLinha")]
        public int Linha { get; set; }
        [JsonProperty("sTexto")]
        public string Texto { get; set; }
        [JsonProperty("sTarget")]
        public string Target { get; set; }
        [JsonProperty("bUserError")]
        public bool UserError { get; set; }
        [JsonProperty("sCaption")]
        public string Caption { get; set; }
    }
}
