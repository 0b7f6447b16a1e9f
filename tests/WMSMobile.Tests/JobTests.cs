using Xunit;

namespace WMSMobile.Tests;

/// <summary>One test a job of the app, driven on the stand-in phone as a user does.</summary>
[Collection("Phone")]
public class JobTests(WmsServerFixture server) : PhoneTest(server)
{
    [Fact]
    public async Task SignInStoresTheSessionAndOpensProductoLeido()
    {
        var screen = Run(StartPhone(), "type Usuario operador", "type Contraseña 1234", "tap Acceder");

        Assert.Contains("== Producto Leído ==", screen);
        Assert.DoesNotContain("[Alerta]", screen);
        // The password is what goes to secure storage under "token". The session values live on
        // App.
        Assert.Equal("1234", await SecureStorage.GetAsync("token"));
        Assert.Equal(("operador", "1234"), (App.UserName, App.Password));
        Assert.False(string.IsNullOrEmpty(App.OperationId));
    }

    [Fact]
    public void RememberMeKeepsUserAndPasswordAcrossARestart()
    {
        var first = StartPhone();
        Run(first, "toggle", "type Usuario operador", "type Contraseña 1234", "tap Acceder");
        // Disposing ends the first run. The second phone reuses the same data folder, so it sees
        // what the first one saved.
        first.Dispose();

        var screen = StartPhone().Run("show");

        Assert.Contains("[Usuario: operador]", screen);
        // The saved password is restored but shown masked.
        Assert.Contains("[Contraseña: ****]", screen);
        Assert.Contains("Interruptor: sí", screen);
    }

    [Fact]
    public void ScannedCodeReturnsToProductoLeidoAndIsLookedUp()
    {
        var phone = SignedIn();
        // ESCANEAR opens the camera page. The scan command then hands it a code as a detected
        // barcode.
        Assert.Contains("[Cámara: buscando código]", phone.Run("tap ESCANEAR"));

        var screen = phone.Run("scan LECHE-500");

        Assert.Contains("== Producto Leído ==", screen);
        Assert.Contains("Descripción: Leche en polvo 500 g", screen);

        // Back from the list with no new scan, the page starts empty.
        AddProduct(phone, "LECHE-500", "Lata", "B-02-03", 2, "L-1");
        // Going back from the list without a new scan brings up an empty code field and no
        // product.
        var returned = phone.Run("back");
        Assert.Contains("[Código leído...: ]", returned);
        Assert.DoesNotContain("Descripción: Leche", returned);
    }

    [Fact]
    public void TypedCodeShowsTheProduct()
    {
        var phone = SignedIn();

        var screen = phone.Run("enter Código leído LECHE-500");

        Assert.Contains("Código: LECHE-500", screen);
        Assert.Contains("Descripción: Leche en polvo 500 g", screen);
        Assert.Contains("Utiliza lote: Sí", screen);
        // The package types shown for picking come from the product the service returned.
        Assert.Contains("{Tipo de bulto... Pack x 6}", phone.Run("pick Tipo de bulto Pack x 6"));
    }

    [Fact]
    public void PositionShowsItsDescription()
    {
        var screen = SignedIn().Run("enter Ingrese posición B-02-03");

        Assert.Contains("Posición: Pasillo B, módulo 2, nivel 3", screen);
    }

    [Fact]
    public void AddingListsEveryProductAddedSoFar()
    {
        var phone = SignedIn();
        AddProduct(phone, "7790001000012", "Caja x 10", "A-01-01", 5);
        // Going back keeps the list, so the second AddProduct appends to it instead of starting
        // over.
        phone.Run("back");

        var screen = AddProduct(phone, "LECHE-500", "Lata", "B-02-03", 3, "L-77");

        // Only the last rendering of the list is checked, since earlier screens also contain it.
        var list = screen[screen.LastIndexOf("== Productos a ingresar ==")..];
        Assert.Contains("Producto: Yerba mate 1 kg", list);
        Assert.Contains("Producto: Leche en polvo 500 g", list);
        Assert.Contains("Lote: L-77", list);
        // Splitting on "Producto: Yerba" yields exactly two parts only if the first product
        // appears once, so adding a second item must not duplicate it.
        Assert.Single(list.Split("Producto: Yerba").Skip(1));
    }

    [Fact]
    public void EntryIsRecorded()
    {
        var phone = SignedIn();
        AddProduct(phone, "7790001000012", "Unidad", "A-01-01", 2);

        // Letra, Centro and Número are typed here. ExitTakesFromWhatWasEntered records an entry
        // without them.
        var screen = Run(phone, "tap Entrada", "type Letra R", "type Centro 0001", "type Número 42", "tap GRABAR MOVIMIENTO");

        Assert.Contains("[Alerta] Advertencia: Proceso concluído. [OK]", screen);
        // After the confirmation the app goes back to Producto Leído for the next movement.
        Assert.Contains("== Producto Leído ==", screen[screen.IndexOf("Proceso concluído")..]);
    }

    [Fact]
    public void ExitTakesFromWhatWasEntered()
    {
        var phone = SignedIn();
        // The lot EXIT-1 appears in no other test. Its balance on the shared server is therefore 0
        // before the entry.
        AddProduct(phone, "LECHE-500", "Lata", "A-01-01", 4, "EXIT-1");
        Run(phone, "tap Entrada", "tap GRABAR MOVIMIENTO");
        // The same line is added again because the recorded entry left the app back on Producto
        // Leído.
        AddProduct(phone, "LECHE-500", "Lata", "A-01-01", 4, "EXIT-1");

        var screen = Run(phone, "tap Salida", "tap GRABAR MOVIMIENTO");

        Assert.Contains("[Alerta] Advertencia: Proceso concluído. [OK]", screen);
        // The balance went 0 → 4 → 0, so taking 1 more would leave −1, and the server refuses it.
        AddProduct(phone, "LECHE-500", "Lata", "A-01-01", 1, "EXIT-1");
        Assert.Contains("Stock insuficiente", Run(phone, "tap Salida", "tap GRABAR MOVIMIENTO"));
    }
}
