/*
 * Backs the page where products are read one by one before they are entered. A code, typed into
 * Lectura or passed in directly, is looked up through the service with the signed-in user and
 * operation id, and fills the product fields and the packaging-type picker. A position is looked
 * up separately and only its description counts as proof that it is valid. Adding runs
 * DatosValidos, appends a snapshot of the fields to a list this view model keeps for its whole
 * life, and navigates to ProductosAIngresar with that list.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using WMSMobile.Models;
using WMSMobile.Services;
using WMSMobile.Views;

namespace WMSMobile.ViewModels;
public class ProductosLeidosViewModel : BaseViewModel
{
    #region Variables
    /// <summary>
    /// Injected through the constructor; every lookup goes through it.
    /// </summary>
    private ISPrinemexComunication _service;
    /// <summary>
    /// Every product added so far; the whole list is handed to ProductosAIngresar each time.
    /// </summary>
    private ObservableCollection<ProductosAIngresarViewModel> _productosAgregados = new ObservableCollection<ProductosAIngresarViewModel>();
    /// <summary>
    /// Text of the code entry, read by CodigoLeidoCommand when it runs.
    /// </summary>
    private string _lectura;
    private string _scanResult;
    private string _codigo;
    private string _descripcion;
    private string _tipoDeBulto;
    private string _posicion;
    private string _posicionDescripcion;
    private bool _utilizaLote;
    private string _utilizaLoteTexto;
    private string _lote;
    private string _loteVencimiento;
    /// <summary>
    /// An int, so Cantidad.ToString() is what the added item gets; zero or less fails validation.
    /// </summary>
    private int _cantidad;
    private string _propietarioCuit;
    #endregion

    public ProductosLeidosViewModel(ISPrinemexComunication service)
    {
        _service = service;

        EscanearButtonCommand = new Command(EscanearButtonCommand_Clicked);
        // The lambda reads Lectura at execution time, so it looks up whatever the entry holds when
        // the command fires, not at construction.
        CodigoLeidoCommand = new Command(() => CodigoLeidoCommand_Completed(Lectura));
        PosicionCommand = new Command(PosicionCommand_Completed);
        AgregarAListaButtonCommand = new Command(AgregarAListaButtonCommand_Clicked);
    }

    /// <summary>
    /// Opens the scanner page using its type name as the route.
    /// </summary>
    private async void EscanearButtonCommand_Clicked()
    {
        await Shell.Current.GoToAsync(nameof(LecturaCodigoDeBarras));
    }

    /// <summary>
    /// Looks the code up and fills the product's fields; an empty code does nothing.
    /// </summary>
    public async void CodigoLeidoCommand_Completed(string codigo)
    {
        if (string.IsNullOrEmpty(codigo))
        {
            return;
        }

        // Shown before the lookup, so the code read stays visible even when the service refuses
        // it.
        ScanResult = codigo;
        ProductoResponse producto = await _service.GetProductoAsync(App.UserName, App.OperationId, codigo);
        // On a refusal the earlier product's fields are left as they were; only the alert tells
        // the user the new code was not taken.
        if (!string.IsNullOrEmpty(producto.Message))
        {
            await Shell.Current.DisplayAlert("Error", producto.Message, "OK");
            return;
        }

        // Only product fields change here; Posicion, Lote, LoteVencimiento and Cantidad keep what
        // was entered for the previous product.
        Codigo = producto.Codigo;
        Descripcion = producto.Descripcion;
        // Emptying the picker's list clears its choice, so a new product starts with no packaging type.
        TiposDeBulto.Clear();
        TipoDeBulto = string.Empty;
        producto.TiposDeBulto.ForEach(TiposDeBulto.Add);
        UtilizaLote = producto.UtilizaLote;
        // This text, not the bool, is what the added item receives as UtilizaLote.
        UtilizaLoteTexto = producto.UtilizaLote ? "Sí" : "No";
        PropietarioCuit = producto.PropietarioCuit;
    }

    private async void PosicionCommand_Completed()
    {
        // Cleared first, so an empty position or a refused lookup leaves no description, which
        // DatosValidos then reports as an invalid position.
        PosicionDescripcion = string.Empty;
        if (string.IsNullOrEmpty(Posicion))
        {
            return;
        }

        // Sent as typed; the service escapes it into the route.
        PosicionResponse posicion = await _service.GetPosicionAsync(App.UserName, App.OperationId, Posicion);
        if (!string.IsNullOrEmpty(posicion.Message))
        {
            await Shell.Current.DisplayAlert("Error", posicion.Message, "OK");
        }
        else
        {
            PosicionDescripcion = posicion.Descripcion;
        }
    }

    private async void AgregarAListaButtonCommand_Clicked()
    {
        // Must be read before ValidationErrors, because the getter is what rebuilds that text.
        if (!DatosValidos)
        {
            await Shell.Current.DisplayAlert("Error", ValidationErrors, "OK");
            return;
        }

        // The form is not cleared afterwards, so the next product starts with these position, lot
        // and quantity values.
        _productosAgregados.Add(new ProductosAIngresarViewModel
        {
            Codigo = Codigo,
            Descripcion = Descripcion,
            TipoDeBulto = TipoDeBulto,
            Posicion = Posicion,
            PosicionDescripcion = PosicionDescripcion,
            UtilizaLote = UtilizaLoteTexto,
            Lote = Lote,
            LoteVencimiento = LoteVencimiento,
            Cantidad = Cantidad.ToString(),
            PropietarioCuit = PropietarioCuit
        });

        // Shell hands single-use parameters over once, so going back here does not add them again.
        ShellNavigationQueryParameters queryParams = new ShellNavigationQueryParameters()
        {
            { "ProductosAgregados", _productosAgregados }
        };
        // The same collection is passed every time, so the receiving page gets every product added
        // so far, the new one last.
        await Shell.Current.GoToAsync(nameof(ProductosAIngresar), queryParams);
    }

    #region Propiedades
    public ICommand EscanearButtonCommand { get; }
    public ICommand CodigoLeidoCommand { get; }
    public ICommand PosicionCommand { get; }
    public ICommand AgregarAListaButtonCommand { get; }

    /// <summary>
    /// Stale until DatosValidos is read again.
    /// </summary>
    public string ValidationErrors { get; private set; }

    /// <summary>
    /// Reading this property rebuilds ValidationErrors with everything that is missing.
    /// </summary>
    public bool DatosValidos
    {
        get
        {
            // Each check below appends with a leading space; the final Trim removes the first one.
            ValidationErrors = string.Empty;

            if (string.IsNullOrEmpty(Codigo))
            {
                ValidationErrors += " Debe leer un producto.";
            }
            if (string.IsNullOrEmpty(TipoDeBulto))
            {
                ValidationErrors += " Debe seleccionar un tipo de bulto.";
            }
            // Checks the description rather than Posicion, so a position typed but not confirmed
            // by the service fails here.
            if (string.IsNullOrEmpty(PosicionDescripcion))
            {
                ValidationErrors += " Debe ingresar una posición válida.";
            }
            // A lot is required only for products whose lookup said they use one; LoteVencimiento
            // is never checked.
            if (UtilizaLote && string.IsNullOrEmpty(Lote))
            {
                ValidationErrors += " Debe ingresar un lote.";
            }
            // Catches negative quantities as well as zero.
            if (Cantidad <= 0)
            {
                ValidationErrors += " Debe ingresar una cantidad mayor a cero.";
            }

            // Example: only Cantidad is 0, so the text is " Debe ingresar una cantidad mayor a
            // cero.", trimmed to a non-empty message, and the result is false.
            ValidationErrors = ValidationErrors.Trim();
            return string.IsNullOrEmpty(ValidationErrors);
        }
    }

    /// <summary>
    /// Like the properties below, the setter raises PropertyChanged even when the value is
    /// unchanged.
    /// </summary>
    public string Lectura
    {
        get
        {
            return _lectura;
        }
        set
        {
            _lectura = value;
            OnPropertyChanged(nameof(Lectura));
        }
    }
    /// <summary>
    /// Display only; nothing else in this class reads it.
    /// </summary>
    public string ScanResult
    {
        get
        {
            return _scanResult;
        }
        set
        {
            _scanResult = value;
            OnPropertyChanged(nameof(ScanResult));
        }
    }
    public string Codigo
    {
        get
        {
            return _codigo;
        }
        set
        {
            _codigo = value;
            OnPropertyChanged(nameof(Codigo));
        }
    }
    public string Descripcion
    {
        get
        {
            return _descripcion;
        }
        set
        {
            _descripcion = value;
            OnPropertyChanged(nameof(Descripcion));
        }
    }
    /// <summary>
    /// The picker's items: one list for the page's lifetime, emptied and filled for each product read.
    /// </summary>
    public ObservableCollection<TiposDeBultos> TiposDeBulto { get; } = new ObservableCollection<TiposDeBultos>();
    /// <summary>
    /// Emptied by each new product read, so a packaging type must be chosen again for every
    /// product.
    /// </summary>
    public string TipoDeBulto
    {
        get
        {
            return _tipoDeBulto;
        }
        set
        {
            _tipoDeBulto = value;
            OnPropertyChanged(nameof(TipoDeBulto));
        }
    }
    public string Posicion
    {
        get
        {
            return _posicion;
        }
        set
        {
            _posicion = value;
            OnPropertyChanged(nameof(Posicion));
        }
    }
    /// <summary>
    /// Written only by the position lookup; DatosValidos relies on it being empty unless the
    /// service accepted the position.
    /// </summary>
    public string PosicionDescripcion
    {
        get
        {
            return _posicionDescripcion;
        }
        set
        {
            _posicionDescripcion = value;
            OnPropertyChanged(nameof(PosicionDescripcion));
        }
    }
    /// <summary>
    /// Drives the lot check in DatosValidos; set only from a product lookup.
    /// </summary>
    public bool UtilizaLote
    {
        get
        {
            return _utilizaLote;
        }
        set
        {
            _utilizaLote = value;
            OnPropertyChanged(nameof(UtilizaLote));
        }
    }
    public string UtilizaLoteTexto
    {
        get
        {
            return _utilizaLoteTexto;
        }
        set
        {
            _utilizaLoteTexto = value;
            OnPropertyChanged(nameof(UtilizaLoteTexto));
        }
    }
    public string Lote
    {
        get
        {
            return _lote;
        }
        set
        {
            _lote = value;
            OnPropertyChanged(nameof(Lote));
        }
    }
    public string LoteVencimiento
    {
        get
        {
            return _loteVencimiento;
        }
        set
        {
            _loteVencimiento = value;
            OnPropertyChanged(nameof(LoteVencimiento));
        }
    }
    public int Cantidad
    {
        get
        {
            return _cantidad;
        }
        set
        {
            _cantidad = value;
            OnPropertyChanged(nameof(Cantidad));
        }
    }
    /// <summary>
    /// Copied from the product answer and carried into the added item.
    /// </summary>
    public string PropietarioCuit
    {
        get
        {
            return _propietarioCuit;
        }
        set
        {
            _propietarioCuit = value;
            OnPropertyChanged(nameof(PropietarioCuit));
        }
    }
    #endregion
}
