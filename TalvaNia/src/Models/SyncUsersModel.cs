/*
 * User entry from a sync reply: usuario and tipo have JSON names, and Inativo and Badge match by
 * property name.
 */
using Newtonsoft.Json;

namespace TalvaNia.Models
{
    public class SyncUsersModel
    {
        [JsonProperty("usuario")]
        public string Usuario { get; set; }

        [JsonProperty("tipo")]
        public string TipoUsuario { get; set; }

        public int Inativo { get; set; }

        public int Badge { get; set; }
    }
}
