/*
 * Sign-in answer carrying the operation id that later calls must send.
 */
namespace WMSMobile.Models;

public class UserInfoResponse : RespuestaServicio
{
    public string OperationId { get; set; }
}
