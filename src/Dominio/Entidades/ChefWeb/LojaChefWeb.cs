/*
 * ChefWeb store data (code, name, CNPJ and state registration) referenced by VendaChefWeb.Loja.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class LojaChefWeb
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string CNPJ { get; set; }
        public string InscricaoEstadual { get; set; }
    }
}
