using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using CALDATO.Mobile.AppMaui.Helpers;
using CALDATO.Mobile.AppMaui.Portal;
using CALDATO.Mobile.AppMaui.Simulador;
using Microsoft.AspNetCore.Builder;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALDATO.Mobile.AppMaui.Tests;

// The portal stand-in on a free loopback port, which WebServiceMobile's setting points at, and a new device for each test.
public static class Ambiente
{
    public static readonly string Endereco = $"http://127.0.0.1:{PortaLivre()}";
    private static WebApplication? portal;

    [ModuleInitializer]
    internal static void Configurar() => Environment.SetEnvironmentVariable("CALDATO_PORTAL_URL", Endereco + "/api");

    /// <summary>
    /// This does nothing if the portal is already in the asked state, so tests can call it freely.
    /// </summary>
    public static void LigarPortal(bool ligado)
    {
        if (ligado && portal is null)
        {
            portal = Servidor.Criar(["--urls", Endereco]);
            portal.StartAsync().Wait();
        }
        else if (!ligado && portal is not null)
        {
            portal.DisposeAsync().AsTask().Wait();
            portal = null;
        }
    }

    // The app started on a new device, with numeroSerie saved before the start when it is given.
    public static Dispositivo Iniciar(short numeroSerie = 0, bool portalLigado = true)
    {
        LigarPortal(portalLigado);
        // Each device gets a new empty folder, so tests share no saved settings or files.
        var dispositivo = new Dispositivo(Directory.CreateTempSubdirectory().FullName);
        // A serial of 0 means none is saved. It is written before the start so that the start
        // reads it.
        if (numeroSerie != 0)
            CustomSettings.NumeroSerie = numeroSerie;
        dispositivo.Iniciar();
        return dispositivo;
    }

    /// <summary>
    /// This always points at library 101's terminal.
    /// </summary>
    public static string Terminal(string pagina) => $"{Endereco}/terminal/101/mobile/{pagina}";

    private static int PortaLivre()
    {
        var ouvinte = new TcpListener(IPAddress.Loopback, 0);
        ouvinte.Start();
        var porta = ((IPEndPoint)ouvinte.LocalEndpoint).Port;
        ouvinte.Stop();
        return porta;
    }
}
