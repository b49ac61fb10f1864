/*
 * Describes a library's mobile terminal and builds its search URL, e.g. Dominio D and VersaoMobile
 * V give D/mobile/busca.V?acesso=app.
 */
namespace CALDATO.Mobile.AppMaui.Models;

public class TerminalBiblioteca
{
    private readonly string formatoUrlMobile = "{0}/mobile/busca.{1}?acesso=app";

    public string VersaoMobile { get; set; }
    
    public string Dominio { get; set; }

    public string Url
    {
        get
        {
            return string.Format(formatoUrlMobile, Dominio, VersaoMobile);
        }
    }
}
