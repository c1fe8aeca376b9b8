/*
 * Server notice for WsMessagePopup: Continua allows closing and Atualizar offers updating.
 */
namespace TalvaNia.Models
{
    public class WsMessage
    {
        public string Mensagem { get; set; }
        public bool Continua { get; set; }
        public bool Atualizar { get; set; }
    }
}
