/*
 * Answer to a position lookup: its code and description, besides Message.
 */
namespace WMSMobile.Models;

public class PosicionResponse : RespuestaServicio
{
    public string Codigo { get; set; }
    public string Descripcion { get; set; }
}
