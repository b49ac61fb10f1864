/*
 * Plain data holder with integer Codigo and Externo and string Identificacao and Senha.
 */
namespace CALDATO.Mobile.AppMaui.Models
{
    public class Usuario
    {
        public int Codigo { get; set; }
        public string Identificacao { get; set; }
        public string Senha { get; set; }
        public int Externo { get; set; }
    }
}
