/*
 * One settlement of a receipt, mapped from FinalizacaoRecebimentoResponse. It has a finalizer id,
 * card, check and TEF string fields, amounts for value, change, interest, currency discount and
 * donated change, and a TEF location.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class FinalizacaoRecebimento
    {
        /// <summary>
        /// Int key; FinalizacaoRecebimentoId below is a second int identifier.
        /// </summary>
        public int id { get; set; }
        public int finalizadoraId { get; set; }
        /// <summary>
        /// A string here, unlike the DateTime due date in FinalizacaoPagamento, so no parsing
        /// happens on this type.
        /// </summary>
        public string dataVencimento { get; set; }
        public string sequencial { get; set; }
        public string codigoOrigem { get; set; }
        public string codigoPlano { get; set; }
        /// <summary>
        /// Flag-like settings such as this one are strings, not bools, and keep whatever text the
        /// source sends.
        /// </summary>
        public string atualizaLimiteCredito { get; set; }
        public string verificaLimiteCredito { get; set; }
        public string textoLivre1 { get; set; }
        public string textoLivre2 { get; set; }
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
        /// Amounts are doubles, declared after the string fields here, in a different order from
        /// FinalizacaoPagamento.
        /// </summary>
        public double valor { get; set; }
        public double troco { get; set; }
        public double jurosPlano { get; set; }
        public double descontoMoeda { get; set; }
        public double trocoDoacao { get; set; }
        public LocalTefEnum LocalTef { get; set; }
        public int FinalizacaoRecebimentoId { get; set; }
    }
}
