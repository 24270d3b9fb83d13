/*
 * Extends SetupClassResponse with one receivable document's header values and a titulos collection
 * of the nested Titulos type. All amounts are ints and all dates are strings, so no parsing or
 * rounding happens here.
 */
using APICalsarex.Dominio.Enumerados;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroContaReceberResponse: SetupClassResponse
    {
        /// <summary>
        /// Nested, so code outside this class refers to it as
        /// FinanceiroContaReceberResponse.Titulos.
        /// </summary>
        public class Titulos
        {
            public int id { get; set; }
            public int ordem { get; set; }
            public int prazo { get; set; }
            /// <summary>
            /// The vencimento, vencimentoOriginal and liquidacao dates are text, so comparing them
            /// needs parsing first.
            /// </summary>
            public string vencimento { get; set; }
            public string vencimentoOriginal { get; set; }
            public string liquidacao { get; set; }
            public int valor { get; set; }
            public int valorLiquido { get; set; }
            public ContasReceberStatusEnum status { get; set; }

        }

        public string observacao { get; set; }
        public string numeroDocumento { get; set; }
        public string dataEmissao { get; set; }
        public int valorBruto { get; set; }
        public int valorDesconto { get; set; }
        public int valorAcrescimo { get; set; }
        public CondicaoDePagamentoEnum condicaoDePagamento { get; set; }
        /// <summary>
        /// Nothing here ties numeroDeTitulos to titulos.Count, so the two can differ and a consumer
        /// must choose which one to trust.
        /// </summary>
        public int numeroDeTitulos { get; set; }
        public string primeiroVencimento { get; set; }
        public int lojaId { get; set; }
        public int especieDocumentoId { get; set; }
        public int clienteId { get; set; }
        public int agenteFinanceiroId { get; set; }
        public int categoriaFinanceiraId { get; set; }
        public string sequencial { get; set; }
        public string numeroDoCaixa { get; set; }
        public int intervaloDeDiasEntreOsTitulos { get; set; }
        public ICollection<Titulos> titulos { get; set; }
        public bool geraTitulos { get; set; }
    }
}
