/*
 * Checks network availability two ways: whether the device reports internet access, and whether a
 * URL answers a GET with a success status within ten seconds, using one shared HttpClientHandler
 * with redirects enabled.
 */
using System;
using System.Net.Http;
using Microsoft.Maui.Networking;

namespace CALDATO.Mobile.AppMaui.Infraestructure;

public class CustomConnectivity
{
    private readonly HttpClientHandler _httpClientHandler;

    public CustomConnectivity(HttpClientHandler httpClientHandler)
    {
        _httpClientHandler = httpClientHandler;
        _httpClientHandler.AllowAutoRedirect = true;
    }
    
    public bool IsReachable(string url)
    {
        try
        {
            var httpClient = new HttpClient(_httpClientHandler)
            {
                Timeout = new TimeSpan(0,0, 10)
            };
            var response = httpClient.GetAsync(url).Result;
            
            return response.IsSuccessStatusCode;
        }
        catch (Exception)
        {
            // Any failure, including a timeout or an invalid URL, counts as unreachable.
            return false;
        }
    }

    public bool IsConnected
    {
        get
        {
            return Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
