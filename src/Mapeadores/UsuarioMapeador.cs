/*
 * Builds a Usuario either from explicit values or from a query string. In the query string, the
 * dados_usuario field holds Base64 text with identification, password and code joined by a
 * separator constant, and usuario_externo is a separate field. The string overload splits on '&',
 * extracts and decodes the fields, then delegates to the value overload. Both overloads therefore
 * share its rule that an empty identification or password yields null.
 */
using CALDATO.Mobile.AppMaui.Models;
using System;
using System.Text;

namespace CALDATO.Mobile.AppMaui.Mapeadores
{
    public class UsuarioMapeador
    {
        private const string CHAVE_SEPARACAO = "_sydeza_";

        public Usuario Map(int codigo, string identificacao, string senha, int externo)
        {
            if (string.IsNullOrEmpty(identificacao) || string.IsNullOrEmpty(senha))
            {
                return null;
            }
            return new Usuario
            {
                Codigo = codigo,
                Identificacao = identificacao,
                Senha = senha,
                Externo = externo
            };
        }

        public Usuario Map(string url)
        {
            var parametros = url.Split('&');

            var dados_usuario = DecodeBase64(ObterCampo(parametros, "dados_usuario"));
            var dados = dados_usuario.Split(new[] { CHAVE_SEPARACAO }, StringSplitOptions.None);
            var usuario_externo = ObterCampo(parametros, "usuario_externo");
            // Only exactly three parts are accepted; e.g. decoded text "A_sydeza_B_sydeza_7" gives
            // identification A, password B and code 7.
            if (dados.Length == 3)
            {
                var identificacao = dados[0];
                var senha = dados[1];
                var codigo = int.Parse(dados[2]);
                // int.Parse throws if usuario_externo was absent, since ObterCampo then returns an
                // empty string.
                var externo = int.Parse(usuario_externo);

                return Map(codigo, identificacao, senha, externo);
            }

            return null;
        }

        private string ObterCampo(string[] parametros, string campo)
        {
            for (int i = 0; i < parametros.Length; i++)
            {
                // Fields match by substring anywhere in the pair, so the first pair containing the
                // name wins, and the value is everything after its first '='.
                if (parametros[i].Contains(campo))
                {
                    int index = parametros[i].IndexOf("=") + 1;
                    return parametros[i].Substring(index);
                }
            }
            return string.Empty;
        }

        public string DecodeBase64(string param)
        {
            if (!string.IsNullOrEmpty(param))
            {
                var bytes = Convert.FromBase64String(param);
                return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            return string.Empty;
        }
    }
}
