/*
 * Copies data for one configured store account from a remote retail API into local repositories,
 * all inside one GET action. The subscriber is loaded first, because every later record is
 * attached to it and its CNPJ is read by the sales step. The other resources then run as separate
 * sections in a fixed order. Stores come before sales, since each sale looks up its store's CNPJ
 * through the store repository, and sections come before groups, which come before subgroups. Each
 * paged section starts at an offset its repository supplies, fetches a fresh token for each page,
 * maps the items to entities and advances by the page's count until it reaches the reported total.
 * All sections share the subscriber, the token variable and one error list, so a failing section
 * records its message and the next section still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Runs the whole import synchronously. Every remote and repository task is waited on with
        /// .Result, so the request thread stays busy until the last section ends. The answer is 400
        /// with a single message if the subscriber step fails, 400 with the list of collected
        /// messages if any later section failed, and 200 with no body otherwise.
        /// </summary>
        [HttpGet("api/APIVarejoFacilPATIO_NORTE_SAO_LUIS_MA")]
        public ActionResult APIVarejoFacilPATIO_NORTE_SAO_LUIS_MA()
        {
            // Both clients are built from the same configured base URL. apiBase has no suffix and
            // is only passed to ApiRoutes.auth to obtain tokens. api adds "v1" by plain string
            // concatenation, so any separator has to be part of the configured value: a base
            // ending in "/api/" gives "/api/v1", while "/api" would give "/apiv1".
            var apiBase = Refit.RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:PATIO_NORTE_SAO_LUIS_MA"]);
            var api = Refit.RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:PATIO_NORTE_SAO_LUIS_MA"] + "v1");

            // The user and password are read once under the same store key, and every token
            // request in every section reuses them.
            var usuario = _configuration["VarejoFacilUsuario:PATIO_NORTE_SAO_LUIS_MA"];
            var senha = _configuration["VarejoFacilSenha:PATIO_NORTE_SAO_LUIS_MA"];
            // This token is overwritten before every page request below, because each paging loop
            // calls ApiRoutes.auth again. The subscriber request that follows takes no token.
            var auth = ApiRoutes.auth(apiBase, usuario, senha);

            #region Assinante
            // Stays null if the subscriber request or the mapping throws, and then the endpoint
            // answers 400 without running any later section.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // .Result blocks until the response arrives. A failed request surfaces as an
                // exception, which the catch below turns into an immediate 400.
                var assinanteResponse = api.Assinante().Result;

                // The mapper fills the subscriber's fields. The remote id is then copied by hand
                // into idVarejoFacil, the field every section uses to hold the remote record's id.
                assinante = _mapper.Map<Assinante>(assinanteResponse);

                assinante.idVarejoFacil = assinanteResponse.id;

                // The subscriber is added only when ValidarId returns true for its remote id. When
                // it returns false, nothing is added and the code goes on to the lookup below.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // The mapped object is replaced by whatever the repository returns for the same
                // CNPJ. Every later section therefore attaches its records to the repository's
                // instance, whether or not that instance was added in this run. The sales section
                // also reads cnpj from this object.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception ex)
            {
                // Unlike every later section, a failure here ends the action at once with the
                // exception's message. No paged section ever runs without a subscriber.
                return BadRequest(ex.Message);
            }
            #endregion

            #region Devolucoes
            // This try block covers only this section. Any exception from the token call, the
            // remote call, the mapping or the repository ends this section alone, and control
            // moves to the catch below.
            try
            {
                // The first offset comes from the repository for this subscriber rather than from
                // zero. Every paged section below starts this way, except groups and subgroups,
                // which start at zero for each parent.
                var ultimoValor = _devolucaoRepositorio.PegarUltimoValor(assinante);

                DevolucaoResponse devolucaoPagina = null;
                // This is the paging rule used by each loop in this action: request at the offset,
                // add the page's count, and stop once the offset is no longer below the total. For
                // example, with a start of 0, pages of 500, 500 and 200, and a total of 1200, the
                // requests go out at offsets 0, 500 and 1000. After that, 1200 < 1200 is false and
                // the loop ends. Because this is a do-while, at least one request is always made,
                // even when the start already equals the total.
                do
                {
                    // A token is fetched again for every page. No page uses a token kept from an
                    // earlier page.
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    devolucaoPagina = api.FinanceiroMotivoDevolucao(auth.accessToken, ultimoValor).Result;

                    // Each item is mapped, given its remote id and the subscriber, and passed to
                    // Adicionar. There is no ValidarId check here, unlike the subscriber,
                    // sections, groups and subgroups.
                    foreach (var item in devolucaoPagina.items)
                    {
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);

                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;

                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // The offset grows by the number of items the page reports, not by a fixed
                    // page size. A short last page therefore still lands the offset on the total.
                    ultimoValor += devolucaoPagina.count;
                }
                while (ultimoValor < devolucaoPagina.total);
            }
            catch (Exception ex)
            {
                // The message is recorded and the import moves on to the next section. Items
                // already passed to Adicionar before the failure are not undone here. Task.Result
                // wraps a failed request in an AggregateException, so for such failures the
                // recorded text is the wrapper's message, not the inner one.
                erros.Add(ex.Message);
            }
            #endregion

            #region Categoria Financeira
            try
            {
                // Financial categories use the same scheme as returns: a repository offset, a
                // token for each page, mapping, the remote id and subscriber set, and no ValidarId
                // check.
                var ultimoValor = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);

                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    categoriaFinanceiraPagina = api.FinanceiroCategoria(auth.accessToken, ultimoValor).Result;

                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        CategoriaFinanceira financeiroCategoria = _mapper.Map<CategoriaFinanceira>(item);

                        financeiroCategoria.assinante = assinante;
                        financeiroCategoria.idVarejoFacil = item.id;

                        _categoriaFinanceiraRepositorio.Adicionar(financeiroCategoria);
                    }

                    ultimoValor += categoriaFinanceiraPagina.count;
                }
                while (ultimoValor < categoriaFinanceiraPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Pagamentos
            try
            {
                // The payment offset is read from the payment repository for this subscriber,
                // independent of every other section's offset.
                var ultimoValor = _pagamentoRepositorio.PegarUltimoValor(assinante);

                PDVPagamentoResponse pagamentoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    // Pages of 500 are requested here. The offset still advances by the count the
                    // page reports, so the loop also works if the server sends fewer items.
                    pagamentoPagina = api.PDVPagamento(auth.accessToken, ultimoValor, 500).Result;

                    foreach (var item in pagamentoPagina.items)
                    {
                        // Payments are built by hand instead of mapped: the scalar fields are
                        // copied one by one, and three child lists are filled below. Each remote
                        // list is skipped when it is null, while an empty list adds nothing. The
                        // entity's own lists are used directly with Add.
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

                        // The null check is needed because iterating a null list would throw and
                        // end the whole payments section.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolucao in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();

                                // Each returned-coupon id becomes its own DevolucaoPagamento row,
                                // which holds only that id.
                                devolucaoPagamento.IdDevolucao = devolucao;

                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }

                        // Finalizations are mapped one by one and attached to this payment before
                        // it is added, so they go to the repository together with their parent.
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacoesPagamento in item.finalizacoes)
                            {
                                FinalizacaoPagamento finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacoesPagamento);

                                // The remote finalization id is kept in FinalizacaoPagamentoId,
                                // and id is set to 0. The mapped remote id therefore never stands
                                // in as the local key.
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacoesPagamento.id;

                                finalizacaoPagamento.id = 0;

                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }

                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are attached exactly as mapped. No id is moved or
                                // reset for them, unlike finalizations.
                                var itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);

                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }

                        // A single Adicionar call receives the payment together with all three
                        // child lists.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }

                    // The do-while condition reads pagamentoPagina from the last response, so the
                    // total can change between pages and the loop follows the latest value.
                    ultimoValor += pagamentoPagina.count;
                }
                while (ultimoValor < pagamentoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region PDVRecebimento
            try
            {
                // Receipts resume from their own repository offset for this subscriber.
                var ultimoValor = _recebimentoRepositorio.PegarUltimoValor(assinante);

                PDVRecebimentoResponse recebimentoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    // No page size is passed here, unlike the payment and sales requests.
                    recebimentoPagina = api.PDVRecebimento(auth.accessToken, ultimoValor).Result;

                    foreach (var item in recebimentoPagina.items)
                    {
                        // Like payments, receipts are copied field by field, with two child lists
                        // filled below, each skipped when null.
                        Recebimento recebimento = new Recebimento();

                        recebimento.assinante = assinante;

                        // RecebimentoId is cleared explicitly. The remote id goes to idVarejoFacil
                        // on the next line instead.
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
                            foreach (var finalizacoesRecebimento in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacao = _mapper.Map<FinalizacaoRecebimento>(finalizacoesRecebimento);

                                // The remote finalization id is stored in FinalizacaoRecebimentoId, and id
                                // is reset to 0 so the database assigns the key.
                                finalizacao.FinalizacaoRecebimentoId = finalizacoesRecebimento.id;

                                finalizacao.id = 0;

                                recebimento.finalizacoes.Add(finalizacao);
                            }
                        }

                        // Receipt items are treated like finalizations and unlike payment items.
                        // The remote id moves to ItemRecebimentoId, and id is reset to 0 before
                        // the item is attached.
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);

                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;

                                itemRecebimento.id = 0;

                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        // The receipt, with its finalizations and items, is added in one call
                        // without a ValidarId check.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    ultimoValor += recebimentoPagina.count;
                }
                while (ultimoValor < recebimentoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Devolucao Cupom
            try
            {
                // Coupon returns use their own repository offset for this subscriber.
                var ultimoValor = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);

                DevolucaoCupomResponse devolucaoCupomPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    // As with the other sections, a page that throws lands in this section's
                    // catch. Items from earlier pages have already been passed to Adicionar by
                    // then.
                    devolucaoCupomPagina = api.PDVTrocasDevolucaoCupon(auth.accessToken, ultimoValor).Result;

                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);

                        // The remote id and subscriber are set after mapping, the same pattern
                        // used for returns, categories, prices, genres and costs.
                        devolucaoCupom.idVarejoFacil = item.id;

                        devolucaoCupom.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }

                    ultimoValor += devolucaoCupomPagina.count;
                }
                while (ultimoValor < devolucaoCupomPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Lojas
            try
            {
                // Stores have to be loaded before sales, because the sales section resolves each
                // sale's store CNPJ through this repository.
                var ultimoValor = _lojaRepositorio.PegarUltimoValor(assinante);

                LojaResponse lojaPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    lojaPagina = api.Loja(auth.accessToken, ultimoValor).Result;

                    foreach (var item in lojaPagina.items)
                    {
                        // Stores are built by hand. The location child rows are created first and
                        // the scalar fields copied afterwards. Both steps only write to this new
                        // object, so their order has no effect.
                        Loja loja = new Loja();

                        // Each store location id becomes its own child row. Like the other child
                        // lists, a null list is skipped here.
                        if (item.locaisDaLojaId != null)
                            foreach (var locaisDaLojaId in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId locaisLojaId = new LocaisDaLojaId();

                                locaisLojaId.idLoja = locaisDaLojaId;

                                loja.locaisDaLojaId.Add(locaisLojaId);
                            }

                        loja.assinante = assinante;

                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // This is the only copied field whose name differs between the two sides:
                        // the remote atividadeEconomica value is stored in atividadeEconomicaEnum.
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

                        // Each store goes to Adicionar without a ValidarId check, the same as the
                        // other paged sections that have none.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    ultimoValor += lojaPagina.count;
                }
                while (ultimoValor < lojaPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Preco
            try
            {
                // Prices resume from their own repository offset for this subscriber.
                var ultimoValor = _precoRepositorio.PegarUltimoValor(assinante);

                PrecoResponse precoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    precoPagina = api.ProdutoPreco(auth.accessToken, ultimoValor).Result;

                    foreach (var item in precoPagina.items)
                    {
                        // Prices are fully mapped. Only the subscriber and the remote id are set
                        // by hand afterwards.
                        Preco preco = _mapper.Map<Preco>(item);

                        preco.assinante = assinante;

                        preco.idVarejoFacil = item.id;

                        _precoRepositorio.Adicionar(preco);
                    }

                    ultimoValor += precoPagina.count;
                }
                while (ultimoValor < precoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Genero

            try
            {
                // Genres use the same scheme: a repository offset, a token for each page, mapping,
                // and Adicionar with no check.
                var ultimoValor = _generoRepositorio.PegarUltimoValor(assinante);

                GeneroResponse generoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    generoPagina = api.ProdutoGenero(auth.accessToken, ultimoValor).Result;

                    foreach (var item in generoPagina.items)
                    {
                        Genero genero = _mapper.Map<Genero>(item);

                        genero.idVarejoFacil = item.id;

                        genero.assinante = assinante;

                        _generoRepositorio.Adicionar(genero);
                    }

                    ultimoValor += generoPagina.count;
                }
                while (ultimoValor < generoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Custos

            try
            {
                // Costs follow the same scheme as genres and prices.
                var ultimoValor = _custoRepositorio.PegarUltimoValor(assinante);

                CustoResponse custoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    custoPagina = api.ProdutoCusto(auth.accessToken, ultimoValor).Result;

                    foreach (var item in custoPagina.items)
                    {
                        Custo custo = _mapper.Map<Custo>(item);

                        custo.idVarejoFacil = item.id;

                        custo.assinante = assinante;

                        _custoRepositorio.Adicionar(custo);
                    }

                    ultimoValor += custoPagina.count;
                }
                while (ultimoValor < custoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region Produto

            try
            {
                // Products resume from their own repository offset for this subscriber.
                var ultimoValor = _produtoRepositorio.PegarUltimoValor(assinante);

                ProdutoResponse produtoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    produtoPagina = api.ProdutoProduto(auth.accessToken, ultimoValor).Result;

                    foreach (var item in produtoPagina.items)
                    {
                        // Products are copied field by field, then seven child collections are
                        // filled from the remote lists. Each collection is skipped when its list
                        // is null.
                        Produto produto = new Produto();


                        // The subscriber is set before anything else, so every product row carries
                        // its owner.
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

                        //coleção de aplicações
                        if (item.aplicacoesIds != null)
                        {
                            // Each application id is wrapped in its own AplicacoesIds row, which
                            // holds just that value.
                            foreach (var itemAplicacoesIds in item.aplicacoesIds)
                            {
                                AplicacoesIds aplicacoesIds = new AplicacoesIds();

                                aplicacoesIds.aplicacoesIds = itemAplicacoesIds;
                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }
                        }

                        //coleção caracteristicasIds
                        if (item.caracteristicasIds != null)
                        {
                            // Characteristic ids are wrapped one per CaracteristicasIds row, the
                            // same way as application ids.
                            foreach (var itemCaracteristicasIds in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds = new CaracteristicasIds();

                                caracteristicasIds.caracteristicasIds = itemCaracteristicasIds;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }

                        //coleção componentes
                        if (item.componentes != null)
                        {
                            foreach (var itemComponentes in item.componentes)
                            {
                                // Components are mapped, then their remote id is moved out of the
                                // key field, as the next two steps show.
                                Componente componente = _mapper.Map<Componente>(itemComponentes);

                                componente.ComponenteId = itemComponentes.id;

                                // The remote component id stays in ComponenteId, and id is cleared
                                // to null rather than 0, as this entity's id accepts null.
                                componente.id = null;

                                produto.Componentes.Add(componente);
                            }
                        }

                        //coleção RegimeEstadualProduto
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var itemRegimeEstadualProduto in item.regimesDoProduto)
                            {
                                // State regime, tariff and stock rows are attached exactly as
                                // mapped, with no id moved or cleared. The same holds for the two
                                // collections that follow.
                                RegimeEstadualProduto regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(itemRegimeEstadualProduto);

                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }

                        //coleção pautasDoProduto
                        if (item.pautasDoProduto != null)
                        {
                            foreach (var itemPautaDoProduto in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaDoProduto = _mapper.Map<PautaDoProduto>(itemPautaDoProduto);

                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }

                        //coleção estoqueDoProduto
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var itemEstoqueDoProduto in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(itemEstoqueDoProduto);

                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        //coleção itensImpostosFederais
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var itemItemImpostoFederal in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(itemItemImpostoFederal);

                                // Federal tax items keep the remote id in ItemImpostoFederalId.
                                // Like components, their id is then cleared to null.
                                itemImpostoFederal.ItemImpostoFederalId = itemItemImpostoFederal.id;

                                itemImpostoFederal.id = null;

                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }

                        // The product and all its child rows go to Adicionar in one call, with no
                        // ValidarId check.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    // The offset moves by the product page's reported count, as in every other
                    // paged section.
                    ultimoValor += produtoPagina.count;
                }
                while (ultimoValor < produtoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Secao

            // Sections, groups and subgroups share this one try block. A failure at any of the
            // three levels skips whatever remains of all three, and only one message is recorded.
            try
            {
                // The offset applies only to section paging. Groups and subgroups below always
                // start at zero.
                var ultimoValor = _secaoRepositorio.PegarUltimoValor(assinante);

                SecaoResponse secaoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    secaoPagina = api.ProdutoSecao(auth.accessToken, ultimoValor).Result;

                    foreach (var item in secaoPagina.items)
                    {
                        Secao secao = _mapper.Map<Secao>(item);

                        secao.assinante = assinante;

                        // The remote id is stored as text through Convert.ToString. That text is
                        // later passed back to the API to list each section's groups.
                        secao.idVarejoFacil = Convert.ToString(item.id);

                        // A section is added only when ValidarId returns true for its remote id
                        // and subscriber. Otherwise the mapped object is discarded.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }

                    ultimoValor += secaoPagina.count;
                }
                while (ultimoValor < secaoPagina.total);

                // After paging, every stored section of this subscriber is loaded, not only the
                // ones added in this run, and each one's groups are requested. The filter compares
                // assinante with == against the instance obtained by CNPJ, and ObterTodos().Result
                // blocks like the remote calls do.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();

                foreach (var secao in secoes)
                {
                    // Group paging restarts at zero for each section. Every group of every stored
                    // section is therefore requested on each run, and ValidarId decides which
                    // groups are added.
                    var inicioGrupo = 0;

                    GrupoResponse grupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(apiBase, usuario, senha);

                        // The section's remote id, already stored as text, selects which section's
                        // groups the API lists.
                        grupoPagina = api.Grupo(auth.accessToken, secao.idVarejoFacil, inicioGrupo).Result;

                        foreach (var item in grupoPagina.items)
                        {
                            Grupo grupo = _mapper.Map<Grupo>(item);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(item.id);

                            // The check also receives secaoId, so a group id is judged together
                            // with its section. The same id under two sections gives two separate
                            // checks.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }
                        // The offset moves by each group page's count and ends against that page's
                        // total, per section, using the same rule as the outer loops.
                        inicioGrupo += grupoPagina.count;
                    }
                    while (inicioGrupo < grupoPagina.total);
                }

                // Subgroups are requested for every stored group of this subscriber, including
                // groups added before this run.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();

                foreach (var grupo in grupos)
                {
                    // As with groups, subgroup paging starts from zero for every group, with no
                    // stored offset.
                    var inicioSubGrupo = 0;

                    SubGrupoResponse subGrupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(apiBase, usuario, senha);

                        // A subgroup request needs both the group's remote id and its secaoId, the
                        // latter converted to text.
                        subGrupoPagina = api.SubGrupo(auth.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;

                        foreach (var itemSubGrupo in subGrupoPagina.items)
                        {
                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(itemSubGrupo);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);

                            // Adding depends on ValidarId with the remote id, the subscriber and
                            // secaoId, the same three-part check used for groups.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }
                        inicioSubGrupo += subGrupoPagina.count;
                    }
                    while (inicioSubGrupo < subGrupoPagina.total);

                }

            }
            catch (Exception ex)
            {
                // A single message covers the whole section, group and subgroup chain, even when
                // the failure came partway through groups or subgroups.
                erros.Add(ex.Message);
            }
            #endregion

            #region Venda Cupom Fiscal

            try
            {
                // Sales resume from their own repository offset for this subscriber.
                var ultimoValor = _vendaRepositorio.PegarUltimoValor(assinante);

                VendaResponse vendaPagina = null;
                do
                {
                    auth = ApiRoutes.auth(apiBase, usuario, senha);

                    // Pages of 250 are requested for sales, half the payment page size. The offset
                    // still advances by the reported count.
                    vendaPagina = api.VendaCuponFiscal(auth.accessToken, ultimoValor, 250).Result;

                    foreach (var item in vendaPagina.items)
                    {
                        // Sales are built by hand. Besides the subscriber reference, each sale
                        // stores the store's CNPJ and the subscriber's CNPJ as numbers.
                        Venda venda = new Venda();

                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store CNPJ is looked up by remote store id and subscriber, which is
                        // why stores are loaded earlier. If Convert.ToInt64 cannot read the value
                        // as a number it throws, and that ends the whole sales section through the
                        // catch below.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's cnpj, obtained through the lookup by CNPJ, is converted
                        // the same way. If it is not numeric, no sale in this run is added.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in item.itensVenda)
                            {
                                ItemVenda itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);

                                // Each sale item keeps its remote id in ItemVendaId. The next step
                                // also records the parent sale's remote id on the item itself.
                                itemVenda.ItemVendaId = itemVendaResponse.id;

                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;

                                // id is reset to 0, the same as receipt items and finalizations,
                                // so the mapped remote id is never used as the local key.
                                itemVenda.id = 0;

                                venda.itensVenda.Add(itemVenda);
                            }
                        }
                        // The sale and its items go to Adicionar in one call, without a ValidarId
                        // check.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    // The offset advances by the sale page's reported count, ending once it is no
                    // longer below the last reported total.
                    ultimoValor += vendaPagina.count;

                }
                while (ultimoValor < vendaPagina.total);
            }
            catch (Exception ex)
            {
                // A sales failure is recorded like any other. Because the list is then non-empty,
                // the final answer is 400 even if every other section succeeded.
                erros.Add(ex.Message);
            }
            #endregion

            // Returns 200 when no section failed; otherwise 400 with the message of each exception
            // caught inside its own block.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
