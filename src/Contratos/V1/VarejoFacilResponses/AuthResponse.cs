/*
 * Pairs an accessToken and a refreshToken string; either is null until set.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class AuthResponse
    {
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
    }
}
