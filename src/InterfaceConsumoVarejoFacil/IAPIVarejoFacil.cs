/*
 * Declares the HTTP client contract for a remote REST API using Refit, whose RestService.For (or
 * equivalent registration) generates the implementation at runtime. Each method maps to one
 * request: the attribute gives the verb and relative path, and the task's type is the JSON body
 * deserialised on success. With Refit's default settings, a non-success status surfaces as an
 * ApiException when the task is awaited. No token is stored here: most calls take the
 * Authorization header value as an argument, so the caller must obtain it and pass it on every
 * call.
 */
using APICalsarex.Contratos.V1.VarejoFacilRequests;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using Refit;
using System.Threading.Tasks;

namespace APICalsarex.InterfaceConsumoVarejoFacil
{
    /// <summary>
    /// Refit builds the implementation from these attributes at runtime, so the path templates and
    /// parameter names must stay in step. A placeholder in braces with no matching parameter or
    /// alias makes Refit reject the interface when the client is created.
    /// </summary>
    public interface IAPIVarejoFacil
    {
        #region Seguranca

        /// <summary>
        /// This is the only call that sends credentials, serialised from the Usuario argument as
        /// the JSON request body. It takes no Authorization header.
        /// </summary>
        [Post("/auth")]
        Task<AuthResponse> Auth([Body] Usuario user);

        /// <summary>
        /// The header string is sent exactly as given. Any scheme prefix the server expects must
        /// already be part of the argument.
        /// </summary>
        [Get("/auth/refresh")]
        Task<AuthResponse> Refresh([Header("Authorization")] string Authorization);

        /// <summary>
        /// A string return type makes Refit hand back the raw response body without JSON
        /// deserialisation.
        /// </summary>
        [Get("/auth/logout")]
        Task<string> Logout([Header("Authorization")] string Authorization);

        #endregion

        #region Administracao

        /// <summary>
        /// Unlike every other call in the interface, this one has no Authorization parameter. No
        /// header is attached unless the generated client adds one through its own settings.
        /// </summary>
        [Get("/assinante")]
        Task<AssinanteResponse> Assinante();

        [Get("/administracao/contas-email")]
        Task<ContasEmailResponse> ContasEmail([Header("Authorization")] string Authorization);

        #endregion

        #region Estoque

        [Get("/estoque/saldos")]
        Task<EstoqueSaldoResponse> EstoqueSaldo([Header("Authorization")] string Authorization);

        [Get("/estoque/locais")]
        Task<EstoqueSaldoResponse> EstoqueLocal([Header("Authorization")] string Authorization);

        [Get("/estoque/inventarios")]
        Task<EstoqueInventarioResponse> EstoqueInventario([Header("Authorization")] string Authorization);

        #endregion

        #region Financeiro

