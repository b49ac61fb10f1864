/*
 * Sends push-token updates to the library terminal as form-encoded POSTs to its gerencia_token
 * URL, built from the domain and version given at construction. RegistrarToken posts tipo 1 with
 * the user code, the device type number and the current and previous tokens. DesregistrarToken
 * posts tipo 0 with the token. Both wait for the response, ignore its status and swallow every
 * exception.
 */
using CALDATO.Mobile.AppMaui.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace CALDATO.Mobile.AppMaui.Services
{
    public class GerenciaTokenService
    {
        private readonly string dominioTerminalMobile;
        private readonly string versaoMobile;
        private readonly HttpClient httpClient;
        private string UrlGerenciamentoToken
        {
            get
            {
                // E.g. domain D and version V give D/mobile/gerencia_token.V.
                return $"{dominioTerminalMobile}/mobile/gerencia_token.{versaoMobile}";
            }
        }

        public GerenciaTokenService(string dominioTerminalMobile, string versaoMobile, HttpClientHandler httpClientHandler)
        {
            this.dominioTerminalMobile = dominioTerminalMobile;
            this.versaoMobile = versaoMobile;
            // The handler object may be shared, so this setting also affects other clients built
            // on it.
            if (!httpClientHandler.AllowAutoRedirect)
                httpClientHandler.AllowAutoRedirect = true;
            httpClient = new HttpClient(httpClientHandler)
            {
                Timeout = new TimeSpan(0, 0, 30)
            };
        }

        public void RegistrarToken(int codigoUsuario, DeviceType deviceType, string token, string lastToken)
        {
            // deviceType is sent as the enum's numeric value, and null tokens become empty strings
            // so every key is always posted.
            var request = new Dictionary<string, string>
                    {
                        { "tipo" , "1" },
                        { "codigoUsuario", $"{codigoUsuario}" },
                        { "deviceType", $"{(int)deviceType}" },
                        { "token", token ?? "" },
                        { "lastToken", lastToken ?? "" }
                    };

            try
            {
                FormUrlEncodedContent content = new FormUrlEncodedContent(request);
                _ = httpClient.PostAsync(UrlGerenciamentoToken, content).Result;
            }
            catch (Exception)
            {
                //WARNING: Fail silently
            }
        }

        public void DesregistrarToken(string token)
        {
            var request = new Dictionary<string, string>
                    {
                        { "tipo" , "0" },
                        { "token" , token ?? "" }
                    };
            try
            {
                FormUrlEncodedContent content = new FormUrlEncodedContent(request);
                _ = httpClient.PostAsync(UrlGerenciamentoToken, content).Result;
            }
            catch (Exception)
            {
                //WARNING: Fail silently
            }
        }
    }
}
