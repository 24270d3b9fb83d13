/*
 * Holds the route and path strings used across the API as compile-time constants, built by joining
 * Root and Version with slashes, and grouped by target system into nested static classes. One
 * helper, auth, logs in to the Varejo Fácil API synchronously and returns its AuthResponse.
 * Because every member is const, each value is fixed at compile time and copied into any code that
 * refers to it, so a change here takes effect only once that code is rebuilt. Some groups build on
 * Base, which includes the version, and others on Root, which does not.
 */
using System;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.InterfaceConsumoVarejoFacil;

namespace APICalsarex.Helpers
{
    public static class ApiRoutes
    {
        /// <summary>
        /// First path segment shared by every route in this class, whether it is reached through
        /// Base, RootChefWeb or BaseChefWeb.
        /// </summary>
        public const string Root = "api";

        public const string Version = "v1";

        /// <summary>
        /// Evaluates to "api/v1". Changing Version changes every path built from Base, but not the
        /// paths built directly from Root.
        /// </summary>
        public const string Base = Root + "/" + Version;

        /// <summary>
        /// Both ChefWeb roots equal plain "api", with no version segment, so ChefWeb paths do not
        /// move when Version changes.
        /// </summary>
        public const string RootChefWeb = Root;
        public const string BaseChefWeb = Root ;

        /// <summary>
        /// Wraps the credentials in a Usuario request, calls apiVarejoFacil.Auth and reads the
        /// task's Result, which blocks the calling thread until the call finishes. If the task
        /// faults, Result throws an AggregateException that wraps the original error. It takes no
        /// default for a null client; the call is made on whatever instance is passed.
        /// </summary>
        public static AuthResponse auth(IAPIVarejoFacil apiVarejoFacil, string user, string password)
        {
            return apiVarejoFacil.Auth(
            new APICalsarex.Contratos.V1.VarejoFacilRequests.Usuario
            {
                username = user,
                password = password
            }).Result;
        }

        /// <summary>
        /// Chef Web paths built on BaseChefWeb. For example, VendaFRANQUIAS becomes
        /// "api/CapaVenda/ListPorDataIntegracaoChefWeb/FRANQUIAS". Login is relative and has no
        /// "api" prefix at all.
        /// </summary>
        public static class ChefWeb
        {
            //Login
            public const string Login = "apiToken/GerarToken";

            /// <summary>
            /// Each Venda route differs only in the final segment, which names the outlet group
            /// whose sales are listed. Adding an outlet means adding another constant here.
            /// </summary>
            public const string VendaFRANQUIAS =BaseChefWeb+ "/CapaVenda/ListPorDataIntegracaoChefWeb/FRANQUIAS";
            public const string VendaIGUATEMI =BaseChefWeb+ "/CapaVenda/ListPorDataIntegracaoChefWeb/IGUATEMI";
            public const string VendaFSA =BaseChefWeb+ "/CapaVenda/ListPorDataIntegracaoChefWeb/FSA";
            public const string VendaSSA =BaseChefWeb+ "/CapaVenda/ListPorDataIntegracaoChefWeb/SSA";
            public const string VendaNORTE =BaseChefWeb+ "/CapaVenda/ListPorDataIntegracaoChefWeb/NORTE";
            public const string VendaBELAVISTA =BaseChefWeb+ "/CapaVenda/ListPorDataIntegracaoChefWeb/BELAVISTA";

            /// <summary>
            /// Same pattern as the Venda routes above. For example, this one resolves to
            /// "api/CapaVenda/ListPorDataIntegracaoChefWeb/MANAIRA".
            /// </summary>
            public const string VendaMANAIRA =BaseChefWeb+ "/CapaVenda/ListPorDataIntegracaoChefWeb/MANAIRA";

            //Fechamento
            public const string Fechamento = BaseChefWeb + "/FechamentoCaixa/ObterFechamentoCaixa";
        }

