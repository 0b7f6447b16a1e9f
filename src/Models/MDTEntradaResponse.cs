/*
 * Answer to posting an entry: only the inherited Message and StatusCode.
 */
namespace WMSMobile.Models;

public class MDTEntradaResponse : RespuestaServicio
{
}
