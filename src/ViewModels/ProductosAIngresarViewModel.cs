/*
 * Collects products for one stock movement and posts them as either an entry request or an exit
 * request. One instance acts as the screen model and holds the remito fields, the chosen movement
 * type and ListaProductos. Other instances of the same class act as the rows in that list and
 * carry each product's code, package type, lot, expiry, position, quantity and owner CUIT. When
 * the save command runs, the chosen type selects CargarDto or CargarDtoSalida. The resulting DTO
 * goes through the injected service, and the response status decides whether to move on or to show
 * the server message.
 */
using System.Globalization;
using System.Windows.Input;
using WMSMobile.Dtos;
using WMSMobile.Models;
using WMSMobile.ViewModels;
using WMSMobile.Services;
using System.Net;

namespace WMSMobile.ViewModels;
public class ProductosAIngresarViewModel : BaseViewModel
{
    #region Variables
    private ISPrinemexComunication _service;
    private string _codigo;
    private string _descripcion;
    private string _tipoDeBulto;
    private string _posicion;
    private string _utilizaLote;
    private string _lote;
    private string _posicionDescripcion;
    private string _loteVencimiento;
    private string _cantidad;
    private string _propietarioCuit;
    private string _remitoLetra;
    private string _remitoCentro;
    private string _remitoNumero;
    private string _selectedRadioButton;
    #endregion

    /// <summary>
    /// Used for row instances, where _service, ListaProductos and GrabarMovimientoButtonCommand all
    /// stay null and only the data properties carry meaning.
    /// </summary>
    public ProductosAIngresarViewModel()
    {
    }

    /// <summary>
    /// Builds the screen instance, which starts with an empty product list and binds the save
    /// button to GrabarMovimientoButtonCommand_Clicked.
    /// </summary>
    public ProductosAIngresarViewModel(ISPrinemexComunication service)
    {
        _service = service;
        ListaProductos = new List<ProductosAIngresarViewModel>();

        GrabarMovimientoButtonCommand = new Command(GrabarMovimientoButtonCommand_Clicked);
    }

    /// <summary>
    /// Declared async void so it fits the delegate that Command takes; the command parameter is
    /// ignored.
    /// </summary>
    private async void GrabarMovimientoButtonCommand_Clicked(object obj)
    {
        string msg = "";
        string tipomovimiento = SelectedRadioButton;
        // A null or empty selection stops here with an alert, and nothing is sent.
        if (string.IsNullOrEmpty(tipomovimiento))
        {
            msg = "Debe seleccionar un tipo de movimiento.";
            await Shell.Current.DisplayAlert("Error", msg, "OK");
        }
        else
        {
            HttpStatusCode code;
            // Only the exact text "1" selects an entry. Every other non-empty value, for example
            // "2", takes the exit branch.
            if (tipomovimiento == "1")
            {
                DtoMDTEntradaRequest dtoMDTEntradaRequest = CargarDto();
                // App.UserName and App.OperationId are read at the moment of the call and sent
                // along with the DTO.
                MDTEntradaResponse mDTEntradaResponse = await _service.PostMDTEntradaAsync(App.UserName, App.OperationId, dtoMDTEntradaRequest);
                
                msg = mDTEntradaResponse.Message;
                code = mDTEntradaResponse.StatusCode;
            }
            else
            {
                DtoMDTSalidaRequest dtoMDTSalidaRequest = CargarDtoSalida();
                MDTSalidaResponse mDTSalidaResponse = await _service.PostMDTSalidaAsync(App.UserName, App.OperationId, dtoMDTSalidaRequest);
                msg = mDTSalidaResponse.Message;
                code = mDTSalidaResponse.StatusCode;
            }


            // Only 201 Created counts as success; any other code, even 200 OK, shows the response
            // Message as an error.
            if (code == HttpStatusCode.Created)
            {
                await Shell.Current.DisplayAlert("Advertencia", "Proceso concluído.", "OK");
                // The top page is captured before GoToAsync because after navigation the last page
                // on the stack is the new one. Removing the captured page afterward keeps back
                // navigation from returning to this screen.
                var paginaActual = Shell.Current.Navigation.NavigationStack.LastOrDefault();
                await Shell.Current.GoToAsync("ProductoLeido", false);
                Shell.Current.Navigation.RemovePage(paginaActual);
            }

            else
            {
                await Shell.Current.DisplayAlert("Error", msg, "OK");
            }
        }
    }

