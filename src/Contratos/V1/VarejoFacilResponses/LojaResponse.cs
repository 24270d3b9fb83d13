/*
 * Wraps a page of ItemLoja records with start, count and total counters. Each ItemLoja is a flat
 * record that mixes fiscal profile enums, tax receipt codes, server and PDV details, feature
 * flags, tax percentages, financial category ids, identity and contact strings, and an address.
 * Nothing here validates or links these members. Each one stays 0, false, null or the enum's zero
 * value until it is set.
 */
using APICalsarex.Dominio.Enumerados;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class LojaResponse
    {
        public int start { get; set; }
        public int count { get; set; }
        public int total { get; set; }
        public ICollection<ItemLoja> items { get; set; }
    }

    /// <summary>
    /// Its id is a string while the related ids below are ints, so comparisons across them need a
    /// conversion.
    /// </summary>
    public class ItemLoja
    {
        public string id { get; set; }
        public string idExterno { get; set; }        
        public PerfilFiscalEnum perfilFiscal { get; set; }
        public string atividadeEconomica { get; set; }
        /// <summary>
        /// Held as a string, although the other reference ids here are ints.
        /// </summary>
        public string ramoAtuacaoId { get; set; }
        public AgenteValidacaoEnum agenteValidacao { get; set; }
        public ConciliadoraEnum conciliadora { get; set; }
        public int regimeEstadualTributarioId { get; set; }
        public int contaDeEmailId { get; set; }
        public string codReceitaICMS { get; set; }
        public string codReceitaICMSST { get; set; }
        public string codReceitaPIS { get; set; }
        public string codReceitaCOFINS { get; set; }
        public string codRecolherICMSST { get; set; }
        public int crt { get; set; }
        public int precoAplicado { get; set; }
        public int meses { get; set; }
        public int porta { get; set; }
        public string tokenNetpoints { get; set; }
        public string mix { get; set; }
        public bool matriz { get; set; }
        public bool controlaValidade { get; set; }
        public string sigla { get; set; }
        /// <summary>
        /// The server and PDV version, hash and key values are plain strings with no format
        /// checking.
        /// </summary>
        public string hashMd5DoSysPDV { get; set; }
        public string chaveDoServer { get; set; }
        public string versaoDoServer { get; set; }
        public string versaoDoPDV { get; set; }
        /// <summary>
        /// An enum value, unlike the string version fields around it.
        /// </summary>
        public VersaoNFeEnum versaoNFe { get; set; }
        public string regimeFederal { get; set; }
        public string regimeEstadual { get; set; }
        public string regimeMunicipal { get; set; }
        public string especializacaoSimplesNacional { get; set; }
        /// <summary>
        /// A plain string with no address format enforced; porta above is a separate int.
        /// </summary>
        public string ip { get; set; }
        public string tokenBRWS { get; set; }
        public bool entradaDeNotaPorAtendimentoDePedido { get; set; }
        public bool controlaCartao { get; set; }
        public bool entradaDeNotaPorConferenciaDeMercadoria { get; set; }
        public bool entradaDeNotaPorRecepcao { get; set; }
        /// <summary>
        /// Flags default to false, so an unset record reads as inactive with every check turned
        /// off.
        /// </summary>
        public bool ativo { get; set; }
        public bool ecommerce { get; set; }
        public bool validarIcms { get; set; }
        public bool validarPisCofins { get; set; }
        public bool integracaoRmsAtiva { get; set; }
        public double faturamedoInicial { get; set; }
        public double metroQuadrado { get; set; }
        /// <summary>
        /// faixaInicial and faixaFinal are independent doubles; no check keeps faixaInicial at or
        /// below faixaFinal.
        /// </summary>
        public double faixaInicial { get; set; }
        public double faixaFinal { get; set; }
        public double irpj { get; set; }
        public double csll { get; set; }
        public double cofins { get; set; }
        public double pis { get; set; }
        public double cpp { get; set; }
        public double icms { get; set; }
        public double ipi { get; set; }
        public double iss { get; set; }
        /// <summary>
        /// Stored on its own, and nothing here sums irpj through iss into it, so the values can
        /// disagree.
        /// </summary>
        public double aliquotaTotal { get; set; }
        /// <summary>
        /// Fourteen category ids follow, each tied to the posting kind named in the member; since
        /// none is nullable, 0 means unset.
        /// </summary>
        public int categoriaFinanceiraDeJurosPagosId { get; set; }
        public int categoriaFinanceiraDeMultasPagasId { get; set; }
        public int categoriaFinanceiraDeDescontosRecebidosId { get; set; }
        public int categoriaFinanceiraDeEstornosDePagamentoId { get; set; }
        public int categoriaFinanceiraDeJurosRecebidosId { get; set; }
        public int categoriaFinanceiraDeMultasRecebidasId { get; set; }
        public int categoriaFinanceiraDeDescontosConcedidosId { get; set; }
        public int categoriaFinanceiraDeEstornosDeRecebimentoId { get; set; }
        public int categoriaFinanceiraDeAcrescimosEmComprasId { get; set; }
        public int categoriaFinanceiraDeAcrescimosEmVendasId { get; set; }
        public int categoriaFinanceiraDePagamentosId { get; set; }
        public int categoriaFinanceiraDeRecebimentosId { get; set; }
        public int categoriaFinanceiraDeQuebraId { get; set; }
        public int categoriaFinanceiraDeSobraId { get; set; }
        /// <summary>
        /// A collection of local ids that is null until set, not empty.
        /// </summary>
        public ICollection<int> locaisDaLojaId { get; set; }
        public string numeroDoDocumento { get; set; }
        public string numeroDeIdentificacao { get; set; }
        public string orgaoExpedidor { get; set; }
        public string cei { get; set; }
        public string inscricaoMunicipal { get; set; }
        public string nome { get; set; }
        public string fantasia { get; set; }
        public string telefone1 { get; set; }
        public string telefone2 { get; set; }
        public string fax { get; set; }
        public string email { get; set; }
        public string homePage { get; set; }
        public string redeSocial { get; set; }
        public string twitter { get; set; }
        public string comunicadorDeMensagensInstantaneas { get; set; }
        public string suframa { get; set; }
        /// <summary>
        /// Both are enums, so an unset member holds the enum's zero value.
        /// </summary>
        public TipoPessoaEnum tipo { get; set; }
        public TipoContribuinteEnum tipoContribuinte { get; set; }
        public int holdingId { get; set; }
        /// <summary>
        /// Among the address members, cep and uf are strings while codigoPais and codigoIbge are
        /// ints, so leading zeros in those two codes are not kept.
        /// </summary>
        public string cep { get; set; }
        public string uf { get; set; }
        public int codigoPais { get; set; }
        public string logradouro { get; set; }
        public string numero { get; set; }
        public string bairro { get; set; }
        public string complemento { get; set; }
        public string pontoReferencia { get; set; }
        public int codigoIbge { get; set; }
        public string descricaoMunicipio { get; set; }
    }
}
