/*
 * Calls the library portal's REST API. One request fetches the mobile terminal for the serial
 * number stored in CustomSettings, and another lists libraries matching a search text. Each call
 * builds a fresh HttpClient with a ten-second timeout, waits for the response and deserializes the
 * JSON body with Newtonsoft.Json. Any exception or non-success status yields null.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using Newtonsoft.Json;
using CALDATO.Mobile.AppMaui.Helpers;
using CALDATO.Mobile.AppMaui.Models;

namespace CALDATO.Mobile.AppMaui.Services;

public class WebServiceMobile
{
    /// <summary>
    /// The base URL comes from the CALDATO_PORTAL_URL environment variable when it is set,
    /// otherwise from a built-in default.
    /// </summary>
    private static readonly string urlWebService = Environment.GetEnvironmentVariable("CALDATO_PORTAL_URL") ?? "https://adm.library-portal.example/api";

    public WebServiceMobile()
    {
        
    }

    private HttpResponseMessage GetHttpResponseTerminalBiblioteca()
    {
        using var client = new HttpClient();
        var url = $"{urlWebService}/biblioteca/{CustomSettings.NumeroSerie}";
        client.Timeout = new TimeSpan(0, 0, 10);
        return client.GetAsync(url).Result;
    }
    
    private HttpResponseMessage GetHttpResponseBibliotecas(string valor)
    {
        using var client = new HttpClient();
        // The search text is escaped as a single path segment, so spaces or slashes cannot change
        // the route.
        var url = urlWebService + "/bibliotecas/" + Uri.EscapeDataString(valor);
        client.Timeout = new TimeSpan(0, 0, 10);
        return client.GetAsync(url).Result;
    }

    public TerminalBiblioteca ObterTerminalBiblioteca()
    { 
        try
        {
            using var response = GetHttpResponseTerminalBiblioteca();
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<TerminalBiblioteca>(response.Content.ReadAsStringAsync().Result);
            }
        }
        catch (Exception)
        {
            //Falha na requisição: terminal não obtido
        }
        return null;
    }

    public ObservableCollection<Biblioteca> ObterListaBiblioteca(string valor)
    {  
        try
        {
            using var response = GetHttpResponseBibliotecas(valor);
            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<ObservableCollection<Biblioteca>>(response.Content.ReadAsStringAsync().Result);
            }
        }
        catch (Exception)
        {
            //Falha na requisição: nenhuma biblioteca listada
        }
        return null;
    }

    public static string Url
    {
        get
        {
            // string.Format inserts the serial number only where the base URL contains a {0}
            // placeholder.
            return string.Format(urlWebService, CustomSettings.NumeroSerie);
        }
    }
}
