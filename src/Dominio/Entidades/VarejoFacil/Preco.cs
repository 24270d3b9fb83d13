/*
 * Prices for one product in one store, tied to a subscriber. There are three tiers of sale price,
 * offer price and margin, with minimum quantities for tiers 2 and 3. It also has a discount cap
 * and flag, the product cost, and average and fiscal replacement prices.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Preco
    {
        public string id { get; set; }
        public string idEXterno { get; set; }
        public int lojaId { get; set; }
        /// <summary>
        /// A long, like Custo.produtoId, and wider than the int product ids elsewhere.
        /// </summary>
        public long produtoId { get; set; }
        public double precoVenda1 { get; set; }
        public double precoOferta1 { get; set; }
        public double margemPreco1 { get; set; }
        public double precoVenda2 { get; set; }
        public double precoOferta2 { get; set; }
        public double margemPreco2 { get; set; }
        /// <summary>
        /// Only tiers 2 and 3 have a minimum quantity; tier 1 has none.
        /// </summary>
        public double quantidadeMinimaPreco2 { get; set; }
        public double precoVenda3 { get; set; }
        public double precoOferta3 { get; set; }
        public double margemPreco3 { get; set; }
        public double quantidadeMinimaPreco3 { get; set; }
        public double descontoMaximo { get; set; }
        /// <summary>
        /// Flag beside descontoMaximo above; both are stored as sent, and nothing here checks them
        /// against each other.
        /// </summary>
        public bool permiteDesconto { get; set; }
        public double custoProduto { get; set; }
        public double precoMedioDeReposicao { get; set; }
        public double precoFiscalDeReposicao { get; set; }
        public string incentivoEmZonaFranca { get; set; }
        public string idVarejoFacil { get; set; }
        public Assinante assinante { get; set; }
    }
}
