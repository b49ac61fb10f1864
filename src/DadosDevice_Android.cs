using Android.Preferences;
using Android.App;
using Android.Content;
using Microsoft.Maui.Storage;
using CALDATO.Mobile.AppMaui.Infraestructure;
using CALDATO.Mobile.AppMaui.Models;
using CALDATO.Mobile.AppMaui.Mapeadores;

namespace CALDATO.Mobile.AppMaui
{
    public class DadosDevice_Android : IDadosDevice
    {
        private const string SenhaUsuarioKey = "SenhaUsuario";

        public void GravarAppUsuario(Usuario usuario)
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
            var sharedPreferencesEditor = sharedPreferences.Edit();

            sharedPreferencesEditor.PutInt("CodigoUsuario", usuario.Codigo);
            sharedPreferencesEditor.PutString("IdentificacaoUsuario", usuario.Identificacao);
            // Clears any password held in preferences, so after saving it lives only in
            // SecureStorage.
            sharedPreferencesEditor.Remove(SenhaUsuarioKey);
            sharedPreferencesEditor.PutInt("Externo", usuario.Externo);
            sharedPreferencesEditor.Apply();

            GravarSenha(usuario.Senha);
        }

        private static void GravarSenha(string senha)
        {
            // A null or empty password deletes the stored entry instead of saving an empty value.
            if (string.IsNullOrEmpty(senha))
                SecureStorage.Default.Remove(SenhaUsuarioKey);
            else
                SecureStorage.Default.SetAsync(SenhaUsuarioKey, senha).GetAwaiter().GetResult();
        }

        private static string ObterSenha(ISharedPreferences sharedPreferences)
        {
            // A null result means SecureStorage holds nothing under the key, so preferences are
            // checked next.
            var senha = SecureStorage.Default.GetAsync(SenhaUsuarioKey).GetAwaiter().GetResult();
            if (senha != null)
                return senha;

            var senhaAnterior = sharedPreferences.GetString(SenhaUsuarioKey, string.Empty);
            if (!string.IsNullOrEmpty(senhaAnterior))
            {
                // SecureStorage is written before the preferences copy is removed, so if that
                // write throws, the password still stays in preferences.
                GravarSenha(senhaAnterior);
                var editor = sharedPreferences.Edit();
                editor.Remove(SenhaUsuarioKey);
                editor.Apply();
            }

            // Returns an empty string when neither store holds a password.
            return senhaAnterior;
        }

        public Usuario GetAppUsuario()
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);

            var usuarioMapeador = new UsuarioMapeador();
            return usuarioMapeador.Map
            (
                sharedPreferences.GetInt("CodigoUsuario", 0),
                sharedPreferences.GetString("IdentificacaoUsuario", string.Empty),
                ObterSenha(sharedPreferences),
                sharedPreferences.GetInt("Externo", 0)
            );
        }

        public void RemoveAppUsuario()
        {
            var sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
            var sharedPreferencesEditor = sharedPreferences.Edit();

            sharedPreferencesEditor.Remove("CodigoUsuario");
            sharedPreferencesEditor.Remove("IdentificacaoUsuario");
            sharedPreferencesEditor.Remove(SenhaUsuarioKey);
            sharedPreferencesEditor.Remove("Externo");

            sharedPreferencesEditor.Apply();

            // The password may sit in either store, so both are cleared.
            SecureStorage.Default.Remove(SenhaUsuarioKey);
        }
    }
}
