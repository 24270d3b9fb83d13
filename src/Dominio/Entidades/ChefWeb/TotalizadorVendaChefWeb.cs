/*
 * Sale totals from ChefWeb, held in VendaChefWeb.TotalizadorVenda. They cover the subtotal, fiscal
 * and system discounts, surcharge, service and delivery fee, final total and change, and the base
 * and amount for ICMS, PIS and COFINS. Values are stored as given, and nothing here checks that
 * the total matches its parts.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class TotalizadorVendaChefWeb
    {
        public double ValorSubTotal { get; set; }
        public double ValorTotalDescontoFiscal { get; set; }
        public double ValorTotalDescontoSistema { get; set; }
        public double ValorTotalAcrescimo { get; set; }
        public double ValorTotalServico { get; set; }
        public double ValorTotalTaxaEntrega { get; set; }
        public double ValorTotal { get; set; }
        public double ValorTroco { get; set; }
        public double ValorTotalBaseCalculoICMS { get; set; }
        public double ValorTotalICMS { get; set; }
        public double ValorTotalBaseCalculoPIS { get; set; }
        public double ValorTotalPIS { get; set; }
        public double ValorTotalBaseCalculoCOFINS { get; set; }
        public double ValorTotalCOFINS { get; set; }
    }
}
