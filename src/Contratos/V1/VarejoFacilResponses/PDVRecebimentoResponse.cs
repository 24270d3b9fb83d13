/*
 * Describes a list of receipt records as nested plain data with no behaviour.
 * PDVRecebimentoResponse wraps start, count and total around RecebimentoItem entries. Each of
 * those owns itensRecebimento and finalizacoes collections of the two classes below. Those
 * collections are virtual, so a derived class may override them, and like every collection here
 * they are null until a caller assigns them.
 */
using System;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class PDVRecebimentoResponse
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public ICollection<RecebimentoItem> items { get; set; }
    }

    public class RecebimentoItem
    {
        /// <summary>
        /// Three identifiers sit side by side as strings: id, idVarejoFacil and idExterno. Nothing
        /// here keeps them consistent.
        /// </summary>
        public string id { get; set; }

        public string idVarejoFacil { get; set; }

        public string idExterno { get; set; }

        public string sequencial { get; set; }

        public string numeroCaixa { get; set; }

        public DateTime data { get; set; }

        public int lojaId { get; set; }

        /// <summary>
        /// The opening and closing timestamps are non-nullable DateTime values, so an unset one
        /// reads as DateTime.MinValue.
        /// </summary>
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

        public virtual ICollection<ItemRecebimentoResponse> itensRecebimento { get; set; }

        public virtual ICollection<FinalizacaoRecebimentoResponse> finalizacoes { get; set; }
    }

    public class ItemRecebimentoResponse
    {
        /// <summary>
        /// One received document line. Its recebimentoId is a string, the same type as
        /// RecebimentoItem.id, though nothing here enforces any link between them.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Descrição is a legal C# identifier despite its accent and capital letter, and any code
        /// that reads it must spell it exactly so.
        /// </summary>
        public string Descrição { get; set; }

        public string documento { get; set; }

        public string recebimentoId { get; set; }

        public DateTime data { get; set; }

        public double valor { get; set; }

        public double valorDocumento { get; set; }

        /// <summary>
        /// valorDevido, acrescimo, desconto and juros are independent doubles, and no member
        /// computes valor from them.
        /// </summary>
        public double valorDevido { get; set; }

        public double acrescimo { get; set; }

        public double desconto { get; set; }

        public double juros { get; set; }

        /// <summary>
        /// diasAtraso is an int and reads as zero when not set.
        /// </summary>
        public int diasAtraso { get; set; }

        public string tipoRecebimento { get; set; }

        public string lojaOrigem { get; set; }

        public int clienteId { get; set; }

        public int codigoAuxiliar { get; set; }

        public string planoContaReduzido { get; set; }

        public int contaReceberId { get; set; }
    }

    public class FinalizacaoRecebimentoResponse
    {
        public int id { get; set; }

        public int finalizadoraId { get; set; }

        /// <summary>
        /// dataVencimento is a string in this class, unlike the DateTime of the same name in
        /// FinalizacaoPagamentoResponse, so copying between the two needs conversion.
        /// </summary>
        public string dataVencimento { get; set; }

        public string sequencial { get; set; }

        public string codigoOrigem { get; set; }

        public string codigoPlano { get; set; }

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
        public double valor { get; set; }

        public double troco { get; set; }
        
        public double jurosPlano { get; set; }

        public double descontoMoeda { get; set; }

        public double trocoDoacao { get; set; }

        /// <summary>
        /// LocalTef starts with a capital letter, unlike the other members, and takes the enum's
        /// zero value when unset.
        /// </summary>
        public APICalsarex.Dominio.Enumerados.LocalTefEnum LocalTef {get; set;}
    }
}
