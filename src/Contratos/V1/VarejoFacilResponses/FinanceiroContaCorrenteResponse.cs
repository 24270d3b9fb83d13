/*
 * Extends SetupClassResponse with a TipoContaCorrenteEnum tipo, lojaId, agenteFinanceiroId, and
 * agencia, conta and localDePagamento strings.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroContaCorrenteResponse: SetupClassResponse
    {
        public TipoContaCorrenteEnum tipo { get; set; }
        public int lojaId { get; set; }
        public int agenteFinanceiroId { get; set; }
        /// <summary>
        /// Held as text, so leading zeros are kept.
        /// </summary>
        public string agencia { get; set; }
        public string conta { get; set; }
        public string localDePagamento { get; set; }
    }
}
