using Newtonsoft.Json;

namespace TalvaNia.Models
{
    public class HttpClientRequestModel
    {
        /// <summary>
        /// Função a ser executada.
        /// </summary>
        public string funcao { get; set; }

        /// <summary>
        /// Objeto com parâmetros necessários de acordo com a função.
        /// </summary>
        public object parametros { get; set; }

        /// <summary>
        /// Parâmetro para controle de compatibilidade de versão.
        /// </summary>
        public int versao { get; set; }

        /// <summary>
        /// Parâmetro que identifica o código do aplicativo.
        /// </summary>
        public int app { get; set; }

        /// <summary>
        /// Every request carries the app's version and app code 1 unless the caller overrides them.
        /// </summary>
        public HttpClientRequestModel()
        {
            versao = GlobalSettings.versao;
            app = 1;
        }
    }
}
