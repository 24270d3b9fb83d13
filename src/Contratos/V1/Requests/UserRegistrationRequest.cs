/*
 * Registration body with the same Email and Senha shape as UpdateUserRequest.
 */
namespace APICalsarex.Contratos.V1.Requests
{
    public class UserRegistrationRequest
    {
        public string Email { get; set; }

        public string Senha { get; set; }
    }
}
