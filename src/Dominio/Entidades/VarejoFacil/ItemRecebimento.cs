/*
 * One received document line. It holds a description, document, receipt id and date, and the paid
 * value against the document and due values. It also has surcharge, discount, interest and days
 * late, plus customer, account and receivable ids.
 */
using System;

namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class ItemRecebimento
    {
        public int id { get; set; }
        /// <summary>
        /// The member name contains ç and ã, so any name-based JSON or column mapping has to use
        /// the exact accented name.
        /// </summary>
        public string Descrição { get; set; }
        public string documento { get; set; }
        /// <summary>
        /// A string, while the other ids here are ints.
        /// </summary>
        public string recebimentoId { get; set; }
        public DateTime data { get; set; }
        public double valor { get; set; }
        public double valorDocumento { get; set; }
        public double valorDevido { get; set; }
        public double acrescimo { get; set; }
        public double desconto { get; set; }
        public double juros { get; set; }
        public int diasAtraso { get; set; }
        public string tipoRecebimento { get; set; }
        public string lojaOrigem { get; set; }
        public int clienteId { get; set; }
        public int codigoAuxiliar { get; set; }
        public string planoContaReduzido { get; set; }
        public int contaReceberId { get; set; }
        /// <summary>
        /// A second int identifier beside id.
        /// </summary>
        public int ItemRecebimentoId { get; set; }
    }
}
