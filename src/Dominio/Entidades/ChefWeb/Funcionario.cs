/*
 * Employee data (code, name and CPF) that ComissoesChefWebVenda points to.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class Funcionario
    {
        public int codigo { get; set; }
        public string Nome { get; set; }
        public string Cpf { get; set; }
    }
}
