/*
 * Declares a Refit client for a remote HTTP API, from which Refit builds an implementation at run
 * time that sends each call as a request and deserializes the reply into the response type. The
 * session starts with Auth, which returns an AuthResponse. Refresh, Logout and almost every read
 * call take an Authorization argument that is sent unchanged as the Authorization request header,
 * so the caller must build the full header value. Most list endpoints take start, and some also
 * take count, which Refit appends to the query string because they are not bound to a path
 * placeholder or a header.
 */
using APICalsarex.Contratos.V1.VarejoFacilRequests;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using Refit;
using System.Threading.Tasks;

namespace APICalsarex.InterfaceConsumoVarejoFacil
{
    /// <summary>
    /// Each method maps one relative path onto the client's base address. For a Task&lt;T&gt;
    /// result, Refit throws an ApiException when the status code is not a success code, so callers
    /// see HTTP failures as exceptions rather than as empty responses.
    /// </summary>
    public interface IAPI
    {
        /// <summary>
        /// The Usuario argument has no attribute, so Refit sends it as the body of the POST.
        /// </summary>
        [Post("/Auth")]
        Task<AuthResponse> Auth(Usuario user);

        /// <summary>
        /// Posts only the Authorization header and no body. It returns the same AuthResponse shape
        /// as Auth.
        /// </summary>
        [Post("/Refresh")]
        Task<AuthResponse> Refresh([Header("Authorization")] string Authorization);

        /// <summary>
        /// With a string result, Refit hands back the raw response body without deserializing it.
        /// </summary>
        [Post("/Logout")]
        Task<string> Logout([Header("Authorization")] string Authorization); 

        //Get Assinante
        [Get("/Assinante")]
        Task<AssinanteResponse> Assinante();


        /// <summary>
        /// The Authorization value is passed as given. An empty or null value does not stop the
        /// call, and the server decides the outcome.
        /// </summary>
        [Get("/ContasEmail")]
        Task<ContasEmailResponse> ContasEmail([Header("Authorization")] string Authorization);

        [Get("/EstoqueSaldo")]
        Task<EstoqueSaldoResponse> EstoqueSaldo([Header("Authorization")] string Authorization);

        /// <summary>
        /// The reply is deserialized into EstoqueSaldoResponse, the same type that EstoqueSaldo
        /// uses.
        /// </summary>
        [Get("/EstoqueLocal")]
        Task<EstoqueSaldoResponse> EstoqueLocal([Header("Authorization")] string Authorization);

        [Get("/EstoqueInventario")]
        Task<EstoqueInventarioResponse> EstoqueInventario([Header("Authorization")] string Authorization);

        /// <summary>
        /// The int start becomes a query parameter, for example start=0 gives
        /// /FinanceiroCategoria?start=0.
        /// </summary>
        [Get("/FinanceiroCategoria")]
        Task<FinanceiroCategoriaResponse> FinanceiroCategoria([Header("Authorization")] string Authorization, int start);

        [Get("/FinanceiroContaCorrente")]
        Task<FinanceiroContaCorrenteResponse> FinanceiroContaCorrente([Header("Authorization")] string Authorization);

        [Get("/FinanceiroContaReceber")]
        Task<FinanceiroContaReceberResponse> FinanceiroContaReceber([Header("Authorization")] string Authorization);

        [Get("/FinanceiroContaReceberRenegociacao")]
        Task<FinanceiroContaReceberRenegociacaoResponse> FinanceiroContaReceberRenegociacao([Header("Authorization")] string Authorization);

        [Get("/FinanceiroEspecieDocumento")]
        Task<FinanceiroEspecieDocumentoResponse> FinanceiroEspecieDocumento([Header("Authorization")] string Authorization);

        [Get("/FinanceiroFormaPagamento")]
        Task<FinanceiroFormaPagamentoResponse> FinanceiroFormaPagamento([Header("Authorization")] string Authorization);

        [Get("/FinanceiroMotivoDevolucao")]
        Task<DevolucaoResponse> FinanceiroMotivoDevolucao([Header("Authorization")] string Authorization, int start);

        [Get("/FinanceiroPagamentoPdv")]
        Task<FinanceiroPagamentoPdvResponse> FinanceiroPagamentoPdv([Header("Authorization")] string Authorization);

        [Get("/FinanceiroRecebimentoPdv")]
        Task<FinanceiroRecebimentoPdvResponse> FinanceiroRecebimentoPdv([Header("Authorization")] string Authorization);

        [Get("/FiscalCFOPS")]
        Task<FiscalCfopsResponse> FiscalCFOPS([Header("Authorization")] string Authorization);

        [Get("/FiscalFiguraFiscal")]
        Task<FiscalFiguraFiscalResponse> FiscalFiguraFiscal([Header("Authorization")] string Authorization);