        /// <summary>
        /// Identity paths live under the versioned Base. For example, Login resolves to
        /// "api/v1/identity/login", which differs from Usuario.Login's "api/v1/login".
        /// </summary>
        public static class Identity
        {
            public const string Login = Base + "/identity/login";

            public const string Register = Base + "/identity/register";

            /// <summary>
            /// Sits under "/login" rather than "/identity", so its full path is
            /// "api/v1/login/teste" even though it is grouped with Identity.
            /// </summary>
            public const string teste = Base + "/login/teste";
        }//identity

        /// <summary>
        /// User-management paths under Base. The {userId} segment is a placeholder written in
        /// braces, not a literal part of the path.
        /// </summary>
        public static class Usuario
        {
            public const string Login = Base + "/login";
            public const string GetAll = Base + "/usuarios";
            public const string GetById = Base + "/usuario/{userId}";
            /// <summary>
            /// GetById, Delete and Update all hold the identical string "api/v1/usuario/{userId}".
            /// Anything that maps them must tell them apart by something other than the path.
            /// </summary>
            public const string Delete = Base + "/usuario/{userId}";
            public const string Update = Base + "/usuario/{userId}";
            public const string CriarUsuario = Base + "/CadastroUsuario";
        }

        /// <summary>
        /// Mixes three kinds of path. Per-store entries are built on Root with no version, for
        /// example "api/APIVarejoFacilSALVADOR_NORTE_SHOPPING". The auth entries are also built on
        /// Root. The resource entries from Assinante onward are built on Base, for example
        /// "api/v1/estoque/saldos".
        /// </summary>
        public static class VarejoFacil
        {
            /// <summary>
            /// GERAL sits beside the per-store paths under Root, without the "APIVarejoFacil"
            /// prefix the store entries carry.
            /// </summary>
            public const string GERAL = Root + "/GERAL";
            public const string APIVarejoFacilSALVADOR_NORTE_SHOPPING = Root + "/APIVarejoFacilSALVADOR_NORTE_SHOPPING";
            public const string APIVarejoFacilSALVADOR_SHOPPING = Root + "/APIVarejoFacilSALVADOR_SHOPPING";
            public const string APIVarejoFacilSHOPPING_DA_BAHIA = Root + "/APIVarejoFacilSHOPPING_DA_BAHIA";
            public const string APIVarejoFacilSHOPPING_PARALELA = Root + "/APIVarejoFacilSHOPPING_PARALELA";
            public const string APIVarejoFacilSHOPPING_BELA_VISTA = Root + "/APIVarejoFacilSHOPPING_BELA_VISTA";
            public const string APIVarejoFacilSHOPPING_CENTER_LAPA = Root + "/APIVarejoFacilSHOPPING_CENTER_LAPA";
            public const string APIVarejoFacilRANCHO_DO_CUPIM_JD_SE = Root + "/APIVarejoFacilRANCHO_DO_CUPIM_JD_SE";
            public const string APIVarejoFacilSHOPPING_RIO_MAR_SE = Root + "/APIVarejoFacilSHOPPING_RIO_MAR_SE";
            public const string APIVarejoFacilPARQUE_SHOP_MACEIO_AL = Root + "/APIVarejoFacilPARQUE_SHOP_MACEIO_AL";
            public const string APIVarejoFacilPATIO_SHOPPING_MACEIO_AL = Root + "/APIVarejoFacilPATIO_SHOPPING_MACEIO_AL";
            public const string APIVarejoFacilSHOPPING_GUARARAPES_PE = Root + "/APIVarejoFacilSHOPPING_GUARARAPES_PE";
            public const string APIVarejoFacilSHOPPING_TACARUNA_PE = Root + "/APIVarejoFacilSHOPPING_TACARUNA_PE";
            public const string APIVarejoFacilSHOPPING_BOA_VISTA_PE = Root + "/APIVarejoFacilSHOPPING_BOA_VISTA_PE";
            public const string APIVarejoFacilSHOPPING_RIO_MAR_PE = Root + "/APIVarejoFacilSHOPPING_RIO_MAR_PE";
            public const string APIVarejoFacilSHOPPING_RECIFE_PE = Root + "/APIVarejoFacilSHOPPING_RECIFE_PE";
            public const string APIVarejoFacilSHOPPING_PAULISTA_PE = Root + "/APIVarejoFacilSHOPPING_PAULISTA_PE";
            public const string APIVarejoFacilSHOPPING_COSTA_DOURADA_PE = Root + "/APIVarejoFacilSHOPPING_COSTA_DOURADA_PE";
            public const string APIVarejoFacilSHOPPING_PATTEO_OLINDA_PE = Root + "/APIVarejoFacilSHOPPING_PATTEO_OLINDA_PE";
            public const string APIVarejoFacilSHOPPING_CARPINA_PE = Root + "/APIVarejoFacilSHOPPING_CARPINA_PE";
            /// <summary>
            /// This name and its path contain a non-ASCII letter. C# accepts it in the identifier,
            /// but inside a URL it has to be percent-encoded, so the text sent over the wire
            /// differs from this literal.
            /// </summary>
            public const string APIVarejoFacilSHOPPING_CAMARÁ_PE = Root + "/APIVarejoFacilSHOPPING_CAMARÁ_PE";
            public const string APIVarejoFacilPARTAGE_CAMPINA_GRANDE_PB = Root + "/APIVarejoFacilPARTAGE_CAMPINA_GRANDE_PB";
            public const string APIVarejoFacilPATIO_ALTIPLANO_SHOPPING_PB = Root + "/APIVarejoFacilPATIO_ALTIPLANO_SHOPPING_PB";
            public const string APIVarejoFacilNATAL_SHOPPING_RN = Root + "/APIVarejoFacilNATAL_SHOPPING_RN";
            public const string APIVarejoFacilSHOPPING_RIO_MAR_CE = Root + "/APIVarejoFacilSHOPPING_RIO_MAR_CE";
            public const string APIVarejoFacilSHOPPING_IGUATEMI_CE = Root + "/APIVarejoFacilSHOPPING_IGUATEMI_CE";
            public const string APIVarejoFacilSHOPPING_IGUATEMI_CE_LOJA_02 = Root + "/APIVarejoFacilSHOPPING_IGUATEMI_CE_LOJA_02";
            public const string APIVarejoFacilOFF_OUTLET_CE = Root + "/APIVarejoFacilOFF_OUTLET_CE";
            public const string APIVarejoFacilSHOPPING_PARANGABA_CE = Root + "/APIVarejoFacilSHOPPING_PARANGABA_CE";
            public const string APIVarejoFacilJOQUEI_CE = Root + "/APIVarejoFacilJOQUEI_CE";
            public const string APIVarejoFacilNORTH_SHOPING_FORT_CE = Root + "/APIVarejoFacilNORTH_SHOPING_FORT_CE";
            public const string APIVarejoFacilIMPERATRIZ_SHOPPING_MA = Root + "/APIVarejoFacilIMPERATRIZ_SHOPPING_MA";
            public const string APIVarejoFacilSHOPPING_DA_ILHA_MA = Root + "/APIVarejoFacilSHOPPING_DA_ILHA_MA";
            public const string APIVarejoFacilSHOPPING_RIO_ANIL_MA = Root + "/APIVarejoFacilSHOPPING_RIO_ANIL_MA";
            /// <summary>
            /// Also contains a non-ASCII letter, whereas the similar entry below spells "SAO" in
            /// plain ASCII. The two paths are therefore different strings and cannot be used in
            /// place of each other.
            /// </summary>
            public const string APIVarejoFacilSHOPPING_SÃO_LUIS_MA = Root + "/APIVarejoFacilSHOPPING_SÃO_LUIS_MA";
            public const string APIVarejoFacilPATIO_NORTE_SAO_LUIS_MA = Root + "/APIVarejoFacilPATIO_NORTE_SAO_LUIS_MA";
            public const string APIVarejoFacilSHOPPING_RIO_POTY_PI = Root + "/APIVarejoFacilSHOPPING_RIO_POTY_PI";
            public const string APIVarejoFacilSHOPP_DOCA_BOULEVARD_PA = Root + "/APIVarejoFacilSHOPP_DOCA_BOULEVARD_PA";
            public const string APIVarejoFacilEXTRA_PARALELA = Root + "/APIVarejoFacilEXTRA_PARALELA";

