/*
 * ICMS data for a ChefWeb item: a string rate, with the base and amount as doubles.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class IcmsChefWeb
    {
        public string Aliquota { get; set; }
        public double BaseCalculo { get; set; }
        public double Valor { get; set; }
    }
}