        [Get("/FiscalImpostoFederal")]
        Task<FiscalImpostoFederalResponse> FiscalImpostoFederal([Header("Authorization")] string Authorization);

        [Get("/FiscalNCMS")]
        Task<FiscalNcmsResponse> FiscalNCMS([Header("Authorization")] string Authorization);

        [Get("/FiscalRamo")]
        Task<FiscalRamoResponse> FiscalRamo([Header("Authorization")] string Authorization);

        [Get("/FiscalRegimeEstadualTributario")]
        Task<FiscalRegimeEstadualTributarioResponse> FiscalRegimeEstadualTributario([Header("Authorization")] string Authorization);

        [Get("/FiscalSituacao")]
        Task<FiscalSituacaoResponse> FiscalSituacao([Header("Authorization")] string Authorization);

        [Get("/FiscalTabelaTributaria")]
        Task<FiscalTabelaTributariaResponse> FiscalTabelaTributaria([Header("Authorization")] string Authorization);

        [Get("/PDVCaixa")]
        Task<PDVCaixaResponse> PDVCaixa([Header("Authorization")] string Authorization);

        [Get("/PDVEstornosTEF")]
        Task<PDVEstornosTEFResponse> PDVEstornosTEF([Header("Authorization")] string Authorization);

        /// <summary>
        /// Both paging values become query parameters, so start=100 and count=50 request
        /// /PDVPagamento?start=100&amp;count=50.
        /// </summary>
        [Get("/PDVPagamento")]
        Task<PDVPagamentoResponse> PDVPagamento([Header("Authorization")] string Authorization,int start, int count);

        [Get("/PDVRecebimento")]
        Task<PDVRecebimentoResponse> PDVRecebimento([Header("Authorization")] string Authorization, int start);

        [Get("/PDVReducao")]
        Task<PDVReducaoResponse> PDVReducao([Header("Authorization")] string Authorization);

        [Get("/PDVSangria")]
        Task<PDVSangriaResponse> PDVSangria([Header("Authorization")] string Authorization);

        [Get("/PDVTrocasDevolucaoCupon")]
        Task<DevolucaoCupomResponse> PDVTrocasDevolucaoCupon([Header("Authorization")] string Authorization, int start);

        [Get("/PDVTrocaFormaPagamento")]
        Task<PDVTrocaFormaPagamentoResponse> PDVTrocaFormaPagamento([Header("Authorization")] string Authorization);

        [Get("/PDVFuncao")]
        Task<PDVFuncaoResponse> PDVFuncao([Header("Authorization")] string Authorization);

        [Get("/PDVNivelAcesso")]
        Task<PDVNivelAcessoResponse> PDVNivelAcesso([Header("Authorization")] string Authorization);

        /// <summary>
        /// The start value is appended to the query string on every call, including when it is
        /// zero.
        /// </summary>
        [Get("/Loja")]
        Task<LojaResponse> Loja([Header("Authorization")] string Authorization, int start);

        [Get("/ProdutoProduto")]
        Task<ProdutoResponse> ProdutoProduto([Header("Authorization")] string Authorization, int start);

        [Get("/ProdutoGenero")]
        Task<GeneroResponse> ProdutoGenero([Header("Authorization")] string Authorization, int start);

        [Get("/ProdutoCusto")]
        Task<CustoResponse> ProdutoCusto([Header("Authorization")] string Authorization, int start);

        [Get("/ProdutoPreco")]
        Task<PrecoResponse> ProdutoPreco([Header("Authorization")] string Authorization, int start);

        [Get("/ProdutoSecao")]
        Task<SecaoResponse> ProdutoSecao([Header("Authorization")] string Authorization, int start);

        /// <summary>
        /// The secaoId placeholder in the template takes the argument's value, and start, which is
        /// not in the template, is added after it, for example /ProdutoGrupo?secaoId=3&amp;start=0.
        /// </summary>
        [Get("/ProdutoGrupo?secaoId={secaoId}")]
        Task<GrupoResponse> Grupo([Header("Authorization")] string Authorization, string secaoId, int start);

        /// <summary>
        /// Both secaoId and grupoId fill placeholders in the template, and start is then added as a
        /// further query parameter.
        /// </summary>
        [Get("/ProdutoSubGrupo?secaoId={secaoId}&grupoId={grupoId}")]
        Task<SubGrupoResponse> SubGrupo([Header("Authorization")] string Authorization, string secaoId, string grupoId, int start);

        /// <summary>
        /// The method name VendaCuponFiscal differs from the path /VendaCupomFiscal, and only the
        /// path in the attribute determines the request. The start and count values become query
        /// parameters.
        /// </summary>
        [Get("/VendaCupomFiscal")]
        Task<VendaResponse> VendaCuponFiscal([Header("Authorization")] string Authorization, int start, int count);

    }
}
