using System.Net;

namespace WMSMobile.Models;

/// <summary>
/// What every call to the WMS service answers: a non-empty Message means the call was refused or the
/// service could not be reached.
/// </summary>
public class RespuestaServicio
{
    public string Message { get; set; }
    public HttpStatusCode StatusCode { get; set; }
}
