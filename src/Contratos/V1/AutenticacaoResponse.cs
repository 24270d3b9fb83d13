/*
 * Holds an authentication outcome: a flag, two token strings, a message and two timestamps.
 */
namespace APICalsarex.Contratos.V1
{
    public class AutenticacaoResponse
    {
        public bool Authenticated { get; set; }
        /// <summary>
        /// Stored as text, so no date format is enforced.
        /// </summary>
        public string Created { get; set; }
        public string Expiration { get; set; }
        public string AccessToken { get; set; }
        public string Message { get; set; }
        public string RefreshToken { get; set; }
    }
}
