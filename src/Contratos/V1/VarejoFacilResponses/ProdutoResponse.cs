/*
 * Describes a product list as plain nested data with no behaviour. ProdutoResponse wraps start,
 * count and total around itemProduto entries. Each itemProduto owns collections of
 * ComponenteProdutoResponse, RegimeEstadualProdutoResponse, ItemImpostoFederalResponse,
 * PautaDoProdutoResponse and EstoqueDoProdutoResponse, plus two integer id lists. Many fields are
 * enums from Dominio.Enumerados, which read as their zero value when unset. No constructor
 * initialises anything, so every collection stays null until a caller assigns it.
 */
using System.Collections.Generic;
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class ProdutoResponse
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public ICollection<itemProduto> items { get; set; }
    }

    /// <summary>
    /// One component line with a produtoId, a quantidade and three price doubles. produtoId is an
    /// int here, while itemPreco uses a long under the same name.
    /// </summary>
    public class ComponenteProdutoResponse
    {
        public string id { get; set; }

        public int produtoId { get; set; }

        public double quantidade { get; set; }

        /// <summary>
        /// preco1 to preco3 are separate doubles with no ordering enforced between them.
        /// </summary>
        public double preco1 { get; set; }

        public double preco2 { get; set; }

        public double preco3 { get; set; }
    }

    /// <summary>
    /// Links a lojaId to a regimeEstadualId, and its own id is a string.
    /// </summary>
    public class RegimeEstadualProdutoResponse
    {
        public string id { get; set; }

        public int lojaId { get; set; }

        public int regimeEstadualId { get; set; }

    }
    ///<summary>
    ///classe item impostos federais
    ///</summary>
    public class ItemImpostoFederalResponse
    {
        public string id { get; set; }

        public string ItemImpostoFederalId { get; set; }
    }

    /// <summary>
    /// uf is a free string with no length or value check here, and tipoDePauta falls back to the
    /// enum's zero value when unset.
    /// </summary>
    public class PautaDoProdutoResponse
    {
        public string id { get; set; }

        public string uf { get; set; }

        public TipoDePautaEnum tipoDePauta { get; set; }

        public double valorDePauta { get; set; }
    }

    /// <summary>
    /// Holds per-lojaId minimum and maximum stock as doubles, and nothing checks that estoqueMinimo
    /// does not exceed estoqueMaximo.
    /// </summary>
    public class EstoqueDoProdutoResponse
    {
        public string id { get; set; }

        public int lojaId { get; set; }

        public double estoqueMinimo { get; set; }

        public double estoqueMaximo { get; set; } 
    }

    ///<summary>
    ///classe itemProduto
    /// </summary>
    public class itemProduto
    {
        /// <summary>
        /// id is a string while idExterno is an int here. That is the reverse of ItemSubGrupo,
        /// ItemSecao, RecebimentoItem and PagamentoItemResponse, where idExterno is a string.
        /// </summary>
        public string id { get; set; }

        public int idExterno { get; set; }

        public int produtoDestinoId { get; set; }
        public string codigoInterno { get; set; }

        public string descricao { get; set; }

        public string descricaoReduzida { get; set; }

        /// <summary>
        /// subgrupoId, grupoId and secaoId are plain ints, and nothing here checks that they belong
        /// together.
        /// </summary>
        public int subgrupoId { get; set; }

        public int grupoId { get; set; }

        public int secaoId { get; set; }

        public int naturezaDeImpostoFederalId { get; set; }

        public int cest { get; set; }

        public string tributacaoId { get; set; }

        public int quantidadeEtiqueta { get; set; }

        public string unidadeDeTransferencia { get; set; }

        public string validade { get; set; }

        public bool controlaNumeroSerie { get; set; }

        public TabelaAEnum tabelaA { get; set; }

        public TipoBonificacaoEnum tipoBonificacao { get; set; }

        public bool controlaEstoque { get; set; }

        public AssociacaoEnum associacao { get; set; }

        public ComposicaoEnum composicao { get; set; }

        public bool controlaValidade { get; set; }

        public int diasDeSeguranca { get; set; }

        public int validadeMinima { get; set; }

        public bool enviaBalanca { get; set; }

        public string mix { get; set; }

        public bool descricaoVariavel { get; set; }

        public string endereco { get; set; }

        public string foraDeLinha { get; set; }

        public string unidadeDeCompra { get; set; }

        public string unidadeDeReferencia { get; set; }

        public string codigoANP { get; set; }

        public TipoIPIEnum tipoIPI { get; set; }

        public TipoAgregacaoEnum tipoAgregacao { get; set; }

        public bool precoVariavel { get; set; }

        public IndiceATEnum indiceAT { get; set; }

        public ProducaoEnum producao { get; set; }

        public string nomeclaturaMercosulId { get; set; }

        public string nomeclaturaMercosulExcecaoId { get; set; }

        public FinalidadeProdutoEnum finalidadeProduto { get; set; }

        public string modelo { get; set; }

        public string identificadorDeOrigem { get; set; }

        public string incentivoZonaFranca { get; set; }

        public string imagem { get; set; }

        /// <summary>
        /// altura, largura and comprimento are strings while pesoBruto and pesoLiquido are doubles,
        /// so dimension arithmetic needs parsing first.
        /// </summary>
        public string altura { get; set; }

        public string largura { get; set; }

        public string comprimento { get; set; }

        public string unidadeDeVenda { get; set; }

        public string naturezaId { get; set; }

        public string textoDaReceita { get; set; }

        public bool permiteDesconto { get; set; }

        public bool compoeTotalDaNota { get; set; }

        public bool ativoNoEcommerce { get; set; }

        public bool atualizaFamilia { get; set; }

        public bool frenteLoja { get; set; }

        public double itensEmbalagem { get; set; }

        public double itensEmbalagemVenda { get; set; }

        public double itensEmbalagemTransferencia { get; set; }

        public double custoMedio { get; set; }

        public double qtdMaximaVenda { get; set; }

        public double pesoBruto { get; set; }

        public double pesoLiquido { get; set; }

        public double fatorBonificacao { get; set; }

        public double medidaReferencial { get; set; }

        public double ipi { get; set; }

        public double valorAgregacao { get; set; }

        public double percentualPerda { get; set; }

        public double fatorRendimentoUnidade { get; set; }

        public double fatorRendimentoCusto { get; set; }

        /// <summary>
        /// descontoMaximo1 to 3 are independent doubles, and no member here applies them or checks
        /// them against permiteDesconto.
        /// </summary>
        public double descontoMaximo1 { get; set; }

        public double descontoMaximo2 { get; set; }

        public double descontoMaximo3 { get; set; }

        public IncidenciaIPIEnum incidenciaIPI { get; set; }

        /// <summary>
        /// dataInclusao, dataAlteracao and dataSaida are strings, so ordering or comparing them
        /// requires parsing.
        /// </summary>
        public string dataInclusao { get; set; }

        public string dataAlteracao { get; set; }

        public string dataSaida { get; set; }

        public TipoFatorKitEnum tipoFatorKit { get; set; }

        public bool baixaNaVendaComposto { get; set; }

        public double quantidadeComposto { get; set; }

        public double comissaoCapitacao { get; set; }

        public double comissaoProducao { get; set; }

        public double comissaoVenda { get; set; }

        public bool pagaComissao { get; set; }

        public PesoVariavelEnum pesoVariavel { get; set; }

        public int generoId { get; set; }

        public int marcaId { get; set; }

        public int situacaoFiscalId { get; set; }

        public int situacaoFiscalSaidaId { get; set; }

        public int funcionarioId { get; set; }

        public int fornecedorId { get; set; }

        public int localDeImpressaoId { get; set; }

        /// <summary>
        /// aplicacoesIds and caracteristicasIds hold bare integer ids, not nested objects.
        /// </summary>
        public ICollection<int> aplicacoesIds { get; set; }

        public ICollection<int> caracteristicasIds { get; set; }

        public ICollection<ComponenteProdutoResponse> componentes { get; set; }

        public ICollection<RegimeEstadualProdutoResponse> regimesDoProduto { get; set; }

        public ICollection<ItemImpostoFederalResponse> itensImpostosFederais  { get; set; }

        public ICollection<PautaDoProdutoResponse> pautasDoProduto { get; set; }

        /// <summary>
        /// Each EstoqueDoProdutoResponse entry carries its own lojaId, and nothing here prevents
        /// two entries for the same lojaId.
        /// </summary>
        public ICollection<EstoqueDoProdutoResponse> estoqueDoProduto { get; set; }
    }
}
