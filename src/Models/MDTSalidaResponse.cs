/*
 * Answer to posting an exit: only the inherited Message and StatusCode.
 */
namespace WMSMobile.Models;

public class MDTSalidaResponse : RespuestaServicio
{
}
