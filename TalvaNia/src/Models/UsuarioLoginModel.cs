/*
 * Saved account row in the SQLite table Usuarios, also filled from JSON.
 */
using Newtonsoft.Json;
using SQLite;

namespace TalvaNia.Models
{
    [Table("Usuarios")]
    public class UsuarioLoginModel
    {
        /// <summary>
        /// Stays 0 until insert, when SQLite assigns the next value.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Codigo { get; set; }

        public string Nome { get; set; }
        [JsonProperty("tipoUser")]
        public string Tipo { get; set; }

        public string Foto { get; set; }


        [JsonProperty("usuario")]
        public string Usuario { get; set; }

        public string Senha { get; set; }
        public int Inativo { get; set; }

        public int Badge { get; set; }
        public int mat { get; set; }
        /// <summary>
        /// cpfMulti, qtdePerfis, usuario and tipoUser use JSON names, and the other properties
        /// match by their own names.
        /// </summary>
        [JsonProperty("cpfMulti")]
        public string  CpfMulti { get; set; }
        [JsonProperty("qtdePerfis")]
        public int QtdePerfis { get; set; }

        public string turmaSala { get; set; }
    }
}
