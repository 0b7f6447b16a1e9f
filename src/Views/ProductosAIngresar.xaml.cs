/*
 * Shows products handed to this page as a navigation parameter. The constructor creates the view
 * model and binds it. When the parameter is assigned, each incoming item is copied into the view
 * model's ListaProductos, which then feeds the collection view. Copying needs the view model, so
 * the constructor must run before the parameter is set.
 */
using WMSMobile.ViewModels;
using System.Collections.ObjectModel;
using WMSMobile.Services;

namespace WMSMobile.Views;

[QueryProperty(nameof(ProductosAgregados), "ProductosAgregados")]
public partial class ProductosAIngresar : ContentPage
{
	private ProductosAIngresarViewModel _viewModel;
    /// <summary>
    /// The property is write-only. Each assignment appends its items to the existing list and does
    /// not replace it.
    /// </summary>
    public ObservableCollection<ProductosAIngresarViewModel> ProductosAgregados
   {
        set
        {
           AgregarProducto(value); 
        }
    }

    void AgregarProducto(ObservableCollection<ProductosAIngresarViewModel> productosAgregados)
    {
        foreach (var item in productosAgregados)
        {
            // Each item is copied field by field into a new instance, so the list holds objects
            // separate from the caller's. PropietarioCuit is stored as its string form.
            _viewModel.ListaProductos.Add(new ProductosAIngresarViewModel 
            { 
                PropietarioCuit = item.PropietarioCuit.ToString(),
                Fecha = item.Fecha,
                RemitoLetra = item.RemitoLetra,
                RemitoCentro = item.RemitoCentro,
                RemitoNumero = item.RemitoNumero,
                Codigo = item.Codigo,
                Descripcion = item.Descripcion,
                Cantidad = item.Cantidad ,
                TipoDeBulto = item.TipoDeBulto,
                Posicion = item.Posicion,
                PosicionDescripcion = item.PosicionDescripcion,
                UtilizaLote = item.UtilizaLote,
                Lote = item.Lote,
                LoteVencimiento = item.LoteVencimiento
                
            });
        }
        // This assigns the same collection again on every call, and an empty input leaves the list
        // unchanged.
        ProductosCollectionView.ItemsSource = _viewModel.ListaProductos;
    }

    public ProductosAIngresar(ISPrinemexComunication service)
	{
		InitializeComponent();
        // AgregarProducto dereferences _viewModel, so this line must run before any navigation
        // parameter arrives.
        _viewModel = new ProductosAIngresarViewModel(service);
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

}
