using WMSMobile.Dtos;
using WMSMobile.Models;

namespace WMSMobile.Services;

/// <summary>
/// The WMS web service. After sign-in every call names the user and the operation id the sign-in gave.
/// A refusal, or a service that can't be reached, comes back in Message, not as an exception.
/// </summary>
public interface ISPrinemexComunication
{
    Task<UserInfoResponse> GetUserInfoAsync(string userName, string password);
    Task<ProductoResponse> GetProductoAsync(string userName, string operationId, string codigo);
    Task<PosicionResponse> GetPosicionAsync(string userName, string operationId, string posicion);
    Task<MDTEntradaResponse> PostMDTEntradaAsync(string userName, string operationId, DtoMDTEntradaRequest dtoMDTEntradaRequest);
    Task<MDTSalidaResponse> PostMDTSalidaAsync(string userName, string operationId, DtoMDTSalidaRequest dtoMDTSalidaRequest);
}
