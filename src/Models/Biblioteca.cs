/*
 * Holds a library's serial number, name and Base64 logo, and exposes the logo as an image decoded
 * on each read, or null without a logo.
 */
using System;

namespace CALDATO.Mobile.AppMaui.Models;

public class Biblioteca
{
    public short NumeroSerie { get; set; }
     
    public string Nome { get; set; }
        
    public string LogoMiniatura { get; set; }
    
    public ImageSource Image
    {
        get
        {
            if (LogoMiniatura == null)
                return null;

            var bytesLogo = Convert.FromBase64String(LogoMiniatura);
            return ImageSource.FromStream(() => new MemoryStream(bytesLogo));
        }
    }
}
