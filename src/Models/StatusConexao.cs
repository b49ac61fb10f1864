/*
 * Lists connection outcomes as byte-backed values, with success first at zero.
 */
namespace CALDATO.Mobile.AppMaui.Models
{
    public enum StatusConexao : byte
    {
        ConectadoComSucesso,
        SemConexaoInternet,
        ServicoIndisponivel,
        TerminalMobileInacessivel
    }
}
