/*
 * Credentials sent as the JSON body of IAPIChefWeb.Auth, which answers with an
 * AuthResponseLoginChefWeb.
 */
namespace APICalsarex.Contratos.V1.ChefWebRequests
{
    public class UsuarioChefWeb
    {
        public string NumeroSerialLoja { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public string Chave { get; set; }
    }
}
