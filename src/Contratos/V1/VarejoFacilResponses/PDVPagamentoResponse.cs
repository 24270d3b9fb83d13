/*
 * Describes a list of payment records as nested plain data with no behaviour. PDVPagamentoResponse
 * wraps start, count and total around an items collection of PagamentoItemResponse. Each of those
 * owns itensPagamento and finalizacoes collections, plus a list of integer devolucoesDeCupomIds.
 * No constructor initialises any collection, so each one is null until assigned and readers must
 * guard against that.
 */
using System;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class PDVPagamentoResponse
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public ICollection<PagamentoItemResponse> items { get; set; }
    }

    public class PagamentoItemResponse
    {
        /// <summary>
        /// id is a string here, while FinalizacaoPagamentoResponse uses an integer id and
        /// ItemPagamentoResponse has no id at all.
        /// </summary>
        public string id { get; set; }

        public string idExterno { get; set; }

        public string sequencial { get; set; }

        public string numeroCaixa { get; set; }

        public DateTime data { get; set; }

        public string hora { get; set; }

        public int lojaId { get; set; }

        /// <summary>
        /// Opening and closing times are DateTime values, while the record's own moment is split
        /// between the DateTime data and the string hora.
        /// </summary>
        public DateTime dataHoraAberturaPagamento { get; set; }

        public DateTime dataHoraFechamentoPagamento { get; set; }

        public int funcionarioId { get; set; }

        public int autorizadorId { get; set; }

        public string codigoImpressora { get; set; }

        public string contadorDocumento { get; set; }

        public int coo { get; set; }

        public string numeroEquipamento { get; set; }

        public string sequencialOperador { get; set; }

        public string serieEquipamento { get; set; }

        /// <summary>
        /// valor is a double, so a sum of child amounts compared with it can differ by rounding,
        /// and nothing here enforces that they match.
        /// </summary>
        public double valor { get; set; }

        public ICollection<ItemPagamentoResponse> itensPagamento { get; set; }

        public ICollection<FinalizacaoPagamentoResponse> finalizacoes { get; set; }

        /// <summary>
        /// Holds integer ids only, not nested objects.
        /// </summary>
        public ICollection<int> devolucoesDeCupomIds { get; set; }
    }

    /// <summary>
    /// One payment line: a tipoPagamentoId with its double valor, an integer codigoAuxiliar and
    /// free-text observacao.
    /// </summary>
    public class ItemPagamentoResponse
    {
        public int tipoPagamentoId { get; set; }

        public double valor { get; set; }

        public int codigoAuxiliar { get; set; }

        public string observacao { get; set; }
    }

    public class FinalizacaoPagamentoResponse
    {

        public int id { get; set; }

        public int finalizadoraId { get; set; }

        public double valor { get; set; }

        public double troco  {get; set;}
        
        public double jurosPlano { get; set; }

        public double descontoMoeda { get; set; }

        public double trocoDoacao { get; set; }

        

        /// <summary>
        /// As a non-nullable DateTime, dataVencimento holds DateTime.MinValue when never set rather
        /// than null.
        /// </summary>
        public DateTime dataVencimento { get; set; }

        public string sequencial { get; set; }

        public string codigoOrigem { get; set; }

        public string codigoPlano { get; set; }

        public string atualizaLimiteCredito { get; set; }

        public string verificaLimiteCredito { get; set; }

        public string textoLivre1 { get; set; }

        public string textoLivre2 { get; set; }
        public string textoLivre3 { get; set; }
        public string textoLivre4 { get; set; }
        public string tipo { get; set; }
        public string geraFidelidade { get; set; }
        public string codigoAgente { get; set; }
        public string solicitaPlano { get; set; }
        public string especializacao { get; set; }
        public string quantidadeParcelas { get; set; }
        public string emitenteCheque { get; set; }
        public string tipoTroco { get; set; }
        public string numeroCartao { get; set; }
        public string leituraCmc7 { get; set; }
        public string planoReducao { get; set; }
        public string geraContaReceber { get; set; }
        public string sangriaDetalhada { get; set; }
        public string numeroValeCompra { get; set; }
        public string autorizacaoCartao { get; set; }
        public string bandeira { get; set; }
        public string modalidade { get; set; }
        public string redeAdquirente { get; set; }
        public string nsu { get; set; }
        public string nsuAutorizacao { get; set; }
        public string nsuDoCancelamento { get; set; }
        public string numeroBinCartao { get; set; }
        /// <summary>
        /// LocalTef begins with a capital letter, unlike every other member of this class, and
        /// holds the enum's zero value when unset.
        /// </summary>
        public APICalsarex.Dominio.Enumerados.LocalTefEnum LocalTef {get; set;}
    }
}
