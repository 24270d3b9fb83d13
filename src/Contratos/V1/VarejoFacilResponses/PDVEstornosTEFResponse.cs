/*
 * Carries one reversal record as nested plain data with no behaviour of its own. Because it
 * derives from SetupClassResponse, it also inherits start, count, total and an itens collection,
 * so one instance holds both its own header fields and those envelope members. The header owns two
 * collections built from nested classes, finalizacoes and itensTransacaoTef. Outside code must
 * name those classes as PDVEstornosTEFResponse.Finalizacao and
 * PDVEstornosTEFResponse.ItensTransacaoTef. Nothing here fills or checks any value, and every
 * reference-typed property, collections included, stays null until a caller assigns it.
 */
using System;
using System.Collections.Generic;
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    /// <summary>
    /// Inheriting SetupClassResponse makes this type usable wherever an ItemResponse is expected,
    /// since SetupClassResponse itself derives from ItemResponse.
    /// </summary>
    public class PDVEstornosTEFResponse: SetupClassResponse
    {
        public string sequencial { get; set; }
        
        public string numeroCaixa { get; set; }

        /// <summary>
        /// data is a DateTime while dataHoraAbertura and dataHoraFechamento below are strings, so
        /// comparing them needs parsing first.
        /// </summary>
        public DateTime data { get; set; }

        public int lojaId { get; set; }

        public string dataHoraAbertura { get; set; }

        public string dataHoraFechamento { get; set; }

        public int funcionarioId { get; set; }

        public int autorizadorId { get; set; }

        public string codigoImpressora { get; set; }

        public int coo { get; set; }

        public string numeroEquipamento { get; set; }

        public string sequencialOperador { get; set; }

        public string serieEquipamento { get; set; }

        /// <summary>
        /// valor is a double here, but the valor in each Finalizacao is a string, so summing
        /// finalizations to compare with this total requires parsing each one, which can fail on
        /// empty or malformed text.
        /// </summary>
        public double valor { get; set; }

        public string hora { get; set; }

        /// <summary>
        /// Left null by default, so code iterating it should check for null or assign an empty
        /// collection first.
        /// </summary>
        public ICollection<Finalizacao> finalizacoes { get; set; }

        public ICollection<ItensTransacaoTef> itensTransacaoTef { get; set; }

        #region inner classes

        /// <summary>
        /// Nested class for one finalization entry of the reversal. Being nested, its name does not
        /// clash with the other finalization classes in this namespace.
        /// </summary>
        public class Finalizacao
        {
            public int id { get; set; }

            public int finalizadoraId { get; set; }

            public string dataVencimento { get; set; }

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
            /// valor, troco, jurosPlano, descontoMoeda and trocoDoacao are strings in this class,
            /// unlike the double versions in FinalizacaoPagamentoResponse and
            /// FinalizacaoRecebimentoResponse.
            /// </summary>
            public string valor { get; set; }
            public string troco { get; set; }
            public string jurosPlano { get; set; }
            public string descontoMoeda { get; set; }
            public string trocoDoacao { get; set; }
            /// <summary>
            /// This is the only enum-typed member here, and it holds the enum's zero value when
            /// never set.
            /// </summary>
            public LocalTefEnum localTef { get; set; }
        }

        /// <summary>
        /// Nested class for one ItensTransacaoTef entry. Its bool, int and double members fall back
        /// to false or zero when unset, whereas its many string members stay null.
        /// </summary>
        public class ItensTransacaoTef
        {
            public int id { get; set; }

            public string sequencialTransacaoTef { get; set; }

            public string dataTransacaoTef { get; set; }

            public string horaTransacaoTef { get; set; }

            public string codigoEcf { get; set; }

            public string descricaoFinalizadora { get; set; }

            /// <summary>
            /// valorFinalizadora is the one double in this class, while other amounts such as
            /// valorRecarga, taxaDeServico and valorBeneficio are strings.
            /// </summary>
            public double valorFinalizadora { get; set; }

            public string modalidadeDePagamento { get; set; }

            public string dataEHora { get; set; }

            public string modalidadeDeCancelamento { get; set; }

            public string linhaAutenticacaoDoCheque { get; set; }

            public string primeiraViaComprovantePagamento { get; set; }

            public string segundaViaComprovantePagamento { get; set; }

            public string trocoEmDinheiroParaSerDevolvido { get; set; }

            public string instituicaoQueIraProcessarTransacao { get; set; }

            public string tipoDoCartao { get; set; }

            public string nsuSitef { get; set; }

            public string nsuHostAutorizador { get; set; }

            public string codigoAutorizacao { get; set; }

            public string numeroBinCartao { get; set; }

            /// <summary>
            /// qtdDeParcelas and numeroParcelas are separate string members, and neither is derived
            /// from the other here.
            /// </summary>
            public string qtdDeParcelas { get; set; }

            public string dataPrimeiraParcela { get; set; }

            public string tipoDocumentoConsultado { get; set; }

            public string numeroDocumento { get; set; }

            public string numeroTelefone { get; set; }

            public string taxaDeServico { get; set; }

            public string numeroParcelas { get; set; }

            public string dataDoPreDatado { get; set; }

            public bool primeiraParcelaEhAPrazo { get; set; }

            public string intervaloDiasEntreParcelas { get; set; }

            public bool mesNaoEhFechado { get; set; }

            public string garantiaParaChequeAPrazo { get; set; }

            public string numeroParcelasCDC { get; set; }

            public string numeroCartaoCreditoDigitado { get; set; }

            public string dataVencimentoCartao { get; set; }

            public string codigoSegurancaCartao { get; set; }

            public string nomeOperadoraCelular { get; set; }

            public string valorRecarga { get; set; }

            public string numeroParaRecargaComDDD { get; set; }

            public string digitoVerificador { get; set; }

            public string cepLocalidadeDoTerminal { get; set; }

            public string modalidadePagamentoCorrespondenteBancario { get; set; }

            public string valorTotalDosTitulosPagosQndPagamentoEmLote { get; set; }

            public string valorTotalDosTitulosNaoPagoQndPagamentoEmLote { get; set; }

            public string dadosDoCheque { get; set; }

            public string nsuSitefCancelamento { get; set; }

            public string nsuCorrespondenteBancario { get; set; }

            public string valorBeneficio { get; set; }

            public string numeroOperadoraValeGas { get; set; }

            public string nomeProdutoValeGas { get; set; }

            public string numeroDoValeGas { get; set; }

            public string tipoOperacao { get; set; }

            public string tipo { get; set; }

            /// <summary>
            /// codigoDaFinalizadora is an int, while Finalizacao above uses finalizadoraId, and no
            /// code here links the two.
            /// </summary>
            public int codigoDaFinalizadora { get; set; }

            public string sequencialFinalizadora { get; set; }

            public int sequencialEquipamento { get; set; }

            public string status { get; set; }
        }
        #endregion
    }
}
