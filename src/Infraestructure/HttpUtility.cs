/*
 * Turns a URI's query part into a dictionary of unescaped keys and values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALDATO.Mobile.AppMaui.Infraestructure
{
    public static class HttpUtility
    {
        public static Dictionary<string, string> ParseQueryString(Uri uri)
        {
            // Pieces without exactly one '=' are dropped, so "a=1&b&c=2=3" yields only a→1, and an
            // empty query yields an empty dictionary; a repeated key makes ToDictionary throw.
            return uri.Query.Substring(uri.Query.IndexOf('?') + 1)
                .Split('&')        // Break the key value pairs.
                .Select(o => o.Split('='))
                .Where(items => items.Count() == 2)
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]),
                    pair => Uri.UnescapeDataString(pair[1]));
        }
    }
}
