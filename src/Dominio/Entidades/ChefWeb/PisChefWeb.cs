/*
 * PIS data for a sale item, held in ItensChefWeb.Pis; the rate and CST are strings, the base and
 * amount doubles.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class PisChefWeb
    {
        public string Aliquota { get; set; }
        public string Cst { get; set; }
        public double BaseCalculo { get; set; }
        public double Valor { get; set; }
    }
}
