/*
 * One commission on a ChefWeb sale, listed in VendaChefWeb.Comissoes: an int type, an amount and
 * the Funcionario it belongs to.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class ComissoesChefWebVenda
    {
        public int Tipo { get; set; }
        public double Valor { get; set; }
        public Funcionario Funcionario { get; set; }
    }
}
