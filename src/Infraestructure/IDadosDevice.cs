/*
 * Declares contracts for storing, reading and removing a Usuario, and for downloading a URL to a
 * named file.
 */
using CALDATO.Mobile.AppMaui.Models;

namespace CALDATO.Mobile.AppMaui.Infraestructure
{
    public interface IDadosDevice
    {
        void GravarAppUsuario(Usuario usuario);

        Usuario GetAppUsuario();

        void RemoveAppUsuario();
    }

    public interface IDownloadArquivo
    {
        void Download(string url, string nomeArquivo);
    }
}
