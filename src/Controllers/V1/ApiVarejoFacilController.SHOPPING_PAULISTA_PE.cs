/*
 * Pulls one store network's data from a remote retail API through Refit clients and writes it into
 * local repositories, one kind of entity after another, all inside a single GET request. The base
 * address and credentials come from configuration keys ending in SHOPPING_PAULISTA_PE. The
 * subscriber is fetched and stored first. Its stored instance is then attached to every row added
 * later, so a failure at that step ends the request at once. Each later block resumes paging from
 * an offset the repository reports, logs in again before every page, and on an exception records
 * the message and goes on to the next block. The blocks run in a fixed order that later ones rely
 * on: stores before sales, and sections before groups before subgroups.
 */
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Helpers;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.InterfaceConsumoVarejoFacil;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Handles a GET to api/APIVarejoFacilSHOPPING_PAULISTA_PE and runs the whole
        /// synchronization inside the request, blocking on every remote call with .Result, so the
        /// response only comes back after every block below has run. It returns 400 with a single
        /// message when the subscriber step fails, 400 with the list of collected messages when any
        /// later block fails, and an empty 200 otherwise. Rows added by blocks that succeeded are
        /// not undone when another block fails.
        /// </summary>
        [HttpGet]
        [Route("api/APIVarejoFacilSHOPPING_PAULISTA_PE")]
        public ActionResult APIVarejoFacilSHOPPING_PAULISTA_PE()
        {
            // Login client, built on the configured base address as it is. Every ApiRoutes.auth
            // call in this method is handed this client and never the data client.
            var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_PAULISTA_PE"]);

            // Data client on the same address with "v1" appended by plain string concatenation and
            // no separator added, so any slash before "v1" must already end the configured value.
            // Every data request below goes through this client.
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_PAULISTA_PE"] + "v1");

            // User and password are read once and reused for every login in the method; a missing
            // configuration key yields null, which is passed to ApiRoutes.auth as it is.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_PAULISTA_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_PAULISTA_PE"];
            // First login. It runs outside any try block, so an exception thrown here is not
            // turned into a BadRequest as failures in the steps below are. Each block below logs
            // in again before each page and overwrites token_auth.
            AuthResponse token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            // Subscriber that every stored row is linked to. The first try block either assigns it
            // or returns, so the later blocks only run after it has been set.
            Assinante assinanteJaInserido = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // The subscriber call is the only data call that takes no token. .Result blocks
                // until it finishes, and a failed call surfaces as an AggregateException, whose
                // message is what the catch below returns.
                var RespostaAssinante = clienteDados.Assinante().Result;

                // Maps the response to the entity, then sets idVarejoFacil from the remote id,
                // which is the value handed to ValidarId next.
                assinanteJaInserido = _mapper.Map<Assinante>(RespostaAssinante);
                assinanteJaInserido.idVarejoFacil = RespostaAssinante.id;

                // The subscriber is added only when ValidarId returns true for its remote id and
                // the entity; when it returns false nothing is written, and the stored row found
                // by CNPJ below is used instead.
                if (_assinanteRepositorio.ValidarId(assinanteJaInserido.idVarejoFacil, assinanteJaInserido))
                {
                    _assinanteRepositorio.Adicionar(assinanteJaInserido);
                }

                // Re-reads the subscriber by CNPJ, so assinanteJaInserido becomes the instance the
                // repository returns, whether it was just added or was already stored. That
                // instance is attached to every entity below and is the one compared in the
                // section and group filters.
                assinanteJaInserido = _assinanteRepositorio.ObterPorCNPJ(assinanteJaInserido.cnpj);
            }
            catch (Exception e)
            {
                // Any failure in the subscriber step ends the request here with only that message.
                // No other block runs, because every one of them needs the subscriber.
                return BadRequest(e.Message);
            }

            //Devolucao
            try
            {
                // The starting offset comes from the repository for this subscriber, so paging
                // resumes at that value instead of at 0. Example: if it returns 300 and the remote
                // total is 320, the first request asks for skip 300, count 20 brings skip to 320,
                // and the loop stops after one request.
                int skip = _devolucaoRepositorio.PegarUltimoValor(assinanteJaInserido);                    

                DevolucaoResponse devolucao = null;

                // A do-while always sends at least one request, even when nothing new exists
                // remotely, because the total is only known once a page has arrived.
                do
                {

                    // Logs in again before every page, so each data request carries a token
                    // obtained just before it. A login failure throws into this block's catch and
                    // ends only this block.
                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // .Result blocks on the call. A failed request reaches the catch as an
                    // AggregateException, so that wrapper's message is the one recorded.
                    devolucao = clienteDados.FinanceiroMotivoDevolucao(token_auth.accessToken, skip).Result;

                    // A page whose items list is null throws here and ends this block through the
                    // catch.
                    foreach (var item in devolucao.items)
                    {
                        Devolucao motivoDevolucao = _mapper.Map<Devolucao>(item);

                        // The remote id is copied after mapping and the stored subscriber is
                        // attached before the row is added. Adicionar runs once per item with no
                        // ValidarId check, unlike the subscriber and section steps.
                        motivoDevolucao.idVarejoFacil = item.id;

                        motivoDevolucao.assinante = assinanteJaInserido;

                        _devolucaoRepositorio.Adicionar(motivoDevolucao);
                    }

                    // Advances by the number of items the server reports for this page and stops
                    // once that reaches total. Example: start 0, total 120, pages of 50 give skips
                    // 0, 50 and 100, and the loop ends at 120 after three requests.
                    skip += devolucao.count;
                }
                while (skip < devolucao.total);
            }
            catch (Exception e)
            {
                // Records the message and falls through to the next block. Items already passed to
                // Adicionar before the exception are not removed here.
                erros.Add(e.Message);
            }

            //FinanceiroCategoria
            try
            {
                // Same resumable paging as the block above: the offset comes from this repository,
                // a fresh login runs before each page, and Adicionar is called once per item with
                // the remote id and subscriber set.
                int skip = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinanteJaInserido);

                FinanceiroCategoriaResponse financeiroCategoria = null;

                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // No page size is passed here, so the page length is whatever the client
                    // method or server uses by default. The loop only depends on count and total.
                    financeiroCategoria = clienteDados.FinanceiroCategoria(token_auth.accessToken, skip).Result;

                    foreach (var item in financeiroCategoria.items)
                    {
                        CategoriaFinanceira financeiroCategoriaValue = _mapper.Map<CategoriaFinanceira>(item);

                        financeiroCategoriaValue.assinante = assinanteJaInserido;

                        financeiroCategoriaValue.idVarejoFacil = item.id;

                        _categoriaFinanceiraRepositorio.Adicionar(financeiroCategoriaValue);
                    }

                    // Offsets follow the counts actually returned, so the block works whatever
                    // page length the server applies.
                    skip += financeiroCategoria.count;
                }
                while (skip < financeiroCategoria.total);
            }
            catch (Exception e)
            {
                // A failure here does not stop the payment block that follows.
                erros.Add(e.Message);
            }

            //PDVPagamento
            try
            {
                // Payments resume from the offset their own repository reports, which is
                // independent of the offsets of the other blocks.
                int skip = _pagamentoRepositorio.PegarUltimoValor(assinanteJaInserido);

                PDVPagamentoResponse pagamento = null;
                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Unlike most blocks, this request passes an explicit page size of 500. skip
                    // still advances by count as returned, so the offsets follow what the server
                    // actually sent rather than the 500 that was asked for.
                    pagamento = clienteDados.PDVPagamento(token_auth.accessToken, skip, 500).Result;

                    foreach (var item in pagamento.items)
                    {
                        // Built field by field instead of through _mapper. A field added to
                        // Pagamento or to its response item has to be copied here by hand, or it
                        // keeps its default value.
                        Pagamento pagamentoValue = new Pagamento();

                        pagamentoValue.idVarejoFacil = item.id;

                        pagamentoValue.assinante = assinanteJaInserido;
                        pagamentoValue.autorizadorId = item.autorizadorId;
                        pagamentoValue.codigoImpressora = item.codigoImpressora;
                        pagamentoValue.contadorDocumento = item.contadorDocumento;
                        pagamentoValue.coo = item.coo;
                        pagamentoValue.data = item.data;
                        pagamentoValue.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        pagamentoValue.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        pagamentoValue.funcionarioId = item.funcionarioId;
                        pagamentoValue.hora = item.hora;
                        pagamentoValue.idExterno = item.idExterno;
                        pagamentoValue.lojaId = item.lojaId;
                        pagamentoValue.numeroCaixa = item.numeroCaixa;
                        pagamentoValue.numeroEquipamento = item.numeroEquipamento;
                        pagamentoValue.sequencial = item.sequencial;
                        pagamentoValue.sequencialOperador = item.sequencialOperador;
                        pagamentoValue.serieEquipamento = item.serieEquipamento;
                        pagamentoValue.valor = item.valor;

                        // Each returned coupon-return id is wrapped in its own DevolucaoPagamento
                        // that holds only IdDevolucao. The code adds to
                        // pagamentoValue.devolucoesDeCupomIds without creating it, so that
                        // collection has to be non-null on a new Pagamento.
                        if (item.devolucoesDeCupomIds != null)
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devol = new DevolucaoPagamento();

                                devol.IdDevolucao = idDevolucao;

                                pagamentoValue.devolucoesDeCupomIds.Add(devol);
                            }

                        if (item.finalizacoes != null)
                            foreach (var itemFinalizacoes in item.finalizacoes)
                            {
                                // Finalizations are mapped, then the remote id is moved to
                                // FinalizacaoPagamentoId and id is reset to 0, so the remote value
                                // does not stay in the local id field.
                                FinalizacaoPagamento finalizacao = _mapper
                                    .Map<FinalizacaoPagamento>(itemFinalizacoes);

                                finalizacao.FinalizacaoPagamentoId = itemFinalizacoes.id;

                                finalizacao.id = 0;
                              

                                pagamentoValue.finalizacoes.Add(finalizacao);
                            }

                        if (item.itensPagamento != null)
                            foreach (var itemPagamento in item.itensPagamento)
                            {   
                                // Payment items are mapped as returned, with no id moved or reset,
                                // unlike the finalizations above.
                                ItemPagamento itemPagamentoValue = _mapper.Map<ItemPagamento>(itemPagamento);

                                pagamentoValue.itensPagamento.Add(itemPagamentoValue);
                            }

                        // One Adicionar per payment, with its return, finalization and item
                        // children already attached.
                        _pagamentoRepositorio.Adicionar(pagamentoValue);
                    }

                    // Example with the 500 page size: start 0, total 1200, and counts of 500, 500
                    // and 200 give skips 500, 1000 and 1200, so there are three requests.
                    skip += pagamento.count;
                }
                while (skip < pagamento.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //PDVRecebimento
            try
            {
                // Receipts follow the same resumable paging, with no explicit page size.
                int skip = _recebimentoRepositorio.PegarUltimoValor(assinanteJaInserido);

                PDVRecebimentoResponse recebimento = null;
                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    recebimento = clienteDados.PDVRecebimento(token_auth.accessToken, skip).Result;

                    foreach (var item in recebimento.items)
                    {
                        // Copied field by field like payments, so new fields must be added to this
                        // list by hand.
                        Recebimento recebimentoValue = new Recebimento();

                        recebimentoValue.assinante = assinanteJaInserido;
                        // RecebimentoId is set to null explicitly, while the remote id goes to
                        // idVarejoFacil.
                        recebimentoValue.RecebimentoId = null;
                        recebimentoValue.idVarejoFacil = item.id;
                        recebimentoValue.idExterno = item.idExterno;
                        recebimentoValue.sequencial = item.sequencial;
                        recebimentoValue.numeroCaixa = item.numeroCaixa;
                        recebimentoValue.data = item.data;
                        recebimentoValue.lojaId = item.lojaId;
                        recebimentoValue.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        recebimentoValue.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        recebimentoValue.funcionarioId = item.funcionarioId;
                        recebimentoValue.autorizadorId = item.autorizadorId;
                        recebimentoValue.codigoImpressora = item.codigoImpressora;
                        recebimentoValue.contadorDocumento = item.contadorDocumento;
                        recebimentoValue.coo = item.coo;
                        recebimentoValue.numeroEquipamento = item.numeroEquipamento;
                        recebimentoValue.sequencialOperador = item.sequencialOperador;
                        recebimentoValue.serieEquipamento = item.serieEquipamento;
                        recebimentoValue.valor = item.valor;

                        // Null finalization or item lists are skipped, and the receipt is stored
                        // without those children.
                        if (item.finalizacoes != null)
                            foreach (var itemFinalizacoes in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacao = _mapper
                                    .Map<FinalizacaoRecebimento>(itemFinalizacoes);

                                // As with payments, the remote id moves to
                                // FinalizacaoRecebimentoId and the mapped id is reset to 0.
                                finalizacao.FinalizacaoRecebimentoId = itemFinalizacoes.id;

                                finalizacao.id = 0;

                                recebimentoValue.finalizacoes.Add(finalizacao);
                            }

                        if (item.itensRecebimento != null)
                            foreach (var itemRecebimento in item.itensRecebimento)
                            {
                                ItemRecebimento itemRecebimentoValue = _mapper
                                    .Map<ItemRecebimento>(itemRecebimento);

                                // Receipt items, unlike payment items, also get this treatment:
                                // the remote id is kept in ItemRecebimentoId and id is reset to 0.
                                itemRecebimentoValue.ItemRecebimentoId = itemRecebimento.id;

                                itemRecebimentoValue.id = 0;

                                recebimentoValue.itensRecebimento.Add(itemRecebimentoValue);
                            }

                        // One Adicionar per receipt, with its children attached.
                        _recebimentoRepositorio.Adicionar(recebimentoValue);
                    }

                    skip += recebimento.count;
                }
                while (skip < recebimento.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //PDVTrocasDevolucao
            try
            {
                // Coupon returns resume from their own stored offset.
                int skip = _devolucaoCupomRepositorio.PegarUltimoValor(assinanteJaInserido);

                DevolucaoCupomResponse devolucaoCupomPagina = null;

                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // The paging variable is named for the page, while devolucaoCupom below is the
                    // single row built from each of its items.
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(token_auth.accessToken, skip).Result;

                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);

                        devolucaoCupom.idVarejoFacil = item.id;

                        devolucaoCupom.assinante = assinanteJaInserido;

                        // Added without a ValidarId check, like the other plain lists.
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }

                    skip += devolucaoCupomPagina.count;
                }
                while (skip < devolucaoCupomPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Loja
            try
            {
                // Stores are synchronized before sales, because the sales block looks up each
                // sale's store CNPJ through _lojaRepositorio.
                int skip = _lojaRepositorio.PegarUltimoValor(assinanteJaInserido);

                LojaResponse lojaPagina = null;

                
                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    lojaPagina = clienteDados.Loja(token_auth.accessToken, skip).Result;

                    foreach (var item in lojaPagina.items)
                    {
                        // Built by hand; every field copied below must have a matching member on
                        // the response item.
                        Loja loja = new Loja();

                        // Each id in locaisDaLojaId becomes a LocaisDaLojaId row with idLoja set.
                        // The collection on loja is added to without being created here, so it has
                        // to exist on a new Loja.
                        if (item.locaisDaLojaId != null)
                            foreach (int idLoja in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId local = new LocaisDaLojaId();

                                local.idLoja = idLoja;

                                loja.locaisDaLojaId.Add(local);
                            }

                        loja.assinante = assinanteJaInserido;

                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The response field atividadeEconomica is written to
                        // atividadeEconomicaEnum; this is the only assignment in this list whose
                        // target and source names differ.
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

                        // Each store is added here, before the sales block runs, so stores fetched
                        // in this request are already in the repository when sales look up their
                        // CNPJ.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    // Offsets advance by count, as in every other block.
                    skip += lojaPagina.count;
                }
                while (skip < lojaPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Preço
            try
            {
                // Prices use the mapper and then set the remote id and subscriber, the same
                // pattern as return reasons.
                int skip = _precoRepositorio.PegarUltimoValor(assinanteJaInserido);

                PrecoResponse precoPagina = null;
               
                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // No page size is passed; the loop relies only on count and total.
                    precoPagina = clienteDados.ProdutoPreco(token_auth.accessToken, skip).Result;

                    foreach (var item in precoPagina.items)
                    {
                        var preco = _mapper.Map<Preco>(item);

                        preco.assinante = assinanteJaInserido;

                        preco.idVarejoFacil = item.id;

                        _precoRepositorio.Adicionar(preco);
                    }

                    skip += precoPagina.count;
                }
                while (skip < precoPagina.total);
            }
            catch (Exception e)
            {
                // A failure here leaves genres, costs and the rest still to run.
                erros.Add(e.Message);
            }

            //Genero
            try
            {
                // Genres use the mapper, then have the remote id and subscriber set.
                int skip = _generoRepositorio.PegarUltimoValor(assinanteJaInserido);

                GeneroResponse generoPagina = null;
             
                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // One request per page, each preceded by a login.
                    generoPagina = clienteDados.ProdutoGenero(token_auth.accessToken, skip).Result;

                    foreach (var item in generoPagina.items)
                    {
                        Genero genero = _mapper.Map<Genero>(item);

                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinanteJaInserido;

                        _generoRepositorio.Adicionar(genero);
                    }

                    skip += generoPagina.count;
                }
                while (skip < generoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Custo
            try
            {
                // Costs follow the same mapped pattern as prices and genres.
                int skip = _custoRepositorio.PegarUltimoValor(assinanteJaInserido);

                CustoResponse custoPagina = null;

               
                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Each page is fetched after a new token is obtained.
                    custoPagina = clienteDados.ProdutoCusto(token_auth.accessToken, skip).Result;

                    foreach (var item in custoPagina.items)
                    {
                        Custo custo = _mapper.Map<Custo>(item);

                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinanteJaInserido;

                        _custoRepositorio.Adicionar(custo);
                    }

                    skip += custoPagina.count;
                }
                while (skip < custoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Produto
            try
            {
                // Products resume from their stored offset and are built by hand together with
                // their child collections.
                int skip = _produtoRepositorio.PegarUltimoValor(assinanteJaInserido);

                ProdutoResponse produtoPagina = null;

                
                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    produtoPagina = clienteDados.ProdutoProduto(token_auth.accessToken, skip).Result;

                    foreach (var item in produtoPagina.items)
                    {
                        // Scalar fields are copied one by one; a new product field must be added
                        // here or it stays at its default.
                        Produto produto = new Produto();

                        produto.assinante = assinanteJaInserido;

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

                        // Each application id and each characteristic id is wrapped in its own
                        // child row holding only that id. Null lists are skipped.
                        if (item.aplicacoesIds != null)
                            foreach (var idAplicacao in item.aplicacoesIds)
                            {
                                AplicacoesIds prodAplica = new AplicacoesIds();

                                prodAplica.aplicacoesIds = idAplicacao;

                                produto.AplicacoesIds.Add(prodAplica);
                            }

                        if (item.caracteristicasIds != null)
                            foreach (var idCarac in item.caracteristicasIds)
                            {
                                CaracteristicasIds prodCaracteristicas = new CaracteristicasIds();

                                prodCaracteristicas.caracteristicasIds = idCarac;

                                produto.caracteristicasIds.Add(prodCaracteristicas);
                            }

                        if (item.componentes != null)
                            foreach (var itemComp in item.componentes)
                            {
                                // Components are mapped, the remote id is kept in ComponenteId and
                                // id is set to null, not 0, so that field takes a null value here.
                                Componente prodComponente = _mapper.Map<Componente>(itemComp);

                                prodComponente.ComponenteId = itemComp.id;

                                prodComponente.id = null;

                                produto.Componentes.Add(prodComponente);
                            }

                        // Regime, pauta and estoque entries are mapped as returned, with no id
                        // moved or reset.
                        if (item.regimesDoProduto != null)
                            foreach (var itemRegime in item.regimesDoProduto)
                            {
                                RegimeEstadualProduto prodRegime = _mapper.Map<RegimeEstadualProduto>(itemRegime);

                                produto.RegimeEstadualProduto.Add(prodRegime);
                            }

                        if (item.pautasDoProduto != null)
                            foreach (var itemPauta in item.pautasDoProduto)
                            {
                                PautaDoProduto prodPauta = _mapper.Map<PautaDoProduto>(itemPauta);

                                produto.PautaDoProduto.Add(prodPauta);
                            }

                        if (item.estoqueDoProduto != null)
                            foreach (var itemEstoque in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto registroEstoque = _mapper.Map<EstoqueDoProduto>(itemEstoque);

                                produto.EstoqueDoProduto.Add(registroEstoque);
                            }

                        if (item.itensImpostosFederais != null)
                            foreach (var itemIpiFederal in item.itensImpostosFederais)
                            {
                                // Federal tax items follow the component pattern: the remote id
                                // goes to ItemImpostoFederalId and id is set to null.
                                ItemImpostoFederal prodImpostoFederal = _mapper.Map<ItemImpostoFederal>(itemIpiFederal);

                                prodImpostoFederal.ItemImpostoFederalId = itemIpiFederal.id;

                                prodImpostoFederal.id = null;

                                produto.ItemImpostoFederal.Add(prodImpostoFederal);
                            }

                        // One Adicionar per product, with every child collection already attached.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    skip += produtoPagina.count;
                }
                while (skip < produtoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Seçao e grupo
            try
            {
                // Sections resume from a stored offset, but groups and subgroups below always
                // start at 0.
                int skip = _secaoRepositorio.PegarUltimoValor(assinanteJaInserido);

                SecaoResponse secaoPagina = null;

                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    secaoPagina = clienteDados.ProdutoSecao(token_auth.accessToken, skip).Result;

                    foreach (var item in secaoPagina.items)
                    {
                        var secao = _mapper.Map<Secao>(item);

                        secao.assinante = assinanteJaInserido;

                        // Section ids are stored as strings through Convert.ToString, and that
                        // string is what the group request below sends back as the parent id.
                        secao.idVarejoFacil = Convert.ToString(item.id);

                        // Unlike the plain lists above, sections are added only when ValidarId
                        // returns true for the id and the subscriber.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }

                    skip += secaoPagina.count;
                }
                while (skip < secaoPagina.total);

                // Reads back every stored section, not only those added in this run, and keeps
                // those whose assinante equals the current subscriber. Each of these becomes the
                // parent of a group query.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinanteJaInserido).ToList();

                foreach (var item in secoes)
                {
                    // Group paging restarts at 0 for every section, so all groups of each section
                    // are fetched on every run and ValidarId decides which are added.
                    var skipgrupo = 0;

                    GrupoResponse grupoPagina = null;

                    do
                    {

                        token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                        // The parent section is given by its stored idVarejoFacil string.
                        grupoPagina = clienteDados.Grupo(token_auth.accessToken, item.idVarejoFacil, skipgrupo).Result;

                        foreach (var itemGrupo in grupoPagina.items)
                        {
                            var grupo = _mapper.Map<Grupo>(itemGrupo);

                            grupo.assinante = assinanteJaInserido;

                            grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);

                            // ValidarId also receives the group's secaoId, besides the group id
                            // and the subscriber.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }

                        // Per-section offset, advanced by the count returned; the outer loop moves
                        // on to the next section when it reaches that section's total.
                        skipgrupo += grupoPagina.count;
                    }
                    while (skipgrupo < grupoPagina.total);

                }
                // Groups are read back only after every section has been processed, and groups
                // stored by earlier runs are included. Each one drives its own subgroup query.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinanteJaInserido).ToList();
                //SubGrupo

                foreach (var item in grupos)
                {
                    // Subgroup paging also restarts at 0 for each group.
                    var skip_Subgrupo = 0;

                    SubGrupoResponse subGrupoPagina = null;
                    
                    do
                    {

                        token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                        // Subgroups are requested by the group's stored id and its secaoId
                        // converted to a string, both taken from stored rows rather than from the
                        // pages just fetched.
                        subGrupoPagina = clienteDados.SubGrupo(token_auth.accessToken, item.idVarejoFacil, Convert.ToString(item.secaoId), skip_Subgrupo).Result;

                        foreach (var itemSubGrupo in subGrupoPagina.items)
                        {
                            var subGrupo = _mapper.Map<SubGrupo>(itemSubGrupo);

                            subGrupo.assinante = assinanteJaInserido;

                            subGrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);

                            // Subgroups are added only when ValidarId returns true for the id, the
                            // subscriber and the secaoId.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }

                        skip_Subgrupo += subGrupoPagina.count;
                    }
                    while (skip_Subgrupo < subGrupoPagina.total);
                }
            }
            catch (Exception e)
            {
                // One catch covers sections, groups and subgroups together, so a failure at any
                // point skips the rest of that chain. Rows already added stay.
                erros.Add(e.Message);
            }

            //Venda
            try
            {
                // Sales resume from their stored offset.
                int skip = _vendaRepositorio.PegarUltimoValor(assinanteJaInserido);

                VendaResponse vendaPagina = null;

                do
                {

                    token_auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Sales are requested with an explicit page size of 250. skip still advances
                    // by count as returned.
                    vendaPagina = clienteDados.VendaCuponFiscal(token_auth.accessToken, skip, 250).Result;

                    foreach (var item in vendaPagina.items)
                    {
                        Venda venda = new Venda();

                        venda.assinante = assinanteJaInserido;

                        venda.idVarejoFacil = item.id;

                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store CNPJ comes from the stores stored for this subscriber.
                        // Convert.ToInt64 turns null into 0 and throws on text that is not a plain
                        // integer, and such a throw ends the sales block with its message
                        // recorded.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinanteJaInserido));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber CNPJ goes through the same conversion, so the same rules
                        // on null and non-integer text apply.
                        venda.assinanteCNPJ = Convert.ToInt64(assinanteJaInserido.cnpj);
                        venda.assinante = assinanteJaInserido;

                        if (item.itensVenda != null)
                            foreach (var itemVenda in item.itensVenda)
                            {
                                ItemVenda itemVendaModel = _mapper.Map<ItemVenda>(itemVenda);

                                itemVendaModel.ItemVendaId = itemVenda.id;

                                // Each sale item records the parent sale's remote id in
                                // idVarejoFacilVenda and keeps its own remote id in ItemVendaId.
                                itemVendaModel.idVarejoFacilVenda = venda.idVarejoFacil;

                                // The mapped id is reset to 0, as for the other child rows that
                                // carry a remote id.
                                itemVendaModel.id = 0;

                                venda.itensVenda.Add(itemVendaModel);
                            }

                        // One Adicionar per sale, with its items attached.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    skip += vendaPagina.count;
                }
                while (skip < vendaPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            // Any block failure, even when the other blocks succeeded, gives a 400 whose body is
            // the list of messages. An empty 200 comes back only when every block ran without an
            // exception.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
