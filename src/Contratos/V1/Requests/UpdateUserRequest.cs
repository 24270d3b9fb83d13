/*
 * Body for updating a user, holding a new Email and Senha.
 */
namespace APICalsarex.Contratos.V1.Requests
{
    public class UpdateUserRequest
    {
        public string Email { get; set; }

        public string Senha { get; set; }
    }
}
