/*
 * Register operator data (code, name and CPF) referenced from CaixaChefWebVenda.Operador.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class OperadorChefWeb
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Cpf { get; set; }
    }
}
