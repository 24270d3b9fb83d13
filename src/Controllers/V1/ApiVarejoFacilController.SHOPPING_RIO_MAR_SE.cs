/*
 * Imports one account's data from a remote REST API into local repositories in a single GET
 * action. It authenticates, loads the subscriber record, then walks paged endpoints in a fixed
 * order: return reasons, financial categories, payments, receipts, coupon returns, stores, prices,
 * genres, costs, products, sections with their groups and subgroups, and sales. Each item is
 * mapped to an entity tied to that subscriber and handed to its repository, and a fresh token is
 * fetched before every page. Each section has its own try/catch, so a failing section adds its
 * message to a list while later sections still run; only a subscriber failure stops everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// The action takes no parameters. Every input comes from configuration entries that share
        /// the same key suffix, so pointing it at another account means changing those keys and
        /// this route.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSHOPPING_RIO_MAR_SE")]
        public ActionResult APIVarejoFacilSHOPPING_RIO_MAR_SE()
        {
            // Two clients share one interface. Client clienteAutenticacao is rooted at the API base
            // and is used only for authentication. Client clienteDados is rooted at the v1 path and
            // is used for every data call. Keep each call on its own client, or the relative routes
            // resolve against the wrong root.
            var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_MAR_SE"]);
            // The suffix is added by plain string concatenation. The configured base value must
            // therefore end with a slash, or "v1" is glued onto the last path segment instead of
            // becoming a new segment.
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_MAR_SE"] + "v1");
            // The configuration indexer returns null for a missing key. A null user name or
            // password is passed as it is to the auth call.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_RIO_MAR_SE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_RIO_MAR_SE"];
            // The subscriber call below takes no token, so this first token is not used by it.
            // This call sits outside every try block, so a failure here is not turned into a 400
            // by this method.
            AuthResponse authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            #region ASSINANTE
            // This is set by the subscriber block; if that block throws, no later block runs. The
            // same instance is reused as the owner of all records below, so they all point at one
            // tracked subscriber.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // Result blocks the request thread until the call completes. If the call fails,
                // the exception is wrapped in an AggregateException, which the catch below
                // answers with 400.
                AssinanteResponse assinanteResponse = clienteDados.Assinante().Result;
                // The mapper copies the subscriber response into a new entity. Whatever id it sets
                // is then overwritten on the next line.
                assinante = _mapper.Map<Assinante>(assinanteResponse);
                // The remote id is placed on idVarejoFacil before ValidarId runs, because that
                // check is given this value.
                assinante.idVarejoFacil = assinanteResponse.id ;
                // Adicionar runs only when ValidarId returns true for this remote id and entity;
                // otherwise nothing is added.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }
                // Whether or not Adicionar ran, the mapped object is replaced by the one the
                // repository returns for the same CNPJ. Every later section attaches its records
                // to that returned instance.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception Ex)
            {
                
                // A failure here ends the whole import with a 400 carrying the exception's
                // message. No later section runs.
                return BadRequest(Ex.Message);
            }
            #endregion

            #region DEVOLUCAO
            // From here on, an exception at any point in a section, even midway through a page,
            // records its message and moves on to the next section. Items already passed to
            // Adicionar before the failure are not undone by this method, and the section is not
            // retried.
            try
            {
                // The returned value is sent as the start offset of the first page, so the import
                // resumes from where the repository says this subscriber's data ends.
                int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                // The variable is declared outside the do block because the while condition cannot
                // see variables declared inside it, and it needs the last page's total.
                DevolucaoResponse devolucaoPagina = null;
                // The loop is do/while, so at least one page is always fetched, even when the
                // stored offset is already at or past the remote total. For example, with inicio at
                // 0, count at 500 and total at 1200, the offsets requested are 0, 500 and 1000.
                // The next value, 1500, ends the loop.
                do
                {
                    // Authentication runs before every page, not once per section, so a section of
                    // ten pages makes ten auth calls. Each new token replaces the previous one.
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // No page size is passed here, unlike the payment and sales calls. The server
                    // chooses the size, and the loop reads it back from count.
                    devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(authentication.accessToken, inicio).Result;
                    // If items is null, the foreach throws, and the section ends in its catch.
                    foreach (var item in devolucaoPagina.items)
                    {
                        // The mapper fills the entity first. The remote id and owner are set
                        // afterwards, so they override anything the mapper copied into those
                        // fields.
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);


                    }
                    // The offset grows by the count the server reports, not by items.Count. If a
                    // page reports count 0 while inicio is still below total, inicio stays the
                    // same and the loop sends the same request again.
                    inicio = inicio + devolucaoPagina.count;
                } while (inicio < devolucaoPagina.total);
            }
            catch (Exception Ex)
            {

                // Exceptions from .Result arrive wrapped in AggregateException, so the recorded
                // text is that wrapper's message. The stack trace and exception type are dropped.
                erros.Add(Ex.Message);
            }
            #endregion

            #region FINANCEIRO CATEGORIA
            // This uses the same paging pattern as the return-reason section: the start offset
            // comes from the repository, a token is fetched per page, and the offset grows by
            // count until it reaches total.
            try
            {
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                // This is declared before the loop so that the while condition can read total from
                // the last page fetched.
                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(authentication.accessToken, inicio).Result;
                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        // Owner and remote id are assigned after Map, so they win over any values
                        // the mapper may have set for those members.
                        CategoriaFinanceira categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);

                    }
                    // With inicio at 40, count at 20 and total at 60, the next offset is 60, which
                    // equals total and ends the loop.
                    inicio = inicio + categoriaFinanceiraPagina.count;
                } while (inicio < categoriaFinanceiraPagina.total);
            }
            catch (Exception Ex)
            {

                // A failure here does not stop the payment section that follows.
                erros.Add(Ex.Message);
            }
            #endregion
            
            #region PAGAMENTO
            try
            {
                // The resume offset is kept per subscriber by the payment repository, apart from
                // the other sections' offsets.
                int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The third argument, 500, is a requested page size. The loop still advances
                    // by the count the server returns, so a shorter page is handled the same way.
                    pagamentoPagina = clienteDados.PDVPagamento(authentication.accessToken, inicio, 500).Result;
                    foreach (var item in pagamentoPagina.items)
                    {
                        // The payment is built by hand, field by field, not through the mapper. A
                        // response field is copied only if it has its own line here.
                        Pagamento pagamento = new Pagamento();
                        pagamento.idVarejoFacil = item.id;
                        pagamento.assinante = assinante;
                        pagamento.autorizadorId = item.autorizadorId;
                        pagamento.codigoImpressora = item.codigoImpressora;
                        pagamento.contadorDocumento = item.contadorDocumento;
                        pagamento.coo = item.coo;
                        pagamento.data = item.data;
                        pagamento.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        pagamento.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        pagamento.funcionarioId = item.funcionarioId;
                        pagamento.hora = item.hora;
                        pagamento.idExterno = item.idExterno;
                        pagamento.lojaId = item.lojaId;
                        pagamento.numeroCaixa = item.numeroCaixa;
                        pagamento.numeroEquipamento = item.numeroEquipamento;
                        pagamento.sequencial = item.sequencial;
                        pagamento.sequencialOperador = item.sequencialOperador;
                        pagamento.serieEquipamento = item.serieEquipamento;
                        pagamento.valor = item.valor;
                        
                        // Each returned-coupon id becomes its own DevolucaoPagamento row on the
                        // payment. A null list is skipped, and an empty one adds nothing. A new
                        // Pagamento must already hold a non-null collection here, or Add throws.
                        if (item.devolucoesDeCupomIds != null) { 
                        foreach (var devolucaoCupomId in item.devolucoesDeCupomIds)
                        {
                                DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = devolucaoCupomId;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                        }
                        }

                        if (item.finalizacoes != null)
                        {
                            foreach (FinalizacaoPagamentoResponse finalizacao in item.finalizacoes)
                            {
                                // The mapper copies the finalization, including its remote id,
                                // into the new entity.
                                FinalizacaoPagamento finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacao);

                                // The remote id is moved to FinalizacaoPagamentoId first. The next
                                // line then clears id, so the remote value is kept without serving
                                // as this row's own key.
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacao.id;

                                finalizacaoPagamento.id = 0;

                                // The finalization is attached to the payment and saved with it
                                // through the single Adicionar call below, not through a
                                // repository of its own.
                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                                
                            }
                        }

                        if (item.itensPagamento != null)
                        {
                            foreach (ItemPagamentoResponse itemPagamentoResponse in item.itensPagamento)
                            {
                                // Unlike finalizations, payment items keep whatever id the mapper
                                // gives them: no remote id is moved aside, and id is not reset.
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
                        // The payment goes to the repository with its returned-coupon rows,
                        // finalizations and items attached, in one call.
                        _pagamentoRepositorio.Adicionar(pagamento);


                    }
                    // This advances by the server's count and not by the 500 requested. If the
                    // server caps pages at 100, the offsets go 0, 100, 200 and so on.
                    inicio = inicio + pagamentoPagina.count;
                } while (inicio < pagamentoPagina.total); ;
            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region RECEBIMENTO
            try
            {
                // The receipt section resumes from the receipt repository's own offset for this
                // subscriber.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse recebimentoPagina = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Like most calls, this one passes only token and offset, with no page size.
                    recebimentoPagina = clienteDados.PDVRecebimento(authentication.accessToken, inicio).Result;
                    foreach (var item in recebimentoPagina.items)
                    {
                        // The receipt is built by hand like the payment. Its fields are copied one
                        // by one from the response.
                        Recebimento recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is cleared to null before the remote id is stored in
                        // idVarejoFacil, so the two members never carry the same value on a new
                        // receipt.
                        recebimento.RecebimentoId = null; 
                        recebimento.idVarejoFacil = item.id;
                        recebimento.idExterno = item.idExterno;
                        recebimento.sequencial = item.sequencial;
                        recebimento.numeroCaixa = item.numeroCaixa;
                        recebimento.data = item.data;
                        recebimento.lojaId = item.lojaId;
                        recebimento.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        recebimento.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        recebimento.funcionarioId = item.funcionarioId;
                        recebimento.autorizadorId = item.autorizadorId;
                        recebimento.codigoImpressora = item.codigoImpressora;
                        recebimento.contadorDocumento = item.contadorDocumento;
                        recebimento.coo = item.coo;
                        recebimento.numeroEquipamento = item.numeroEquipamento;
                        recebimento.sequencialOperador = item.sequencialOperador;
                        recebimento.serieEquipamento = item.serieEquipamento;
                        recebimento.valor = item.valor;
                        if (item.finalizacoes != null)
                        {
                            // A null finalization list is skipped. Each entry becomes a child row
                            // on this receipt.
                            foreach(FinalizacaoRecebimentoResponse finalizacao in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(finalizacao);
                                // The remote id of the finalization goes to FinalizacaoRecebimentoId. The
                                // key is then zeroed so the database generates it.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = finalizacao.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }

                        if (item.itensRecebimento != null)
                        { 
                        foreach(ItemRecebimentoResponse itemrecebimentoresponse in item.itensRecebimento)
                        { 
                            // Receipt items follow the same steps as finalizations: the remote id
                            // is kept in ItemRecebimentoId, and id is reset to 0 afterwards.
                            ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(itemrecebimentoresponse);
                                itemRecebimento.ItemRecebimentoId = itemrecebimentoresponse.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                        }
                        }
                       
                        // The receipt and both child lists are handed over in one Adicionar call.
                        _recebimentoRepositorio.Adicionar(recebimento);


                    }
                    // The loop ends once inicio reaches or passes the total from the last page
                    // fetched.
                    inicio = inicio + recebimentoPagina.count;
                } while (inicio < recebimentoPagina.total); ;
            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region DEVOLUCAO CUPOM
            try
            {
                // Returned coupons resume from the offset stored for this subscriber by their own
                // repository.
                int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The coupon-return endpoint takes only token and offset.
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(authentication.accessToken, inicio).Result;
                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        // These rows are fully mapped. Only the remote id and owner are set
                        // afterwards, and no child collections are filled here.
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }
                    // This uses the same offset rule as the other sections: add the count, and
                    // stop at total.
                    inicio = inicio + devolucaoCupomPagina.count;
                } while (inicio < devolucaoCupomPagina.total);
            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion

            #region LOJA
            try
            {
                // Store import runs before the sales section, whose CNPJ lookup goes through this
                // same store repository.
                int inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaResponse = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Each page of stores is fetched with a new token and the current offset.
                    lojaResponse = clienteDados.Loja(authentication.accessToken, inicio).Result;
                    foreach (ItemLoja item in lojaResponse.items)
                    {
                        // The store is built by hand, and its location list is filled before its
                        // scalar fields. Nothing reads those fields in between, so the order has
                        // no effect.
                        Loja loja = new Loja();

                        // The list is checked for null here, like the id lists in the payment and
                        // product blocks. A store whose list is null is stored without location
                        // rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var locaisDaLoja in item.locaisDaLojaId)
                            {
                                // Each location id becomes its own LocaisDaLojaId row. A new Loja
                                // must already hold a non-null locaisDaLojaId collection, or Add
                                // throws.
                                LocaisDaLojaId locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = locaisDaLoja;
                                loja.locaisDaLojaId.Add(locaisDaLojaId);
                            }
                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // This is the one field in this block whose name differs between response
                        // and entity: atividadeEconomica is stored as atividadeEconomicaEnum.
                        loja.atividadeEconomicaEnum = item.atividadeEconomica;
                        loja.ativo = item.ativo;
                        loja.bairro = item.bairro;
                        loja.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        loja.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        loja.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        loja.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        loja.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        loja.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        loja.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        loja.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        loja.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        loja.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        loja.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        loja.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        loja.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        loja.cei = item.cei;
                        loja.cep = item.cep;
                        loja.chaveDoServer = item.chaveDoServer;
                        loja.codigoIbge = item.codigoIbge;
                        loja.codigoPais = item.codigoPais;
                        loja.codReceitaCOFINS = item.codReceitaCOFINS;
                        loja.codReceitaICMS = item.codReceitaICMS;
                        loja.codReceitaICMSST = item.codReceitaICMSST;
                        loja.codReceitaPIS = item.codReceitaPIS;
                        loja.codRecolherICMSST = item.codRecolherICMSST;
                        loja.cofins = item.cofins;
                        loja.complemento = item.complemento;
                        loja.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        loja.conciliadora = item.conciliadora;
                        loja.contaDeEmailId = item.contaDeEmailId;
                        loja.controlaCartao = item.controlaCartao;
                        loja.controlaValidade = item.controlaValidade;
                        loja.cpp = item.cpp;
                        loja.crt = item.crt;
                        loja.csll = item.csll;
                        loja.descricaoMunicipio = item.descricaoMunicipio;
                        loja.ecommerce = item.ecommerce;
                        loja.email = item.email;
                        loja.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        loja.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        loja.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        loja.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        loja.faixaFinal = item.faixaFinal;
                        loja.faixaInicial = item.faixaInicial;
                        loja.fantasia = item.fantasia;
                        loja.faturamedoInicial = item.faturamedoInicial;
                        loja.fax = item.fax;
                        loja.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        loja.holdingId = item.holdingId;
                        loja.homePage = item.homePage;
                        loja.icms = item.icms;
                        loja.idExterno = item.idExterno;
                        loja.inscricaoMunicipal = item.inscricaoMunicipal;
                        loja.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        loja.ip = item.ip;
                        loja.ipi = item.ipi;
                        loja.irpj = item.irpj;
                        loja.iss = item.iss;
                        loja.logradouro = item.logradouro;
                        loja.matriz = item.matriz;
                        loja.meses = item.meses;
                        loja.metroQuadrado = item.metroQuadrado;
                        loja.mix = item.mix;
                        loja.nome = item.nome;
                        loja.numero = item.numero;
                        loja.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        loja.numeroDoDocumento = item.numeroDoDocumento;
                        loja.orgaoExpedidor = item.orgaoExpedidor;
                        loja.perfilFiscal = item.perfilFiscal;
                        loja.pis = item.pis;
                        loja.pontoReferencia = item.pontoReferencia;
                        loja.porta = item.porta;
                        loja.precoAplicado = item.precoAplicado;
                        loja.ramoAtuacaoId = item.ramoAtuacaoId;
                        loja.redeSocial = item.redeSocial;
                        loja.regimeEstadual = item.regimeEstadual;
                        loja.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        loja.regimeFederal = item.regimeFederal;
                        loja.regimeMunicipal = item.regimeMunicipal;
                        loja.sigla = item.sigla;
                        loja.suframa = item.suframa;
                        loja.telefone1 = item.telefone1;
                        loja.telefone2 = item.telefone2;
                        loja.tipo = item.tipo;
                        loja.tipoContribuinte = item.tipoContribuinte;
                        loja.tokenBRWS = item.tokenBRWS;
                        loja.tokenNetpoints = item.tokenNetpoints;
                        loja.twitter = item.twitter;
                        loja.uf = item.uf;
                        loja.validarIcms = item.validarIcms;
                        loja.validarPisCofins = item.validarPisCofins;
                        loja.versaoDoPDV = item.versaoDoPDV;
                        loja.versaoDoServer = item.versaoDoServer;
                        loja.versaoNFe = item.versaoNFe;
                        
                        // The store goes to the repository with its location rows attached.
                        _lojaRepositorio.Adicionar(loja);
                    }
                    // A page whose count is 0 while the offset is still below total sends the same
                    // request again.
                    inicio = inicio + lojaResponse.count;
                } while (inicio < lojaResponse.total);
            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion

            #region PRECO
            try
            {
                // Price import resumes from the price repository's offset for this subscriber.
                int inicio = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoResponse = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    precoResponse = clienteDados.ProdutoPreco(authentication.accessToken, inicio).Result;

                    foreach (var item in precoResponse.items)
                    {
                        // Prices are mapped in full, then tied to the subscriber and their remote
                        // id.
                        Preco preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }
                    // This follows the same paging rule as every other section.
                    inicio = inicio + precoResponse.count;
                } while (inicio < precoResponse.total);
            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region GENERO
            try
            {
                // Genre import resumes from its own repository offset, like prices and costs.
                int inicio = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoResponse = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoResponse = clienteDados.ProdutoGenero(authentication.accessToken, inicio).Result;
                    foreach (var item in generoResponse.items)
                    {
                        // After mapping, only the remote id and the owner are set.
                        Genero genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }
                    // This stops once the offset reaches the total of the last page.
                    inicio = inicio + generoResponse.count;
                } while (inicio < generoResponse.total);
            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region CUSTO
            try
            {
                // Cost import has the same shape as the genre section, with its own repository
                // offset.
                int inicio = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoResponse = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoResponse = clienteDados.ProdutoCusto(authentication.accessToken, inicio).Result;
                    foreach (var item in custoResponse.items)
                    {
                        // Costs are mapped in full, then given their remote id and owner.
                        Custo custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        _custoRepositorio.Adicionar(custo);
                    }
                    // The offset grows by the reported count.
                    inicio = inicio + custoResponse.count;
                } while (inicio < custoResponse.total);
            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region PRODUTO
            try
            {
                // Product import resumes from the product repository's offset for this subscriber.
                int inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoPagina = clienteDados.ProdutoProduto(authentication.accessToken, inicio).Result;
                    foreach (var item in produtoPagina.items)
                    {
                        // The product is built by hand, with scalar fields copied one by one, and
                        // then its child collections are filled from the response lists.
                        Produto produto = new Produto();
                        produto.assinante = assinante;
                        produto.idVarejoFacil = item.id;
                        produto.altura = item.altura;
                        produto.ativoNoEcommerce = item.ativoNoEcommerce;
                        produto.atualizaFamilia = item.atualizaFamilia;
                        produto.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        produto.cest = item.cest;
                        produto.codigoANP = item.codigoANP;
                        produto.codigoInterno = item.codigoInterno;
                        produto.comissaoCapitacao = item.comissaoCapitacao;
                        produto.comissaoProducao = item.comissaoProducao;
                        produto.comissaoVenda = item.comissaoVenda;
                        produto.compoeTotalDaNota = item.compoeTotalDaNota;
                        produto.composicao = item.composicao;
                        produto.comprimento = item.comprimento;
                        produto.controlaEstoque = item.controlaEstoque;
                        produto.controlaNumeroSerie = item.controlaNumeroSerie;
                        produto.controlaValidade = item.controlaValidade;
                        produto.custoMedio = item.custoMedio;
                        produto.dataAlteracao = item.dataAlteracao;
                        produto.dataInclusao = item.dataInclusao;
                        produto.dataSaida = item.dataSaida;
                        produto.descontoMaximo1 = item.descontoMaximo1;
                        produto.descontoMaximo2 = item.descontoMaximo2;
                        produto.descontoMaximo3 = item.descontoMaximo3;
                        produto.descricao = item.descricao;
                        produto.descricaoReduzida = item.descricaoReduzida;
                        produto.descricaoVariavel = item.descricaoVariavel;
                        produto.diasDeSeguranca = item.diasDeSeguranca;
                        produto.endereco = item.endereco;
                        produto.enviaBalanca = item.enviaBalanca;
                        produto.fatorBonificacao = item.fatorBonificacao;
                        produto.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        produto.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        produto.finalidadeProduto = item.finalidadeProduto;
                        produto.foraDeLinha = item.foraDeLinha;
                        produto.fornecedorId = item.fornecedorId;
                        produto.frenteLoja = item.frenteLoja;
                        produto.funcionarioId = item.funcionarioId;
                        produto.generoId = item.generoId;
                        produto.grupoId = item.grupoId;
                        produto.identificadorDeOrigem = item.identificadorDeOrigem;
                        produto.idExterno = item.idExterno;
                        produto.imagem = item.imagem;
                        produto.incentivoZonaFranca = item.incentivoZonaFranca;
                        produto.incidenciaIPI = item.incidenciaIPI;
                        produto.indiceAT = item.indiceAT;
                        produto.ipi = item.ipi;
                        produto.itensEmbalagem = item.itensEmbalagem;
                        produto.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        produto.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        produto.largura = item.largura;
                        produto.localDeImpressaoId = item.localDeImpressaoId;
                        produto.marcaId = item.marcaId;
                        produto.medidaReferencial = item.medidaReferencial;
                        produto.mix = item.mix;
                        produto.modelo = item.modelo;
                        produto.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        produto.naturezaId = item.naturezaId;
                        produto.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        produto.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        produto.pagaComissao = item.pagaComissao;
                        produto.percentualPerda = item.percentualPerda;
                        produto.permiteDesconto = item.permiteDesconto;
                        produto.pesoBruto = item.pesoBruto;
                        produto.pesoLiquido = item.pesoLiquido;
                        produto.pesoVariavel = item.pesoVariavel;
                        produto.precoVariavel = item.precoVariavel;
                        produto.producao = item.producao;
                        produto.produtoDestinoId = item.produtoDestinoId;
                        produto.qtdMaximaVenda = item.qtdMaximaVenda;
                        produto.quantidadeComposto = item.quantidadeComposto;
                        produto.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        produto.secaoId = item.secaoId;
                        produto.situacaoFiscalId = item.situacaoFiscalId;
                        produto.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        produto.subgrupoId = item.subgrupoId;
                        produto.tabelaA = item.tabelaA;
                        produto.textoDaReceita = item.textoDaReceita;
                        produto.tipoAgregacao = item.tipoAgregacao;
                        produto.tipoBonificacao = item.tipoBonificacao;
                        produto.tipoFatorKit = item.tipoFatorKit;
                        produto.tipoIPI = item.tipoIPI;
                        produto.tributacaoId = item.tributacaoId;
                        produto.unidadeDeCompra = item.unidadeDeCompra;
                        produto.unidadeDeReferencia = item.unidadeDeReferencia;
                        produto.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        produto.unidadeDeVenda = item.unidadeDeVenda;
                        produto.validade = item.validade;
                        produto.validadeMinima = item.validadeMinima;
                        produto.valorAgregacao = item.valorAgregacao;
                        produto.associacao = item.associacao;
                        // Application ids are wrapped one per row in AplicacoesIds. A null list
                        // adds no rows.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var aplicacaoId in item.aplicacoesIds)
                            {
                                AplicacoesIds aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = aplicacaoId;
                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }
                        }
                        // Characteristic ids are wrapped in the same way, one CaracteristicasIds
                        // row per id.
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var caracteristicaId in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = caracteristicaId;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }

                        if (item.componentes != null)
                        {
                            foreach (var componenteProduto in item.componentes)
                            {
                                // Components keep their remote id in ComponenteId and clear id to
                                // null. Assigning null means this id type is nullable, unlike the
                                // int ids reset to 0 on finalizations and items.
                                Componente componente = _mapper.Map<Componente>(componenteProduto);
                                componente.ComponenteId = componenteProduto.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }
                        }
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var regime in item.regimesDoProduto)
                            {
                                // Regimes, tariffs and stock rows are added exactly as the mapper
                                // produces them, with no id moved aside or reset.
                                RegimeEstadualProduto regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(regime);
                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (var pauta in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaDoProduto = _mapper.Map<PautaDoProduto>(pauta);
                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var estoque in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoque);
                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var impostoFederal in item.itensImpostosFederais)
                            {
                                // Federal tax items follow the component pattern: the remote id
                                // goes to ItemImpostoFederalId, and id is cleared to null.
                                ItemImpostoFederal itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(impostoFederal);
                                itemImpostoFederal.ItemImpostoFederalId = impostoFederal.id;
                                itemImpostoFederal.id = null;
                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }
                        // The product is handed to the repository with all its child rows in one
                        // call.
                        _produtoRepositorio.Adicionar(produto);
                    }
                    inicio = inicio + produtoPagina.count;
                } while (inicio < produtoPagina.total);
            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region SECAO E SUBGRUPOS E GRUPOS
            // The sections, their groups and their subgroups share this one try block. An
            // exception anywhere inside, even while fetching the subgroups of one group, skips
            // every group and subgroup not yet processed.
            try
            {
                // Only section paging resumes from a stored offset. Group and subgroup paging
                // below always starts from zero.
                int inicio = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoPagina = clienteDados.ProdutoSecao(authentication.accessToken, inicio).Result;
                    foreach (var item in secaoPagina.items)
                    {
                        Secao secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // The remote id is stored as a string, the form in which it is later
                        // passed to the group request.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        // A section is added only when ValidarId returns true for its string id
                        // and this subscriber.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {

                            _secaoRepositorio.Adicionar(secao);
                        }

                    }
                    inicio = inicio + secaoPagina.count;
                } while (inicio < secaoPagina.total);
                // Every section is read back and filtered in memory to this subscriber, including
                // sections stored in earlier runs. Groups are therefore requested for every stored
                // section, not only those added now.
                List<Secao> secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();

                foreach (var item in secoes)
                {
                    // This starts from 0 for each section, so every run requests all groups again,
                    // and only ValidarId decides which of them are added.
                    int inicioGrupo = 0;
                    GrupoResponse grupoPagina = null;
                    do
                    {
                        authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Groups are requested per section, using the section's stored string id.
                        grupoPagina = clienteDados.Grupo(authentication.accessToken, item.idVarejoFacil, inicioGrupo).Result;
                        foreach (var itemGrupo in grupoPagina.items)
                        {
                            Grupo grupo = _mapper.Map<Grupo>(itemGrupo);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);
                            // The check also takes secaoId, so the same group id is checked
                            // separately under each section.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }
                        inicioGrupo = inicioGrupo + grupoPagina.count;
                    } while (inicioGrupo < grupoPagina.total);

                }
                // Groups are read back the same way as sections: all of them, filtered to this
                // subscriber, including older ones.
                List<Grupo> grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();
                foreach (var grupo in grupos)
                {
                    int inicioSubGrupo = 0;
                    SubGrupoResponse subGrupoResponse = null;
                    do
                    {
                        authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Subgroups need both the group's remote id and its section id, converted
                        // to a string. The mapped group must therefore carry secaoId.
                        subGrupoResponse = clienteDados.SubGrupo(authentication.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;
                        foreach (var itemSubGrupo in subGrupoResponse.items)
                        {
                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(itemSubGrupo);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);
                            // As with groups, the section id is part of this check.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {

                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }
                        // This advances by the reported count until the total for this group is
                        // reached.
                        inicioSubGrupo = inicioSubGrupo + subGrupoResponse.count;
                    } while (inicioSubGrupo < subGrupoResponse.total);

                }

            }
            catch (Exception Ex)
            {

                erros.Add(Ex.Message);
            }

            #endregion

            #region VENDA ITEMS
            try
            {
                // Sales import resumes from the sales repository's offset for this subscriber.
                int inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaResponse = null;
                do
                {
                    authentication = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // This call requests pages of 250, half the size requested for payments. The
                    // loop still advances by the returned count.
                    vendaResponse = clienteDados.VendaCuponFiscal(authentication.accessToken, inicio, 250).Result;
                    foreach (var item in vendaResponse.items)
                    {
                        Venda venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store's CNPJ is looked up by lojaId and subscriber, then converted
                        // to a long. If the conversion throws, the sales section stops at this
                        // sale.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's CNPJ is converted the same way for every sale, so a
                        // value that cannot be converted fails the first sale of the section.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;
                        if (item.itensVenda != null)
                        {
                            foreach(var itemVendaResponse in item.itensVenda)
                            {
                                // Each sale item keeps its remote id in ItemVendaId and also
                                // records its parent sale's remote id. Its id is then reset to 0.
                                ItemVenda itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                itemVenda.ItemVendaId = itemVendaResponse.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }
                        // The sale goes to the repository with its items attached.
                        _vendaRepositorio.Adicionar(venda);
                    }
                    inicio = inicio + vendaResponse.count;
                } while (inicio < vendaResponse.total);
            }
            catch (Exception Ex)
            {

                // Sales are the last section. The messages collected by now decide between the 200
                // and 400 answers.
                erros.Add(Ex.Message);
            }
            #endregion

            // Ok is returned only when every section worked; otherwise 400 carries the messages of
            // the sections that failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    
    }
}
