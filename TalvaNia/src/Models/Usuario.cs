/*
 * Profile of the signed-in user, mapped by property name except tipoUser.
 */
using Newtonsoft.Json;

namespace TalvaNia.Models
{
    public class Usuario
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Email { get; set; }
        public string Sexo { get; set; }
        /// <summary>
        /// The getter always puts the fixed image base address before the stored name, so callers
        /// set only the file name. With the default empty name it returns the base alone.
        /// </summary>
        public string Foto
        {
            get { return "https://www.cloud-host.example/portal/images/" + _foto; }
            set { _foto = value; }
        }

        public string TipoUser { get; set; }
        public string matricula { get; set; }
        public string periodo { get; set; }
        public string siglaCurso { get; set; }
        public string sala { get; set; }
        public string nomeCurso { get; set; }
        [JsonProperty("tipoUser")]
        public string tipoUser { get; set; }
        public string semlet { get; set; }

        public int coordenador { get; set; }

        private string _foto = "";
    }
}
