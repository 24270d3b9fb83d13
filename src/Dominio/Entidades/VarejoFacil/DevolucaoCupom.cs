/*
 * Returned coupon line, tied to a subscriber. It records the product, seller, item counts, serial
 * number, unit value, surcharge and discount percentages, total returned, and a return-reason id.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class DevolucaoCupom
    {
        public string id { get; set; }
        public int produtoId { get; set; }
        public double vendedorId { get; set; }
        public double quantidadeDeItensNoCupom { get; set; }
        public string quantidadeDeItensDevolvidos { get; set; }
        public double numeroDeSerie { get; set; }
        public double valorUnitario { get; set; }
        public double percentualDeAcrescimo { get; set; }
        public double percentualDeDesconto { get; set; }
        public double valorTotalDevolvido { get; set; }
        /// <summary>
        /// A plain int, with no navigation to a reason entity.
        /// </summary>
        public int motivoDaDevolucaoId { get; set; }
        public string idVarejoFacil { get; set; }
        public Assinante assinante { get; set; }
    }
}
