/*
 * Extends SetupClassResponse with document, agent and category ids, two flags, a metodoDePagamento
 * int and a lojas collection of LojaFinanceiroResponse entries.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroFormaPagamentoResponse: SetupClassResponse
    {
        public int especieDeDocumentoId { get; set; }
        public int agenteFinanceiroId { get; set; }
        public int categoriaFinanceiraId { get; set; }
        public bool controleDeCartao { get; set; }
        public bool movimentaContaCorrente { get; set; }
        public int metodoDePagamento { get; set; }
        public ICollection<LojaFinanceiroResponse> lojas { get; set; }
    }

    /// <summary>
    /// Each entry pairs a lojaId with a contaCorrente int and an int valorMaximo.
    /// </summary>
    public class LojaFinanceiroResponse
    {
        public int lojaId { get; set; }
        public int contaCorrente { get; set; }
        public int valorMaximo { get; set; }
    }
}
