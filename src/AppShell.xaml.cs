/*
 * Builds the shell and registers three page types under their class names, so navigation by name
 * can construct them.
 */
using WMSMobile.Views;

namespace WMSMobile;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();

        Routing.RegisterRoute(nameof(ProductoLeido), typeof(ProductoLeido));
        Routing.RegisterRoute(nameof(LecturaCodigoDeBarras), typeof(LecturaCodigoDeBarras));
        Routing.RegisterRoute(nameof(ProductosAIngresar), typeof(ProductosAIngresar));
    }
}
