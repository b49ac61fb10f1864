/*
 * Lists kinds of link action, each pinned to an explicit short value.
 */
namespace CALDATO.Mobile.AppMaui.Infraestructure
{
    public enum TipoAcaoLink : short
    {
        BaixarArquivo = 0,
        VisualizadorPdf = 1,
        RetornarDoLogin = 2,
        RetornarDoLogout = 3,
        LerCodigoBarras = 4,
        AbrirLinkExterno = 5
    }
}
