namespace WMSMobile.ViewModels;

/// <summary>
/// A packaging type of the product read; the picker shows its Descripcion.
/// </summary>
public class TiposDeBultos
{
    public string Descripcion { get; set; }
}
