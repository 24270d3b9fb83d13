/*
 * One line of a VarejoFacil sale. It holds the product and auxiliary code, the sales, authorizing,
 * pre-sale and production employees, and quantity, unit, surcharge, discount and total values. It
 * also holds cost prices, tax rates and codes such as CST, CSOSN, NCM and CFOP, plus FECOP and
 * ICMS relief values.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class ItemVenda
    {
        /// <summary>
        /// Int key; ItemVendaId near the end is a second int identifier.
        /// </summary>
        public int id { get; set; }
        public int produtoId { get; set; }
        public string codigoAuxiliarId { get; set; }
        public int funcionarioVendedorId { get; set; }
        public int funcionarioAutorizadorId { get; set; }
        /// <summary>
        /// Pre-sale and production employee ids are strings, unlike the int seller and authorizer
        /// ids above.
        /// </summary>
        public string funcionarioCaptacaoPrevendaId { get; set; }
        public string funcionarioProducaoId { get; set; }
        /// <summary>
        /// Quantity and the values after it are stored as sent; nothing here recomputes valorTotal
        /// from quantity, unit value, surcharge and discount.
        /// </summary>
        public double quantidadeVenda { get; set; }
        public double valorUnidade { get; set; }
        public double valorAcrescimo { get; set; }
        public double valorDesconto { get; set; }
        public double valorTotal { get; set; }
        public double precoVenda { get; set; }
        public double valorServico { get; set; }
        public double fatorBonificacao { get; set; }
        public double precoCusto { get; set; }
        public double precoCustoMedio { get; set; }
        public double precoCustoFiscal { get; set; }
        /// <summary>
        /// Tax rate and reduction for the line, alongside the tributacao and tributacaoSimbologia
        /// strings below.
        /// </summary>
        public double tributacaoAliquota { get; set; }
        public double tributacaoValorReducao { get; set; }
        public double valorDoDescontoMegaCaixa { get; set; }
        public double aliquotaPIS { get; set; }
        public double aliquotaCOFINS { get; set; }
        /// <summary>
        /// Two bool flags, false on a new instance.
        /// </summary>
        public bool taxaEntrega { get; set; }
        public bool participouPromocaoDesconto { get; set; }
        public string tipoBonificacao { get; set; }
        public string tipo { get; set; }
        public string serieProduto { get; set; }
        public string tributacao { get; set; }
        public string tributacaoSimbologia { get; set; }
        public string tipoPreco { get; set; }
        public string tipoDeDescontoAplicado { get; set; }
        public string csosn { get; set; }
        public string cstPIS { get; set; }
        public string cstCOFINS { get; set; }
        public string natureza { get; set; }
        public string ncm { get; set; }
        public string ncmExcecao { get; set; }
        public string tabelaA { get; set; }
        public string tabelaB { get; set; }
        public string cfop { get; set; }
        public int setorDeProducaoId { get; set; }
        /// <summary>
        /// FECOP amount and rate as doubles, next to ICMS relief further down.
        /// </summary>
        public double valorFecop { get; set; }
        public double tributacaoAliquotaFecop { get; set; }
        public int localVendaId { get; set; }
        public double valorICMSDesonerado { get; set; }
        public int ItemVendaId { get; set; }
        /// <summary>
        /// Links the line to its sale only through this string, with no navigation property.
        /// </summary>
        public string idVarejoFacilVenda { get; set; }
    }
}
