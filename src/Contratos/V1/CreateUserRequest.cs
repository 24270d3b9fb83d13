/*
 * Request body carrying the Email, Senha, Nome and SobreNome used to create a user.
 */
namespace APICalsarex.Contratos.V1
{
    public class CreateUserRequest
    {
        public string Email { get; set; }
        public string Senha { get; set; }
        public string Nome { get; set; }
        public string SobreNome { get; set; }
       
        public CreateUserRequest() { }
    }
}
