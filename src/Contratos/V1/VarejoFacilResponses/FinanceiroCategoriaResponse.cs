/*
 * Wraps a page of itemFinanceiro records with start, count and total counters; each item carries a
 * descricao, parent and accounting codes, an inativa flag, a posicao and two enum classifications.
 */
using APICalsarex.Dominio.Enumerados;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroCategoriaResponse
    {
        public int start { get; set; }
        public int count { get; set; }
        public int total { get; set; }
        public ICollection<itemFinanceiro> items { get; set; }
    }

    public class itemFinanceiro
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        /// <summary>
        /// An int, so a category with no parent reads as 0 after construction.
        /// </summary>
        public int codigoDaCategoriaPai { get; set; }
        public int codigoContabilExterno { get; set; }
        public bool inativa { get; set; }
        public int posicao { get; set; }
        public ClassificacaoDaCategoriaEnum classificacaoDaCategoria { get; set; }
        public TipoDeCategoriaEnum tipoDeCategoria { get; set; }
    }
}
