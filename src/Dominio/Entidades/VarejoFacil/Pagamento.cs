/*
 * Cash-register payment record from VarejoFacil, tied to a subscriber. It holds the sequence,
 * register, date and time, opening and closing timestamps, employee and authorizer, and printer
 * and document counters. It also has the total value and three child lists for returned-coupon
 * ids, settlements and items. IPagamentoRepositorio stores it.
 */
using System;
using System.Collections.Generic;

namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Pagamento
    {
        public string idExterno { get; set; }
        public string sequencial { get; set; }
        public string numeroCaixa { get; set; }
        public DateTime data { get; set; }
        /// <summary>
        /// Time kept as a string next to data, a DateTime; the two are separate values.
        /// </summary>
        public string hora { get; set; }
        public int lojaId { get; set; }
        public DateTime dataHoraAberturaPagamento { get; set; }
        public DateTime dataHoraFechamentoPagamento { get; set; }
        public int funcionarioId { get; set; }
        public int autorizadorId { get; set; }
        public string codigoImpressora { get; set; }
        public string contadorDocumento { get; set; }
        /// <summary>
        /// COO as an int, while the other counters around it are strings.
        /// </summary>
        public int coo { get; set; }
        public string numeroEquipamento { get; set; }
        public string sequencialOperador { get; set; }
        public string serieEquipamento { get; set; }
        public double valor { get; set; }
        public string idVarejoFacil { get; set; }
        public Assinante assinante { get; set; }
        /// <summary>
        /// The three lists start empty, so children can be added to a new payment without a null
        /// check; a mapper may replace them.
        /// </summary>
        public ICollection<DevolucaoPagamento> devolucoesDeCupomIds { get; set; } = new List<DevolucaoPagamento>();
        public ICollection<FinalizacaoPagamento> finalizacoes { get; set; } = new List<FinalizacaoPagamento>();
        public ICollection<ItemPagamento> itensPagamento { get; set; } = new List<ItemPagamento>();
    }
}
