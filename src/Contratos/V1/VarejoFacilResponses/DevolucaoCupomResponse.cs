/*
 * Wraps a page of itemDevolucaoCupom records with start, count and total counters; each item holds
 * product, seller, quantity, price, percentage and motive fields for one line.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class DevolucaoCupomResponse
    {
        public int start { get; set; }
        public int count { get; set; }
        public int total { get; set; }
        public ICollection<itemDevolucaoCupom> items { get; set; }
    }

    public class itemDevolucaoCupom
    {
        public string id { get; set; }
        public int produtoId { get; set; }
        public double vendedorId { get; set; }
        public double quantidadeDeItensNoCupom { get; set; }
        /// <summary>
        /// Held as a string, unlike quantidadeDeItensNoCupom, so it must be parsed before any
        /// arithmetic with the other quantities.
        /// </summary>
        public string quantidadeDeItensDevolvidos { get; set; }
        public double numeroDeSerie { get; set; }
        public double valorUnitario { get; set; }
        public double percentualDeAcrescimo { get; set; }
        public double percentualDeDesconto { get; set; }
        /// <summary>
        /// A double, so totals need rounding before they are compared; 0.1 + 0.2 yields
        /// 0.30000000000000004.
        /// </summary>
        public double valorTotalDevolvido { get; set; }
        public int motivoDaDevolucaoId { get; set; }
    }
}
