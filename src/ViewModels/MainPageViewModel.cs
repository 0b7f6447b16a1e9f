/*
 * Backs a login form by holding the user name and password, keeping the name and the remember-me
 * choice in Preferences, and checking that both fields are filled before use.
 */
using static System.Net.WebRequestMethods;

namespace WMSMobile.ViewModels;
public class MainPageViewModel : BaseViewModel
{
    #region variables
    /// <summary>
    /// Read once when the instance is created, so a name stored earlier with RememberMe on appears
    /// in every new instance.
    /// </summary>
    private string username = Preferences.Get("UserName", string.Empty);
    #endregion



    public MainPageViewModel()
    {
    }

    #region propiedades
    public string ValidationErrors { get; private set; }
    public string Password { get; set; }

    /// <summary>
    /// The name is written to Preferences only while RememberMe is stored as true; otherwise it
    /// stays only in this instance.
    /// </summary>
    public string UserName
    {
        get
        {
            return username;
        }
        set
        {
            username = value;

            // Si el chkbox esta Chequeado, entonces almacenamos el nombre de usuario
            if (RememberMe)
            {
                Preferences.Set("UserName", value);
            }

            OnPropertyChanged(nameof(RememberMe));
        }
    }

    public bool RememberMe
    {
        get
        {
            // Not cached: every read goes to Preferences and returns false when the key has never
            // been set.
            return Preferences.Get("RememberMe", false);
        }
        set
        {
            Preferences.Set("RememberMe", value);

            // Si el chkbox nuevo es False, entonces seteamos el campo a String.Empty
            if (value == false)
            {
                // Turning the option off erases the stored name, but the in-memory UserName keeps
                // its value.
                Preferences.Set("UserName", string.Empty);
            }
            else
            {
                // Si el chkbox nuevo es True, entonces guardamos el nombre de usuario
                if (string.IsNullOrEmpty(UserName) == false)
                {
                    // Turning it on stores the name typed so far, so the order in which the user
                    // fills the name and ticks the box does not matter.
                    Preferences.Set("UserName", UserName);
                }
            }

            OnPropertyChanged(nameof(RememberMe));
        }
    }

    /// <summary>
    /// Each read rebuilds ValidationErrors and returns true only when no message was added. With
    /// both fields empty, it holds both messages joined by a space. With only the password empty,
    /// the text starts with a space. ValidationErrors itself raises no PropertyChanged.
    /// </summary>
    public bool DatosValidos
    {
        get
        {
            ValidationErrors = string.Empty;

            if (string.IsNullOrEmpty(UserName))
            {
                ValidationErrors = "Debe especificar un nombre de usuario.";
            }
            if (string.IsNullOrEmpty(Password))
            {
                ValidationErrors += " Debe especificar una contraseña.";
            }
            
            return string.IsNullOrEmpty(ValidationErrors);
        }
    }
    #endregion
}
