using CommunityToolkit.Maui.Core.Extensions;
using System;
using WMSMobile.ViewModels;
using WMSMobile.Services;

namespace WMSMobile.Views;

[QueryProperty(nameof(ScanResult), nameof(ScanResult))]
public partial class ProductoLeido : ContentPage
{
    ProductosLeidosViewModel _viewModel;
    string _scanResult;
    /// <summary>
    /// Shell navigation sets this before OnAppearing reads it.
    /// </summary>
    public string ScanResult { set => _scanResult = value; }
    public ProductoLeido(ISPrinemexComunication service)
	{
		InitializeComponent();
        _viewModel = new ProductosLeidosViewModel(service);
        BindingContext = _viewModel;        
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        LimpiarPropiedades();
        txtCodigoLeido.Focus();
        // The text is set only after the fields are cleared, because clearing Lectura would
        // otherwise wipe the scanned code through its binding to this entry. A scan result is used once.
        txtCodigoLeido.Text = _scanResult;
        _scanResult = null;
        // This runs the lookup on every appearance. When no scan result was passed, it gets an
        // empty or null code.
        _viewModel.CodigoLeidoCommand_Completed(txtCodigoLeido.Text);
    }

    void LimpiarPropiedades()
    {
        _viewModel.Lectura = "";
        _viewModel.Codigo = "";
        _viewModel.Descripcion = "";
        _viewModel.Posicion = "";
        _viewModel.PosicionDescripcion = "";
        _viewModel.UtilizaLoteTexto = "";
        _viewModel.Lote = "";
        _viewModel.LoteVencimiento = "";
        _viewModel.Cantidad = 0;
    }

    private void TBPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // This is null when the picker has no selection, and then the current TipoDeBulto is kept.
        var tipoDeBulto = TBPicker.SelectedItem as TiposDeBultos;
        if (tipoDeBulto != null)
        {
            _viewModel.TipoDeBulto = tipoDeBulto.Descripcion;
        }
    }
}
