using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace WMSMobile.Tests;

/// <summary>
/// The stand-in WMS server, started once on a free loopback port. MAUI keeps static state
/// (Application.Current, routes, Preferences), so every test runs in this one collection.
/// </summary>
public sealed class WmsServerFixture : IAsyncLifetime
{
    WebApplication _server = null!;

    public string Url { get; private set; } = "";

    public async Task InitializeAsync()
    {
        _server = WmsServer.Create(["--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning"]);
        await _server.StartAsync();
        Url = _server.Urls.First() + "/";
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();
}

[CollectionDefinition("Phone", DisableParallelization = true)]
public class PhoneCollection : ICollectionFixture<WmsServerFixture>
{
}

public abstract class PhoneTest(WmsServerFixture server) : IDisposable
{
    readonly string _data = Path.Combine(Path.GetTempPath(), "wmsmobile-tests", Guid.NewGuid().ToString());
    readonly List<Phone.Phone> _phones = [];

    /// <summary>Starts the app on a stand-in phone whose service address is the test server.</summary>
    protected Phone.Phone StartPhone(string? url = null)
    {
        var phone = new Phone.Phone(_data, TextWriter.Null);
        _phones.Add(phone);
        Preferences.Set("UrlServicio", url ?? server.Url);
        return phone;
    }

    protected static string Run(Phone.Phone phone, params string[] commands) =>
        string.Concat(commands.Select(phone.Run));

    protected Phone.Phone SignedIn()
    {
        var phone = StartPhone();
        Run(phone, "type Usuario operador", "type Contraseña 1234", "tap Acceder");
        return phone;
    }

    /// <summary>Reads a product, fills its fields and adds it to the list.</summary>
    protected static string AddProduct(Phone.Phone phone, string codigo, string tipo, string posicion, int cantidad, string lote = "") =>
        Run(phone, $"enter Código leído {codigo}", $"pick Tipo de bulto {tipo}", $"enter Ingrese posición {posicion}",
            lote == "" ? "show" : $"type Ingrese lote {lote}", $"type Ingrese Cantidad {cantidad}", "tap AGREGAR A LA LISTA");

    protected static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        _phones.ForEach(p => p.Dispose());
        Directory.Delete(_data, true);
    }
}
