/*
 * Holds one user's id, email, name parts and the Senha value, all settable and none checked.
 */
namespace APICalsarex.Contratos.V1
{
    public class UserResponse
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Senha { get; set; }
        public string Nome { get; set; }
        public string SobreNome { get; set; }
    }
}