        /// <summary>
        /// The start argument fills the {start} placeholder via AliasAs and defaults to 0. Paging
        /// is left to the caller: for example, start=0 and then a later offset such as start=100
        /// produce two separate requests. The offsets valid after the first page are decided by the
        /// server.
        /// </summary>
        [Get("/financeiro/categorias?start={start}")]
        Task<FinanceiroCategoriaResponse> FinanceiroCategoria([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        [Get("/financeiro/contas-correntes")]
        Task<FinanceiroContaCorrenteResponse> FinanceiroContaCorrente([Header("Authorization")] string Authorization);

        [Get("/financeiro/contas-receber")]
        Task<FinanceiroContaReceberResponse> FinanceiroContaReceber([Header("Authorization")] string Authorization);

        [Get("/financeiro/contas-receber/renegociacoes")]
        Task<FinanceiroContaReceberRenegociacaoResponse> FinanceiroContaReceberRenegociacao([Header("Authorization")] string Authorization);

        [Get("/financeiro/especies-documentos")]
        Task<FinanceiroEspecieDocumentoResponse> FinanceiroEspecieDocumento([Header("Authorization")] string Authorization);

        [Get("/financeiro/formas-pagamento")]
        Task<FinanceiroFormaPagamentoResponse> FinanceiroFormaPagamento([Header("Authorization")] string Authorization);

        [Get("/financeiro/motivos-devolucao?start={start}")]
        Task<DevolucaoResponse> FinanceiroMotivoDevolucao([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        [Get("/financeiro/pagamentos-pdv")]
        Task<FinanceiroPagamentoPdvResponse> FinanceiroPagamentoPdv([Header("Authorization")] string Authorization);

        [Get("/financeiro/recebimentos-pdv")]
        Task<FinanceiroRecebimentoPdvResponse> FinanceiroRecebimentoPdv([Header("Authorization")] string Authorization);

        #endregion

        #region Fiscal
        [Get("/fiscal/cfops")]
        Task<FiscalCfopsResponse> FiscalCFOPS([Header("Authorization")] string Authorization);

        [Get("/fiscal/figura-fiscal")]
        Task<FiscalFiguraFiscalResponse> FiscalFiguraFiscal([Header("Authorization")] string Authorization);

        [Get("/fiscal/impostos-federais")]
        Task<FiscalImpostoFederalResponse> FiscalImpostoFederal([Header("Authorization")] string Authorization);

        [Get("/fiscal/ncms")]
        Task<FiscalNcmsResponse> FiscalNCMS([Header("Authorization")] string Authorization);

        [Get("/fiscal/ramos")]
        Task<FiscalRamoResponse> FiscalRamo([Header("Authorization")] string Authorization);

        [Get("/fiscal/regime-estadual-tributario")]
        Task<FiscalRegimeEstadualTributarioResponse> FiscalRegimeEstadualTributario([Header("Authorization")] string Authorization);

        [Get("/fiscal/situacoes")]
        Task<FiscalSituacaoResponse> FiscalSituacao([Header("Authorization")] string Authorization);

        [Get("/fiscal/tabelas-tributarias")]
        Task<FiscalTabelaTributariaResponse> FiscalTabelaTributaria([Header("Authorization")] string Authorization);
        #endregion

        #region PDV

        [Get("/pdv/caixas")]
        Task<PDVCaixaResponse> PDVCaixa([Header("Authorization")] string Authorization);

        [Get("/pdv/estornos-tef")]
        Task<PDVEstornosTEFResponse> PDVEstornosTEF([Header("Authorization")] string Authorization);

        /// <summary>
        /// Both start and count go into the query string exactly as given. Leaving count at its
        /// default still sends count=0, and how the server treats that value is not decided here.
        /// </summary>
        [Get("/pdv/pagamentos?start={start}&count={count}")]
        Task<PDVPagamentoResponse> PDVPagamento([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0, [AliasAs("count")] int count = 0);

        /// <summary>
        /// Only start is exposed here, so no count is sent for receipts. The page size is whatever
        /// the server applies by default.
        /// </summary>
        [Get("/pdv/recebimentos?start={start}")]
        Task<PDVRecebimentoResponse> PDVRecebimento([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        [Get("/pdv/reducoes")]
        Task<PDVReducaoResponse> PDVReducao([Header("Authorization")] string Authorization);

        [Get("/pdv/sangrias")]
        Task<PDVSangriaResponse> PDVSangria([Header("Authorization")] string Authorization);

        [Get("/pdv/trocas-devolucoes?start={start}")]
        Task<DevolucaoCupomResponse> PDVTrocasDevolucaoCupon([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        [Get("/pdv/trocas-forma-pagamento")]
        Task<PDVTrocaFormaPagamentoResponse> PDVTrocaFormaPagamento([Header("Authorization")] string Authorization);

        [Get("/pdv/funcoes")]
        Task<PDVFuncaoResponse> PDVFuncao([Header("Authorization")] string Authorization);

        [Get("/pdv/niveis-acesso")]
        Task<PDVNivelAcessoResponse> PDVNivelAcesso([Header("Authorization")] string Authorization);


        #endregion

        #region Pessoa

        /// <summary>
        /// Stores are paged the same way as the other start-based lists: the offset goes into the
        /// query string and the caller is responsible for looping.
        /// </summary>
        [Get("/pessoa/lojas?start={start}")]
        Task<LojaResponse> Loja([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        #endregion

        #region produto

        [Get("/produto/produtos?start={start}")]
        Task<ProdutoResponse> ProdutoProduto([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        [Get("/produto/generos?start={start}")]
        Task<GeneroResponse> ProdutoGenero([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        [Get("/produto/custos?start={start}")]
        Task<CustoResponse> ProdutoCusto([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        [Get("/produto/precos?start={start}")]
        Task<PrecoResponse> ProdutoPreco([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        [Get("/produto/secoes?start={start}")]
        Task<SecaoResponse> ProdutoSecao([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0);

        /// <summary>
        /// secaoId is inserted into the path segment, so a group list is always scoped to one
        /// section. The value is URL-encoded by Refit as an ordinary path parameter.
        /// </summary>
        [Get("/produto/secoes/{secaoId}/grupos?start={start}")]
        Task<GrupoResponse> Grupo([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("secaoId")] string secaoId, [AliasAs("start")] int start = 0);

        /// <summary>
        /// Path placeholders are matched by alias name, not by argument position. For example,
        /// SubGrupo(token, "7", "3", 50) binds grupoId=7 and secaoId=3 and requests
        /// /produto/secoes/3/grupos/7/subgrupos?start=50.
        /// </summary>
        [Get("/produto/secoes/{secaoId}/grupos/{grupoId}/subgrupos?start={start}")]
        Task<SubGrupoResponse> SubGrupo([Query(CollectionFormat.Multi)] [Header("Authorization")] string Authorization, [AliasAs("grupoId")] string grupoId, [AliasAs("secaoId")] string secaoId, [AliasAs("start")] int start = 0);

        #endregion
        #region venda

        /// <summary>
        /// As with PDV payments, start and count are both always sent, with count=0 when the caller
        /// omits it. The Authorization argument carries only the Header attribute here.
        /// </summary>
        [Get("/venda/cupons-fiscais?start={start}&count={count}")]
        Task<VendaResponse> VendaCuponFiscal([Header("Authorization")] string Authorization, [AliasAs("start")] int start = 0, [AliasAs("count")] int count = 0);

        #endregion

    }
}
