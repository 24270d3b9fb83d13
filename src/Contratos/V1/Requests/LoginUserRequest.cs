/*
 * Login body that accepts several credential shapes: Email and Senha, UserID and AccessKey,
 * RefreshToken with GrantType, or lower-case username and password.
 */
namespace APICalsarex.Contratos.V1.Requests
{
    public class LoginUserRequest
    {
        public string Email { get; set; }
        public string Senha { get; set; }
        public string UserID { get; set; }
        public string AccessKey { get; set; }
        public string RefreshToken { get; set; }
        public string GrantType { get; set; }
        public string username { get; set; }
        public string password { get; set; }

    }
}
