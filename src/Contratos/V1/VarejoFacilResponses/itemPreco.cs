/*
 * Pairs a lojaId and a long produtoId with three tiers of precoVenda, precoOferta and margemPreco
 * doubles. Only tiers 2 and 3 carry a quantidadeMinima field. No member derives one value from
 * another, so margins are not recomputed when a price changes.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class itemPreco
    {
        public string id { get; set; }

        /// <summary>
        /// idEXterno is spelled with a capital X and must be referenced exactly so.
        /// </summary>
        public string idEXterno { get; set; }

        public int lojaId { get; set; }

        public long produtoId { get; set; }

        public double precoVenda1 { get; set; }

        public double precoOferta1 { get; set; }

        public double margemPreco1 { get; set; }

        public double precoVenda2 { get; set; }

        public double precoOferta2 { get; set; }

        public double margemPreco2 { get; set; }

        public double quantidadeMinimaPreco2 { get; set; }

        public double precoVenda3 { get; set; }

        public double precoOferta3 { get; set; }

        public double margemPreco3 { get; set; }

        public double quantidadeMinimaPreco3 { get; set; }

        public double descontoMaximo { get; set; }

        public bool permiteDesconto { get; set; }

        public double custoProduto { get; set; }

        public double precoMedioDeReposicao { get; set; }

        public double precoFiscalDeReposicao { get; set; }

        public string incentivoEmZonaFranca { get; set; }
    }
}
