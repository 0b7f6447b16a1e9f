// Stand-in for the warehouse's WMS web service: serves the contract of ../shared/PLAN.md from
// wmsdata.json (users, products, positions) and keeps sessions and stock in memory.
using System.Collections.Concurrent;
using System.Text.Json;

public record Cuenta(string Usuario, string Password);
public record TipoDeBulto(string Descripcion);
public record Producto(string Codigo, string Descripcion, bool UtilizaLote, string PropietarioCuit, List<TipoDeBulto> TiposDeBulto);
public record Posicion(string Codigo, string Descripcion);
public record Datos(List<Cuenta> Usuarios, List<Producto> Productos, List<Posicion> Posiciones);
public record Detalle(string? CodigoProducto, string? Lote, string? Posicion, string? Cantidad);
public record Movimiento(List<Detalle>? Detalles);

public static class WmsServer
{
    /// <summary>Builds the server; it listens on http://127.0.0.1:5080 unless --urls says otherwise.</summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (builder.Configuration["urls"] is null)
            builder.WebHost.UseUrls("http://127.0.0.1:5080");
        var app = builder.Build();

        var datos = JsonSerializer.Deserialize<Datos>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "wmsdata.json")),
            JsonSerializerOptions.Web)!;
        var sesiones = new ConcurrentDictionary<string, string>();
        var stock = new Dictionary<(string, string, string), int>();

        IResult Mensaje(int status, string message) => Results.Json(new { message }, statusCode: status);
        bool Autorizado(HttpRequest r) =>
            sesiones.TryGetValue(r.Headers["Usuario"].ToString(), out var id) && id == r.Headers["OperationId"];

        app.MapPost("/api/login", (Cuenta u) =>
        {
            if (!datos.Usuarios.Contains(u))
                return Mensaje(401, "Usuario o contraseña incorrectos.");
            var operationId = Guid.NewGuid().ToString();
            sesiones[u.Usuario] = operationId;
            return Results.Ok(new { operationId });
        });

        app.MapGet("/api/productos/{codigo}", (string codigo, HttpRequest r) =>
            !Autorizado(r) ? Mensaje(401, "Sesión no válida.")
            : datos.Productos.FirstOrDefault(p => p.Codigo == codigo) is { } p ? Results.Ok(p)
            : Mensaje(404, $"El producto {codigo} no existe."));

        app.MapGet("/api/posiciones/{codigo}", (string codigo, HttpRequest r) =>
            !Autorizado(r) ? Mensaje(401, "Sesión no válida.")
            : datos.Posiciones.FirstOrDefault(p => p.Codigo == codigo) is { } p ? Results.Ok(p)
            : Mensaje(404, $"La posición {codigo} no existe."));

        // An entry adds to the stock of each product, position and lot; an exit takes from it. The
        // whole movement is checked before any stock changes.
        IResult Mover(Movimiento m, HttpRequest r, int signo)
        {
            if (!Autorizado(r))
                return Mensaje(401, "Sesión no válida.");
            lock (stock)
            {
                var nuevo = new Dictionary<(string, string, string), int>(stock);
                foreach (var d in m.Detalles ?? [])
                {
                    var producto = datos.Productos.FirstOrDefault(p => p.Codigo == d.CodigoProducto);
                    if (producto is null)
                        return Mensaje(400, $"El producto {d.CodigoProducto} no existe.");
                    if (!datos.Posiciones.Any(p => p.Codigo == d.Posicion))
                        return Mensaje(400, $"La posición {d.Posicion} no existe.");
                    if (!int.TryParse(d.Cantidad, out var cantidad) || cantidad <= 0)
                        return Mensaje(400, $"La cantidad {d.Cantidad} no es válida.");
                    if (producto.UtilizaLote && string.IsNullOrEmpty(d.Lote))
                        return Mensaje(400, $"El producto {producto.Codigo} requiere lote.");
                    var clave = (producto.Codigo, d.Posicion!, d.Lote ?? "");
                    var saldo = nuevo.GetValueOrDefault(clave) + signo * cantidad;
                    if (saldo < 0)
                        return Mensaje(400, $"Stock insuficiente de {producto.Codigo} en {d.Posicion}.");
                    nuevo[clave] = saldo;
                }
                foreach (var (clave, saldo) in nuevo)
                    stock[clave] = saldo;
            }
            return Mensaje(201, signo > 0 ? "Entrada registrada." : "Salida registrada.");
        }

        app.MapPost("/api/mdt/entrada", (Movimiento m, HttpRequest r) => Mover(m, r, 1));
        app.MapPost("/api/mdt/salida", (Movimiento m, HttpRequest r) => Mover(m, r, -1));
        return app;
    }
}
