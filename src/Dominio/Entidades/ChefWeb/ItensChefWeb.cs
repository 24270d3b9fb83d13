/*
 * One line item of a ChefWeb sale, held in VendaChefWeb.Itens. It has a status, a string quantity,
 * unit, discount, surcharge and total amounts, fiscal codes, and nested ICMS, PIS, COFINS and
 * product records.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class ItensChefWeb
    {
        public int Status { get; set; }
        public string quantidade { get; set; }
        public double ValorUnitario { get; set; }
        public double ValorDesconto { get; set; }
        public double ValorAcrescimo { get; set; }
        public double ValorTotal { get; set; }
        public string Cfop { get; set; }
        public string Cst { get; set; }
        public string Csosn { get; set; }
        public string CEST { get; set; }
        public string Tributo { get; set; }
        public IcmsChefWeb Icms { get; set; }
        /// <summary>
        /// Holds the COFINS record despite its name; MappingProfile maps CofinsChefWebResponse to
        /// this type.
        /// </summary>
        public CofinsChefWeb PCofinsis { get; set; }
        public PisChefWeb Pis { get; set; }
        public ProdutoChefWeb produto { get; set; }
    }
}
