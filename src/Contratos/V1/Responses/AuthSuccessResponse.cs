/*
 * Success reply that carries only the issued Token string.
 */
namespace APICalsarex.Contratos.V1.Responses
{
    public class AuthSuccessResponse
    {
        public string Token { get; set; }
    }


}
