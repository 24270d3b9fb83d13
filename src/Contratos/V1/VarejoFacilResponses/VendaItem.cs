/*
 * Deserialized shape of one sale coupon with its item lines, payment finalizations, TEF
 * transaction records, occurrences and the ids of returned coupons. Scalar fields mix types
 * freely: some ids are strings and others ints, several timestamps are strings while data and
 * dataVenda are DateTime, and flags appear both as bool and as string. Nothing here converts or
 * validates values. Consumers must parse the string fields themselves and handle null collections
 * when the source omits them.
 */
using APICalsarex.Dominio.Enumerados;
using System;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class VendaItem
    {
        /// <summary>
        /// Three separate string identifiers; this class does not derive any of them from another.
        /// </summary>
        public string id { get; set; }
        public string idExterno { get; set; }
        public string idVarejoFacil { get; set; }

        public string sequencial { get; set; }

        /// <summary>
        /// numeroCaixa is text while lojaId and coo are ints, so a missing value is null for the
        /// first and 0 for the others.
        /// </summary>
        public string numeroCaixa { get; set; }
        /// <summary>
        /// Both data and dataVenda are non-nullable DateTime. Absent values become
        /// DateTime.MinValue, which still compares as a valid date in range filters.
        /// </summary>
        public DateTime data { get; set; }
        public int lojaId { get; set; }
        public int coo { get; set; }
        public string numeroEquipamento { get; set; }

        /// <summary>
        /// Employee, authorizer and client ids are int, so 0 cannot be told apart from a missing
        /// field.
        /// </summary>
        public int funcionarioId { get; set; }

        public int autorizadorId { get; set; }

        public int clienteId { get; set; }

        /// <summary>
        /// Money and quantity fields are double, and the quantity counts can hold fractional values
        /// such as 0.5.
        /// </summary>
        public double valor { get; set; }

        public double acrescimo { get; set; }

        public double desconto { get; set; }
        public double qtdItensCupom { get; set; }
        public double qtdUnidadesCupom { get; set; }
        public double qtdItensCancelados { get; set; }

        public double qtdUnidadesCanceladas { get; set; }
        public double valorItensCancelados { get; set; }
        public double margemDesconto { get; set; }
        public double valorServico { get; set; }
        public DateTime dataVenda { get; set; }

        /// <summary>
        /// Opening and closing timestamps are kept as raw strings. Their format is whatever the
        /// source sends, and they must be parsed before comparison.
        /// </summary>
        public string dataHoraAberturaCupom { get; set; }

        public string dataHoraFechamentoCupom { get; set; }
        public string tipoPreco { get; set; }

        public string codigoImpressora { get; set; }

        public string cartaoFidelidade { get; set; }

        public string serieEquipamento { get;  set; }
        public string contadorDocumento { get;  set; }
        public string transacaoVendaEnvelope { get;  set; }
        public string sequencialOperador { get;  set; }
        /// <summary>
        /// abonoServico and imprimiuNotaFiscal are real bools, unlike cancelada below, which is a
        /// string.
        /// </summary>
        public bool abonoServico { get;  set; }
        public bool imprimiuNotaFiscal { get;  set; }
        public string hora { get;  set; }
        /// <summary>
        /// Non-nullable enum; a missing value takes the enum's zero value.
        /// </summary>
        public StatusXMLNotaEnum statusXMLNota { get;  set; }
        public string chaveEletronica { get;  set; }
        public string numeroDoProtocolo { get;  set; }
        /// <summary>
        /// These collections have no initializer, so each is null when its key is absent; check
        /// before enumerating.
        /// </summary>
        public virtual ICollection<ItemVendaResponse> itensVenda { get;  set; }
        public virtual ICollection<FinalizacaoVendaResponse> finalizacoes { get;  set; }
        public virtual ICollection<ItensTransacaoTefResponse> itensTransacaoTef { get;  set; }
        public virtual ICollection<OcorrenciaResponse> ocorrencias { get;  set; }
        /// <summary>
        /// Plain int ids, not nested objects.
        /// </summary>
        public virtual ICollection<int> devolucoesDeCupomIds { get;  set; }

        /// <summary>
        /// A string rather than a bool, so callers must compare its text to decide whether the sale
        /// was cancelled.
        /// </summary>
        public string cancelada { get; set; }
    }

    /// <summary>
    /// One product line of the sale. produtoId is an int, while codigoAuxiliarId and the capture
    /// and production employee ids are strings.
    /// </summary>
    public class ItemVendaResponse
    {
        public int id { get;  set; }
        public int produtoId { get;  set; }
        public string codigoAuxiliarId { get;  set; }
        public int funcionarioVendedorId { get;  set; }
        public int funcionarioAutorizadorId { get;  set; }
        public string funcionarioCaptacaoPrevendaId { get;  set; }
        public string funcionarioProducaoId { get;  set; }
        /// <summary>
        /// quantidadeVenda is double, so fractional quantities fit. valorTotal is taken as sent,
        /// not computed from quantity and unit price.
        /// </summary>
        public double quantidadeVenda { get;  set; }
        public double valorUnidade { get;  set; }
        public double valorAcrescimo { get;  set; }
        public double valorDesconto { get;  set; }
        public double valorTotal { get;  set; }
        public double precoVenda { get;  set; }
        public double valorServico { get;  set; }
        public double fatorBonificacao { get;  set; }
        public double precoCusto { get;  set; }
        public double precoCustoMedio { get;  set; }
        public double precoCustoFiscal { get;  set; }
        public double tributacaoAliquota { get;  set; }
        public double tributacaoValorReducao { get;  set; }
        public double valorDoDescontoMegaCaixa { get;  set; }
        /// <summary>
        /// PIS and COFINS rates are double here, unlike the string Aliquota fields in the ChefWeb
        /// response classes.
        /// </summary>
        public double aliquotaPIS { get;  set; }
        public double aliquotaCOFINS { get;  set; }
        public bool taxaEntrega { get;  set; }
        public bool participouPromocaoDesconto { get;  set; }
        public string tipoBonificacao { get;  set; }
        public string tipo { get;  set; }
        public string serieProduto { get;  set; }
        public string tributacao { get;  set; }
        public string tributacaoSimbologia { get;  set; }
        public string tipoPreco { get;  set; }
        public string tipoDeDescontoAplicado { get;  set; }
        /// <summary>
        /// Tax codes such as csosn, cstPIS, cstCOFINS and ncm are strings, which keeps leading
        /// zeros intact.
        /// </summary>
        public string csosn { get;  set; }
        public string cstPIS { get;  set; }
        public string cstCOFINS { get;  set; }
        public string natureza { get;  set; }
        public string ncm { get;  set; }
        public string ncmExcecao { get;  set; }
        public string tabelaA { get;  set; }
        public string tabelaB { get;  set; }
        public string cfop { get;  set; }
        /// <summary>
        /// setorDeProducaoId and localVendaId are ints, so 0 stands for both zero and absent.
        /// </summary>
        public int setorDeProducaoId { get;  set; }
        public double valorFecop { get;  set; }
        public double tributacaoAliquotaFecop { get;  set; }
        public int localVendaId { get;  set; }
        public double valorICMSDesonerado { get;  set; }
    }

    /// <summary>
    /// One TEF transaction record. Nearly every field is a string, including amounts such as
    /// taxaDeServico and valorRecarga.
    /// </summary>
    public class ItensTransacaoTefResponse
    {
        public int id { get;  set; }
        public string sequencialTransacaoTef { get;  set; }
        /// <summary>
        /// Date and time arrive as two separate strings, with dataEHora as a third, combined
        /// string.
        /// </summary>
        public string dataTransacaoTef { get;  set; }
        public string horaTransacaoTef { get;  set; }
        public string codigoEcf { get;  set; }
        public string descricaoFinalizadora { get;  set; }
        /// <summary>
        /// valorFinalizadora is the only double amount in this class; the string amounts must be
        /// parsed separately.
        /// </summary>
        public double valorFinalizadora { get;  set; }
        public string modalidadeDePagamento { get;  set; }
        public string dataEHora { get;  set; }
        public string modalidadeDeCancelamento { get;  set; }
        public string linhaAutenticacaoDoCheque { get;  set; }
        public string primeiraViaComprovantePagamento { get;  set; }
        public string segundaViaComprovantePagamento { get;  set; }
        public string trocoEmDinheiroParaSerDevolvido { get;  set; }
        public string instituicaoQueIraProcessarTransacao { get;  set; }
        public string tipoDoCartao { get;  set; }
        public string nsuSitef { get;  set; }
        public string nsuHostAutorizador { get;  set; }
        public string codigoAutorizacao { get;  set; }
        public string numeroBinCartao { get;  set; }
        public string qtdDeParcelas { get;  set; }
        public string dataPrimeiraParcela { get;  set; }
        public string tipoDocumentoConsultado { get;  set; }
        public string numeroDocumento { get;  set; }
        public string numeroTelefone { get;  set; }
        public string taxaDeServico { get;  set; }
        public string numeroParcelas { get;  set; }
        public string dataDoPreDatado { get;  set; }
        /// <summary>
        /// This and mesNaoEhFechado are the only bool fields in this class.
        /// </summary>
        public bool primeiraParcelaEhAPrazo { get;  set; }
        public string intervaloDiasEntreParcelas { get;  set; }
        public bool mesNaoEhFechado { get;  set; }
        public string garantiaParaChequeAPrazo { get;  set; }
        public string numeroParcelasCDC { get;  set; }
        public string numeroCartaoCreditoDigitado { get;  set; }
        public string dataVencimentoCartao { get;  set; }
        public string codigoSegurancaCartao { get;  set; }
        public string nomeOperadoraCelular { get;  set; }
        public string valorRecarga { get;  set; }
        public string numeroParaRecargaComDDD { get;  set; }
        public string digitoVerificador { get;  set; }
        public string cepLocalidadeDoTerminal { get;  set; }
        public string modalidadePagamentoCorrespondenteBancario { get;  set; }
        public string valorTotalDosTitulosPagosQndPagamentoEmLote { get;  set; }
        public string valorTotalDosTitulosNaoPagoQndPagamentoEmLote { get;  set; }
        public string dadosDoCheque { get;  set; }
        public string nsuSitefCancelamento { get;  set; }
        public string nsuCorrespondenteBancario { get;  set; }
        public string valorBeneficio { get;  set; }
        public string numeroOperadoraValeGas { get;  set; }
        public string nomeProdutoValeGas { get;  set; }
        public string numeroDoValeGas { get;  set; }
        public string tipoOperacao { get;  set; }
        public string tipo { get;  set; }
        /// <summary>
        /// codigoDaFinalizadora and sequencialEquipamento are ints and default to 0 when absent.
        /// </summary>
        public int codigoDaFinalizadora { get;  set; }
        public string sequencialFinalizadora { get;  set; }
        public int sequencialEquipamento { get;  set; }
        public string status { get;  set; }
    }

    /// <summary>
    /// An event recorded on the sale. hora is DateTime here, while VendaItem.hora is a string.
    /// </summary>
    public class OcorrenciaResponse
    {
        public int id { get;  set; }
        /// <summary>
        /// Employee ids are strings here but ints in ItemVendaResponse, so joins across the two
        /// need conversion.
        /// </summary>
        public string funcionarioVendedorId { get;  set; }
        public string funcionarioAutorizadorId { get;  set; }
        public string codigoFuncao { get;  set; }
        public DateTime hora { get;  set; }
        public double valor { get;  set; }
        public string descricao { get;  set; }
    }

    /// <summary>
    /// One payment finalization of the sale. Most option fields are strings, while valor, troco,
    /// jurosPlano, descontoMoeda and trocoDoacao are double.
    /// </summary>
    public class FinalizacaoVendaResponse
    {
        public int id { get;  set; }
        public int finalizadoraId { get;  set; }
        public string dataVencimento { get;  set; }
        public string sequencial { get;  set; }
        public string codigoOrigem { get;  set; }
        public string codigoPlano { get;  set; }
        /// <summary>
        /// The credit-limit, loyalty and receivable switches are strings, not bools, so their
        /// meaning depends on the text sent.
        /// </summary>
        public string verificaLimiteCredito { get;  set; }
        public string atualizaLimiteCredito { get;  set; }
        public string textoLivre1 { get;  set; }
        public string textoLivre2 { get;  set; }
        public string textoLivre3 { get;  set; }
        public string textoLivre4 { get;  set; }
        public string tipo { get;  set; }
        public string geraFidelidade { get;  set; }
        public string codigoAgente { get;  set; }
        public string solicitaPlano { get;  set; }
        public string especializacao { get;  set; }
        public string quantidadeParcelas { get;  set; }
        public string emitenteCheque { get;  set; }
        public string tipoTroco { get;  set; }
        public string numeroCartao { get;  set; }
        public string leituraCmc7 { get;  set; }
        public string planoReducao { get;  set; }
        public string geraContaReceber { get;  set; }
        public string sangriaDetalhada { get;  set; }
        public string numeroValeCompra { get;  set; }
        public string autorizacaoCartao { get;  set; }
        public string bandeira { get;  set; }
        public string modalidade { get;  set; }
        public string redeAdquirente { get;  set; }
        public string nsu { get;  set; }
        public string nsuAutorizacao { get;  set; }
        public string nsuDoCancelamento { get;  set; }
        public string numeroBinCartao { get;  set; }
        /// <summary>
        /// valor and troco are stored independently; this class does not derive one from the other.
        /// </summary>
        public double valor { get;  set; }
        public double troco { get;  set; }
        public double jurosPlano { get;  set; }
        public double descontoMoeda { get;  set; }
        public double trocoDoacao { get;  set; }
        /// <summary>
        /// Non-nullable enum whose zero value is used when the field is missing.
        /// </summary>
        public LocalTefEnum LocalTef { get;  set; }
    }
}
