/*
 * Answer to a product lookup: its data, lot use, owner and packaging types.
 */
using WMSMobile.ViewModels;

namespace WMSMobile.Models;

public class ProductoResponse : RespuestaServicio
{
    public string Codigo { get; set; }
    public string Descripcion { get; set; }
    public bool UtilizaLote { get; set; }
    public string PropietarioCuit { get; set; }
    /// <summary>
    /// Starts empty, so an answer that leaves this field out gives no packaging types.
    /// </summary>
    public List<TiposDeBultos> TiposDeBulto { get; set; } = new List<TiposDeBultos>();
}