    private DtoMDTEntradaRequest CargarDto()
    {
        DtoMDTEntradaRequest dto = new DtoMDTEntradaRequest();
        // The date is the device's local time when the request is built, formatted with the es-AR
        // culture's general pattern; the Fecha property is not used.
        DateTime fecha = DateTime.Now;

        CultureInfo provider = new CultureInfo("es-AR");

        dto.Fecha = fecha.ToString(provider);
        // The owner comes from the first row only, and First() throws InvalidOperationException
        // when ListaProductos is empty, so at least one row must exist before saving.
        dto.PropietarioCuit.Numero= ListaProductos.First().PropietarioCuit;
        dto.Comentario = "Entrada generada desde WMSMobile";
        dto.CuitTransportista.Numero = "";
        // The remito letter, centre and number come from this screen instance, not from the rows.
        dto.RemitoLetra = RemitoLetra;
        dto.RemitoCentro = RemitoCentro;
        dto.RemitoNumero = RemitoNumero;

        // Adds one detail per row in list order, with Serie always empty and every product given
        // the state "OK".
        foreach (var item in ListaProductos)
        {
            dto.Detalles.Add(new DtoMDTEntradaRequest.Producto()
            {
                CodigoProducto = item.Codigo,
                TipoBulto = item.TipoDeBulto,
                Lote = item.Lote,
                LoteVencimiento = item.LoteVencimiento,
                Serie = "",
                Posicion = item.Posicion,
                Cantidad = item.Cantidad,
                CodigoEstadoProducto = "OK"
            });
        }

        return dto;
    }

    /// <summary>
    /// Uses the same mapping as CargarDto and differs only in the request types and the Comentario
    /// text. Keeping both in step keeps entry and exit requests alike.
    /// </summary>
    private DtoMDTSalidaRequest CargarDtoSalida()
    {
        DtoMDTSalidaRequest dto = new DtoMDTSalidaRequest();
        DateTime fecha = DateTime.Now;

        CultureInfo provider = new CultureInfo("es-AR");

        dto.Fecha = fecha.ToString(provider);
        dto.PropietarioCuit.Numero = ListaProductos.First().PropietarioCuit;
        dto.Comentario = "Salida generada desde WMSMobile";
        dto.CuitTransportista.Numero = "";
        dto.RemitoLetra = RemitoLetra;
        dto.RemitoCentro = RemitoCentro;
        dto.RemitoNumero = RemitoNumero;

        foreach (var item in ListaProductos)
        {
            dto.Detalles.Add(new DtoMDTSalidaRequest.Producto()
            {
                CodigoProducto = item.Codigo,
                TipoBulto = item.TipoDeBulto,
                Lote = item.Lote,
                LoteVencimiento = item.LoteVencimiento,
                Serie = "",
                Posicion = item.Posicion,
                Cantidad = item.Cantidad,
                CodigoEstadoProducto = "OK"
            });
        }

        return dto;
    }
    #region Propiedades
    /// <summary>
    /// Holds the rows of the current movement, each a data-only ProductosAIngresarViewModel;
    /// assigning a new list raises no change notification.
    /// </summary>
    public IList<ProductosAIngresarViewModel> ListaProductos { get; set; }

    public ICommand GrabarMovimientoButtonCommand { get; }

    /// <summary>
    /// This and the data properties below store the value and raise PropertyChanged with their own
    /// name on every set, even when the value is unchanged.
    /// </summary>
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
    public string UtilizaLote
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
    public string Cantidad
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

    /// <summary>
    /// Has no backing field and raises no notification, unlike the properties around it.
    /// </summary>
    public string Fecha { get; internal set; }
    public string RemitoLetra 
    {
        get
        {
            return _remitoLetra;
        }
        set
        {
            _remitoLetra = value;
            OnPropertyChanged(nameof(RemitoLetra));
        }
    }
    public string RemitoCentro
    {
        get
        {
            return _remitoCentro;
        }
        set
        {
            _remitoCentro = value;
            OnPropertyChanged(nameof(RemitoCentro));
        }
    }
    public string RemitoNumero
    {
        get
        {
            return _remitoNumero;
        }
        set
        {
            _remitoNumero = value;
            OnPropertyChanged(nameof(RemitoNumero));
        }
    }

    /// <summary>
    /// Holds the movement type as text, which the save handler compares with "1" to choose an
    /// entry.
    /// </summary>
    public string SelectedRadioButton 
    {
        get
        {
            return _selectedRadioButton;
        }
        set
        {
            _selectedRadioButton = value;
            OnPropertyChanged(nameof(SelectedRadioButton));
        }
    }
    #endregion
}
