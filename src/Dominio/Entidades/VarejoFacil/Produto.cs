/*
 * Full product record from VarejoFacil, tied to a subscriber. It covers descriptions, placement in
 * section, group and subgroup, tax settings such as CEST, NCM, IPI and ANP, stock, validity and
 * scale flags, and packaging and weight figures. It also has discount caps, commission rates, and
 * links to genero, brand, fiscal situations, employee, supplier and print location. Seven child
 * collections hold application and characteristic ids, components, state regimes, pauta values,
 * stock limits and federal tax items, and each starts as an empty list.
 */
using System.Collections.Generic;
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Produto
    {
        /// <summary>
        /// An int here, while the other entities with idExterno keep it as a string.
        /// </summary>
        public int idExterno { get; set; }
        public int produtoDestinoId { get; set; }
        public string codigoInterno { get; set; }
        public string descricao { get; set; }
        public string descricaoReduzida { get; set; }
        /// <summary>
        /// Subgroup, group and section are plain int ids, the same three levels that Grupo ties
        /// together through secaoId.
        /// </summary>
        public int subgrupoId { get; set; }
        public int grupoId { get; set; }
        public int secaoId { get; set; }
        public int naturezaDeImpostoFederalId { get; set; }
        public int cest { get; set; }
        public string tributacaoId { get; set; }
        public int quantidadeEtiqueta { get; set; }
        public string unidadeDeTransferencia { get; set; }
        /// <summary>
        /// Validity is a string, while validadeMinima and diasDeSeguranca below are ints.
        /// </summary>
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
        /// <summary>
        /// A string, unlike the bool flags around it.
        /// </summary>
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
        /// Height, width and length are strings, so no numeric check or unit conversion happens on
        /// this type.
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
        /// <summary>
        /// Pack counts for the base, sale and transfer units are doubles, so fractional counts fit.
        /// </summary>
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
        /// Three numbered discount caps, beside Preco's single descontoMaximo.
        /// </summary>
        public double descontoMaximo1 { get; set; }
        public double descontoMaximo2 { get; set; }
        public double descontoMaximo3 { get; set; }
        public IncidenciaIPIEnum incidenciaIPI { get; set; }
        /// <summary>
        /// Inclusion, change and exit dates are strings, unlike Pagamento's DateTime fields, so any
        /// parsing is left to the code that reads them.
        /// </summary>
        public string dataInclusao { get; set; }
        public string dataAlteracao { get; set; }
        public string dataSaida { get; set; }
        public TipoFatorKitEnum tipoFatorKit { get; set; }
        public bool baixaNaVendaComposto { get; set; }
        /// <summary>
        /// Quantity for the composite, read with composicao and baixaNaVendaComposto above.
        /// </summary>
        public double quantidadeComposto { get; set; }
        /// <summary>
        /// Capture, production and sales commission rates, with pagaComissao as the separate flag.
        /// </summary>
        public double comissaoCapitacao { get; set; }
        public double comissaoProducao { get; set; }
        public double comissaoVenda { get; set; }
        public bool pagaComissao { get; set; }
        public PesoVariavelEnum pesoVariavel { get; set; }
        /// <summary>
        /// References to genero, brand, fiscal situations, employee, supplier and print location
        /// are plain ints with no navigation.
        /// </summary>
        public int generoId { get; set; }
        public int marcaId { get; set; }
        public int situacaoFiscalId { get; set; }
        public int situacaoFiscalSaidaId { get; set; }
        public int funcionarioId { get; set; }
        public int fornecedorId { get; set; }
        public int localDeImpressaoId { get; set; }
        public string idVarejoFacil { get; set; }
        public Assinante assinante { get; set; }
        public ICollection<AplicacoesIds> AplicacoesIds { get; set; } = new List<AplicacoesIds>();
        public ICollection<CaracteristicasIds> caracteristicasIds { get; set; } = new List<CaracteristicasIds>();
        /// <summary>
        /// Componentes and ItemImpostoFederal are the two children whose id the mapper ignores, so
        /// rows built by the mapper come with id null.
        /// </summary>
        public ICollection<Componente> Componentes { get; set; } = new List<Componente>();
        public ICollection<RegimeEstadualProduto> RegimeEstadualProduto { get; set; } = new List<RegimeEstadualProduto>();
        public ICollection<PautaDoProduto> PautaDoProduto { get; set; } = new List<PautaDoProduto>();
        public ICollection<EstoqueDoProduto> EstoqueDoProduto { get; set; } = new List<EstoqueDoProduto>();
        /// <summary>
        /// Like the other lists here, it starts empty, so children can be added to a new product
        /// without a null check.
        /// </summary>
        public ICollection<ItemImpostoFederal> ItemImpostoFederal { get; set; } = new List<ItemImpostoFederal>();
    }
}
