/*
 * Turns each service call into one HTTP request to the address in the UrlServicio preference. The
 * public methods only pick the verb, route, user headers and body, and EnviarAsync does the rest.
 * EnviarAsync sends through one shared HttpClient, reads the JSON reply into the answer type and
 * copies the HTTP status onto it. A failed connection comes back as a Message rather than as an
 * exception.
 */
using System.Net.Http.Json;
using WMSMobile.Dtos;
using WMSMobile.Models;

namespace WMSMobile.Services;

public class SPrinemexComunication : ISPrinemexComunication
{
    #region Variables
    /// <summary>
    /// The service address is the preference "UrlServicio", read on every call.
    /// </summary>
    private const string UrlServicioPredeterminada = "http://localhost:5080/";
    private readonly HttpClient _httpClient = new HttpClient();
    #endregion

    public Task<UserInfoResponse> GetUserInfoAsync(string userName, string password) =>
        EnviarAsync<UserInfoResponse>(HttpMethod.Post, "api/login", null, null, new { usuario = userName, password });

    public Task<ProductoResponse> GetProductoAsync(string userName, string operationId, string codigo) =>
        EnviarAsync<ProductoResponse>(HttpMethod.Get, $"api/productos/{Uri.EscapeDataString(codigo)}", userName, operationId);

    public Task<PosicionResponse> GetPosicionAsync(string userName, string operationId, string posicion) =>
        EnviarAsync<PosicionResponse>(HttpMethod.Get, $"api/posiciones/{Uri.EscapeDataString(posicion)}", userName, operationId);

    public Task<MDTEntradaResponse> PostMDTEntradaAsync(string userName, string operationId, DtoMDTEntradaRequest dtoMDTEntradaRequest) =>
        EnviarAsync<MDTEntradaResponse>(HttpMethod.Post, "api/mdt/entrada", userName, operationId, dtoMDTEntradaRequest);

    public Task<MDTSalidaResponse> PostMDTSalidaAsync(string userName, string operationId, DtoMDTSalidaRequest dtoMDTSalidaRequest) =>
        EnviarAsync<MDTSalidaResponse>(HttpMethod.Post, "api/mdt/salida", userName, operationId, dtoMDTSalidaRequest);

    private async Task<T> EnviarAsync<T>(HttpMethod method, string ruta, string userName, string operationId, object body = null)
        where T : RespuestaServicio, new()
    {
        var url = new Uri(new Uri(Preferences.Get("UrlServicio", UrlServicioPredeterminada)), ruta);
        using var request = new HttpRequestMessage(method, url);
        // Sign-in passes a null user, so it goes without the Usuario and OperationId headers that
        // the other calls carry.
        if (userName != null)
        {
            request.Headers.Add("Usuario", userName);
            request.Headers.Add("OperationId", operationId);
        }
        if (body != null)
        {
            // Serialized by its runtime type, so the whole entry or exit DTO is written rather
            // than a bare object.
            request.Content = JsonContent.Create(body, body.GetType());
        }

        try
        {
            using var response = await _httpClient.SendAsync(request);
            // SendAsync does not throw on error statuses, so a refusal's JSON is read like any
            // other reply; a JSON null still yields an answer to stamp.
            var respuesta = await response.Content.ReadFromJsonAsync<T>() ?? new T();
            respuesta.StatusCode = response.StatusCode;
            return respuesta;
        }
        catch (HttpRequestException ex)
        {
            // StatusCode stays at its default of 0 here, so a caller can tell this case only by
            // Message.
            return new T { Message = $"No se pudo conectar con el servicio: {ex.Message}" };
        }
    }
}
