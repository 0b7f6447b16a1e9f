using Microsoft.Maui.Networking;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;

namespace WMSMobile.ViewModels;
/// <summary>
/// Shared base for the page view models: tracks whether the device has internet access and exposes
/// a message describing the latest change. Each instance subscribes to the static Connectivity
/// event, so the handler keeps the instance reachable until it is unsubscribed.
/// </summary>
public class BaseViewModel : INotifyPropertyChanged
{
    #region Event : PropertyChanged
    /// <summary>
    /// Implementación de la interface INotifyPropertyChanged.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
    #endregion

    #region propiedades
    /// <summary>
    /// Obtiene o establece un valor que indica si la app no está conectada.
    /// </summary>
    public bool IsNotConnected { get; set; }



    /// <summary>
    /// Obtiene el mensaje sobre el estado de la conexión a internet.
    /// </summary>
    public string ConnectionMessage { get; private set; }
    #endregion

    #region Constructor
    /// <summary>
    /// Clase base para cada una de las páginas en Xaml.
    /// </summary>
    /// <remarks>
    /// Siempre debe dejar inicializadas las propiedades <see cref="ConnectionMessage"/> e <see cref="IsNotConnected"/>.
    /// </remarks>
    public BaseViewModel()
    {
        // Suscribo la función que me aviso cuando se cambia el estado de la conexión a internet
        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

        // Indico si no hay conexión a internet
        IsNotConnected = Connectivity.NetworkAccess != NetworkAccess.Internet;

        // Limpío
        ConnectionMessage = string.Empty;
    }

    /// <summary>
    /// Allows an object to try to free resources and perform other cleanup operations before it is reclaimed by garbage collection.
    /// </summary>
    ~BaseViewModel() => Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
    #endregion

    #region funciones publicas
    /// <summary>
    /// Contiene el código a realizar cuando ocurre el evento de cambio de conexión a internet.
    /// </summary>
    /// <param name="sender">Objeto que envió la petición.</param> 
    /// <param name="e">Argumentos del evento.</param>
    public void Connectivity_ConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        // Anything other than NetworkAccess.Internet, including ConstrainedInternet or Local,
        // counts as not connected.
        IsNotConnected = e.NetworkAccess != NetworkAccess.Internet;
        // IsNotConnected and ConnectionMessage are plain setters, so this handler raises no
        // PropertyChanged and bound views are not told of the change.
        if (IsNotConnected)
        {
            ConnectionMessage = "¡ Ups, algo salió mal ! Verificá tu conexión a internet.";
        }
        else
        {
            ConnectionMessage = "Conexión a internet reestablecida.";
        }
    }
    #endregion

    #region funciones protegidas
    /// <summary>
    /// Se genera cuando ocurre cambiar el valor de alguna de las propiedades.
    /// </summary>
    /// <param name="propertyName">Propiedad que cambió el valor.</param>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = "")
    {
        // A null propertyName, or the empty default, tells listeners that every property may have
        // changed.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion
}
