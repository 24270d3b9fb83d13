/*
 * Wraps a page of itemCusto records with start, count and total counters; each item pairs a lojaId
 * and produtoId with three cost figures.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class CustoResponse
    {
        public int start { get; set; }
        public int count { get; set; }
        public int total { get; set; }
        public ICollection<itemCusto> items { get; set; }
    }

    public class itemCusto
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public int lojaId { get; set; }
        public long produtoId { get; set; }
        /// <summary>
        /// The costs are double, so they are binary floating-point values rather than exact
        /// decimals.
        /// </summary>
        public double custoReposicao { get; set; }
        public double custoMedio { get; set; }
        public double custoFiscal { get; set; }
    }
}