            /// <summary>
            /// Refresh, Auth and Logout are built on Root, not Base, so they resolve to
            /// "api/auth/refresh", "api/auth" and "api/auth/logout" with no version segment.
            /// </summary>
            public const string Refresh = Root + "/auth/refresh";
            public const string Auth = Root + "/auth";
            public const string Logout = Root + "/auth/logout";
            /// <summary>
            /// From here on every entry is prefixed with "api/v1". The segment after that names a
            /// module such as estoque, financeiro, fiscal, pdv, pessoa, produto, venda or compra.
            /// </summary>
            public const string Assinante = Base + "/assinante";
            public const string ContasEmail = Base + "/administracao/contas-email";
            public const string EstoqueSaldo = Base + "/estoque/saldos";
            public const string EstoqueLocal = Base + "/estoque/locais";
            public const string EstoqueInventario = Base + "/estoque/inventarios";
            public const string FinanceiroCategoria = Base + "/financeiro/Categorias";
            public const string FinanceiroContaCorrente = Base + "/financeiro/contas-correntes";
            public const string FinanceiroContaReceber = Base + "/financeiro/contas-receber";
            public const string FinanceiroContaReceberRenegociacoes = Base + "/financeiro/contas-receber/renegociacoes";
            public const string FinanceiroEspecieDocumento = Base + "/financeiro/especies-documentos";
            public const string FinanceiroFormaPagamento = Base + "/financeiro/formas-pagamento";
            public const string FinanceiroMotivoDevolucao = Base + "/financeiro/motivos-devolucao";
            public const string FinanceiroPagamentoPdv = Base + "/financeiro/pagamentos-pdv";
            public const string FinanceiroRecebimentoPdv = Base + "/financeiro/recebimentos-pdv";
            public const string FiscalCFOPS = Base + "/fiscal/cfops";
            public const string FiscalFiguraFiscal = Base + "/fiscal/figura-fiscal";
            public const string FiscalImpostoFederal = Base + "/fiscal/impostos-federais";
            public const string FiscalNCMS = Base + "/fiscal/ncms";
            public const string FiscalRamo = Base + "/fiscal/ramos";
            public const string FiscalRegimeEstadualTributario = Base + "/fiscal/regime-estadual-tributario";
            public const string FiscalSituacao = Base + "/fiscal/situacoes";
            public const string FiscalTabelaTributaria = Base + "/fiscal/tabelas-tributarias";
            public const string PDVCaixa = Base + "/pdv/caixas";
            public const string PDVEstornosTEF = Base + "/pdv/estornos-tef";
            public const string PDVPagamento = Base + "/pdv/pagamentos";
            public const string PDVRecebimento = Base + "/pdv/recebimentos";
            public const string PDVReducao = Base + "/pdv/reducoes";
            public const string PDVSangria = Base + "/pdv/sangrias";
            public const string PDVTrocasDevolucaoCupon = Base + "/pdv/trocas-devolucoes";
            public const string PDVTrocaFormaPagamento = Base + "/pdv/trocas-forma-pagamento";
            public const string PDVFuncao = Base + "/pdv/funcoes";
            public const string PDVNivelAcesso = Base + "/pdv/niveis-acesso";
            /// <summary>
            /// Carries two placeholders, {tipoPessoa} and {pessoaEspecificaId}. Both must be filled
            /// before the string is a usable path, and PessoaOcorrencia below follows the same
            /// shape.
            /// </summary>
            public const string PessoaContatos = Base + "/pessoa/{tipoPessoa}/{pessoaEspecificaId}/contatos";
            public const string PessoaOcorrencia = Base + "/pessoa/{tipoPessoa}/{pessoaEspecificaId}/ocorrencias";
            public const string PessoaAgenteFinanceiro = Base + "/pessoa/agentes-financeiros";
            public const string PessoaCliente = Base + "/pessoa/clientes";
            public const string PessoaFornecedor = Base + "/pessoa/fornecedores";
            public const string PessoaFuncionario = Base + "/pessoa/funcionarios";
            public const string PessoaLojas = Base + "/pessoa/lojas";
            /// <summary>
            /// The three PessoaLoja entries nest under a single store through the {lojaId}
            /// placeholder, while PessoaLojas above is the same path without an id.
            /// </summary>
            public const string PessoaLojaFuncaoLoja = Base + "/pessoa/lojas/{lojaId}/funcoes";
            public const string PessoaLojaLocalLoja = Base + "/pessoa/lojas/{lojaId}/locais";
            public const string PessoaLojaParametrosPDV = Base + "/pessoa/lojas/{lojaId}/parametros-pdv";
            public const string PessoaStatus = Base + "/pessoa/status";
            public const string ProdutoAplicacao = Base + "/produto/aplicacoes";
            public const string ProdutoCaracteristica = Base + "/produto/caracteristicas";
            public const string ProdutoGenero = Base + "/produto/generos";
            public const string ProdutoMarca = Base + "/produto/marcas";
            public const string ProdutoCusto = Base + "/produto/custos";
            public const string ProdutoFamilia = Base + "/produto/familias";
            public const string ProdutoPreco = Base + "/produto/precos";
            public const string ProdutoProdutos = Base + "/produto/produtos";
            public const string ProdutoCodigoAuxiliar = Base + "/produto/codigos-auxiliares";
            /// <summary>
            /// Nests suppliers under one product through {produtoId}, unlike ProdutoFornecedor's
            /// sibling entries, which are flat collection paths.
            /// </summary>
            public const string ProdutoFornecedor = Base + "/produto/produtos/{produtoId}/fornecedores";
            public const string ProdutoSessao = Base + "/produto/secoes";
            public const string ProdutoSessaoGrupo = Base + "/produto/secoes/{secaoId}/grupos";
            /// <summary>
            /// The deepest template here, needing both {secaoId} and {grupoId}. For example, with
            /// section 3 and group 7 it becomes "api/v1/produto/secoes/3/grupos/7/subgrupos".
            /// </summary>
            public const string ProdutoSessaoGrupoSubgrupos = Base + "/produto/secoes/{secaoId}/grupos/{grupoId}/subgrupos";
            public const string ProdutoUnidade = Base + "/produto/unidades";
            public const string VendaPromocaoPagueLeve = Base + "/venda/promocao/pague-leve";
            public const string VendaPromocaoPremiacao = Base + "/venda/promocao/premiacoes";
            public const string VendaPromocaoVendaCasada = Base + "/venda/promocao/venda-casada";
            public const string VendaCuponFiscal = Base + "/venda/cupons-fiscais";
            public const string VendaEstornoTEF = Base + "/venda/estornos-tef";
            public const string VendaLocal = Base + "/venda/locais";
            /// <summary>
            /// Last entry and the only compra path. It follows the same Base-prefixed pattern,
            /// resolving to "api/v1/compra/conferencias".
            /// </summary>
            public const string CompraConferencia = Base + "/compra/conferencias";
        }//varejofacil

    }//ApiRoutes
}//Helpers
