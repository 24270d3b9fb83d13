/*
 * A receipt from the remote service, stored with its finalizations and items in one save; the
 * database keys it on RecebimentoId and ties it to its stored subscriber through the assinante
 * reference.
 */
using System;
using System.Collections.Generic;

namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Recebimento
    {
        /// <summary>
        /// Left null so the database assigns it on insert.
        /// </summary>
        public int? RecebimentoId { get; set; }
        public string idVarejoFacil { get; set; }
        public string idExterno { get; set; }
        public string sequencial { get; set; }
        public string numeroCaixa { get; set; }
        public DateTime data { get; set; }
        public int lojaId { get; set; }
        public DateTime dataHoraAberturaRecebimento { get; set; }
        public DateTime dataHoraFechamentoRecebimento { get; set; }
        public int funcionarioId { get; set; }
        public int autorizadorId { get; set; }
        public string codigoImpressora { get; set; }
        public string contadorDocumento { get; set; }
        public int coo { get; set; }
        public string numeroEquipamento { get; set; }
        public string sequencialOperador { get; set; }
        public string serieEquipamento { get; set; }
        public double valor { get; set; }
        public Assinante assinante { get; set; }
        /// <summary>
        /// Both lists start empty, so children can be added without a null check; items join
        /// through a shadow RecebimentoChave column.
        /// </summary>
        public ICollection<FinalizacaoRecebimento> finalizacoes { get; set; } = new List<FinalizacaoRecebimento>();
        public ICollection<ItemRecebimento> itensRecebimento { get; set; } = new List<ItemRecebimento>();
    }
}
