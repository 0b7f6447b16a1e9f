using Xunit;

namespace WMSMobile.Tests;

/// <summary>The checks and refusals that the jobs rest on.</summary>
[Collection("Phone")]
public class ErrorPathTests(WmsServerFixture server) : PhoneTest(server)
{
    [Fact]
    public void SignInShowsValidationRefusalAndConnectionAlerts()
    {
        var phone = StartPhone();

        // With both fields empty, the two validation messages arrive together in one alert.
        Assert.Contains("[Alerta] Error: Debe especificar un nombre de usuario. Debe especificar una contraseña.", phone.Run("tap Acceder"));
        Assert.Contains("[Alerta] Error: Usuario o contraseña incorrectos.", Run(phone, "type Usuario operador", "type Contraseña mala", "tap Acceder"));
        // The offline command stands for a lost connection, so the app alerts before any request
        // reaches the server.
        Assert.Contains("[Alerta] Error: ¡ Ups, algo salió mal ! Verificá tu conexión a internet.", Run(phone, "offline", "tap Acceder"));
        phone.Run("online");
        // This overrides the address StartPhone set. FreePort released its port at once, so
        // nothing listens there and the request cannot connect.
        Preferences.Set("UrlServicio", $"http://127.0.0.1:{FreePort()}/");
        var screen = Run(phone, "type Contraseña 1234", "tap Acceder");
        Assert.Contains("[Alerta] Error: No se pudo conectar con el servicio", screen);
        // A failed connection must leave the user on the sign-in page.
        Assert.DoesNotContain("Producto Leído", screen);
    }

    [Fact]
    public void UnknownProductAndPositionShowTheServiceMessage()
    {
        var phone = SignedIn();

        // An empty code after the trailing space is ignored rather than looked up.
        Assert.DoesNotContain("[Alerta]", phone.Run("enter Código leído "));
        Assert.Contains("[Alerta] Error: El producto NO-EXISTE no existe.", phone.Run("enter Código leído NO-EXISTE"));
        var screen = Run(phone, "enter Ingrese posición A-01-01", "enter Ingrese posición Z-99");
        Assert.Contains("[Alerta] Error: La posición Z-99 no existe.", screen);
        // The description from the earlier valid position A-01-01 must not still show after the
        // failed lookup of Z-99.
        Assert.DoesNotContain("Pasillo A", screen[screen.LastIndexOf("[Alerta]")..]);
    }

    [Fact]
    public void AddingChecksEveryField()
    {
        var phone = SignedIn();

        // With nothing filled in, all four checks are reported in one alert.
        Assert.Contains("[Alerta] Error: Debe leer un producto. Debe seleccionar un tipo de bulto. Debe ingresar una posición válida. Debe ingresar una cantidad mayor a cero.",
            phone.Run("tap AGREGAR A LA LISTA"));
        var screen = AddProduct(phone, "LECHE-500", "Lata", "A-01-01", 1);
        // LECHE-500 uses lots. With no lot, AddProduct sends "show" instead of typing one, so only
        // the lot check fails.
        Assert.Contains("[Alerta] Error: Debe ingresar un lote.", screen);
        Assert.DoesNotContain("Productos a ingresar", screen);
    }

    [Fact]
    public void MovementNeedsATypeAndAnExitNeedsStock()
    {
        var phone = SignedIn();
        // 999999 units is far more than any test enters at B-02-03, so the exit is always short on
        // the server.
        AddProduct(phone, "7790001000012", "Unidad", "B-02-03", 999999);

        Assert.Contains("[Alerta] Error: Debe seleccionar un tipo de movimiento.", phone.Run("tap GRABAR MOVIMIENTO"));
        var screen = Run(phone, "tap Salida", "tap GRABAR MOVIMIENTO");
        Assert.Contains("[Alerta] Error: Stock insuficiente de 7790001000012 en B-02-03.", screen);
        // The server refuses the whole movement before changing stock, and the phone keeps its
        // list on screen.
        Assert.Contains("== Productos a ingresar ==", screen[screen.LastIndexOf("[Alerta]")..]);
    }
}
