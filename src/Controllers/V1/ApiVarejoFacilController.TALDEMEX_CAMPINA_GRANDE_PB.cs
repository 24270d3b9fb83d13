/*
 * Copies one Varejo Fácil account's data into local repositories through a single GET action,
 * using the base address and credentials stored in configuration under this route's key. It first
 * reads the subscriber (assinante) record, stores it and reloads it. If that fails, the action
 * stops at once. It then runs a fixed sequence of sections: return reasons, financial categories,
 * payments, receipts, coupon returns, stores, prices, genres, costs, products, sections with their
 * groups and subgroups, and sales. Each section pages through the remote API from an offset, asks
 * for a new token before every page, and sends each item to its repository's Adicionar, linked to
 * the subscriber. A failing section adds its exception message to the error list, and the next
 * section still runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {

        /// <summary>
        ///     Rota  Acessar Varejo Fácil.
        /// </summary>
        [HttpGet("api/APIVarejoFacilTALDEMEX_CAMPINA_GRANDE_PB")]
        public ActionResult APIVarejoFacilTALDEMEX_CAMPINA_GRANDE_PB()
        {
            // This client uses the configured base address without the "v1" suffix, and every
            // ApiRoutes.auth call in this method goes through it.
            var clienteAutenticacao = Refit.RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:TALDEMEX_CAMPINA_GRANDE_PB"]);
            // The configured value and "v1" are joined by plain string concatenation, so any
            // separator between them must already be part of the configured address. All data
            // requests below use this client.
            var apiVarejoFacil = Refit.RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:TALDEMEX_CAMPINA_GRANDE_PB"] + "v1");
            var usuario = _configuration["VarejoFacilUsuario:TALDEMEX_CAMPINA_GRANDE_PB"];
            var senha = _configuration["VarejoFacilSenha:TALDEMEX_CAMPINA_GRANDE_PB"];
            // This call sits outside every try block, as do the client and configuration reads
            // above it, so an exception here leaves the action directly instead of being turned
            // into a BadRequest.
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
            // This stays null until the first try block assigns it. If that block throws, the
            // method returns before any later section can use the null value.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // This is the only request in the method that passes no access token. It also
                // blocks on .Result, like every remote call below.
                var assinanteDto = apiVarejoFacil.Assinante().Result;
                // The mapped entity gets its remote id copied into idVarejoFacil on the next line,
                // apart from the mapping. Every section below sets this field in the same way.
                assinante = _mapper.Map<Assinante>(assinanteDto);
                assinante.idVarejoFacil = assinanteDto.id;
                // The subscriber is added only when ValidarId returns true for its remote id.
                // Otherwise nothing is written at this point.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                    _assinanteRepositorio.Adicionar(assinante);

                // Reloading by CNPJ gives every later section the instance the repository returns,
                // whether it was added just now or already stored. The sections link their
                // entities to this instance.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                // Only this first block ends the action early: the message goes back as a 400 and
                // none of the data sections run.
                return BadRequest(e.Message);
            }

            #region Motivos de devolução

            try
            {
                // Each section follows this paging pattern. PegarUltimoValor supplies the starting
                // offset for this subscriber, and each page's count is added to it until it
                // reaches the total from the latest page. For example, a start of 0 with pages of
                // 100, 100 and 50 against a total of 250 moves 0→100→200→250 and stops after three
                // requests.
                var ultimoResultado = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoPagina;
                // A do-while makes at least one request, even when the stored offset already
                // equals the remote total.
                do
                {
                    // A token is requested again before every page, so each page request carries a
                    // token obtained just before it.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Task.Result wraps a failure in an AggregateException, and the message of
                    // that wrapper is what ends up in erros.
                    devolucaoPagina = apiVarejoFacil.FinanceiroMotivoDevolucao(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in devolucaoPagina.items)
                    {
                        var devolucaoDto = _mapper.Map<Devolucao>(item);
                        devolucaoDto.idVarejoFacil = item.id;
                        devolucaoDto.assinante = assinante;
                        // In this section each mapped item is added with no ValidarId check. Only
                        // the Secao, Grupo and SubGrupo steps check ids before adding.
                        _devolucaoRepositorio.Adicionar(devolucaoDto);
                    }

                    // The offset moves by the count the API reports, not by the length of items.
                    // The loop condition then compares it with the total from the same response.
                    ultimoResultado = ultimoResultado + devolucaoPagina.count;
                } while (ultimoResultado < devolucaoPagina.total);
            }
            catch (Exception e)
            {
                // Items passed to Adicionar before the exception are not undone here. The method
                // goes on to the next section.
                erros.Add(e.Message);
            }

            #endregion

            #region Financeiro categoria

            try
            {
                // Financial categories use the same offset paging as the return reasons, starting
                // from the value this repository reports for the subscriber.
                var ultimoResultado = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse financeiroCategoriaResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // No page size is passed here, unlike the payment and sales requests, which
                    // pass 500 and 250.
                    financeiroCategoriaResponse =
                        apiVarejoFacil.FinanceiroCategoria(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in financeiroCategoriaResponse.items)
                    {
                        var financeiroCategoriaDto = _mapper.Map<CategoriaFinanceira>(item);
                        financeiroCategoriaDto.assinante = assinante;
                        financeiroCategoriaDto.idVarejoFacil = item.id;

                        // The category is added after its subscriber and remote id are set, with
                        // no duplicate check before it.
                        _categoriaFinanceiraRepositorio.Adicionar(financeiroCategoriaDto);
                    }

                    ultimoResultado = ultimoResultado + financeiroCategoriaResponse.count;
                } while (ultimoResultado < financeiroCategoriaResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Envia Pagamento

            try
            {
                // Payments resume from their own stored offset. The request below passes an
                // explicit page size of 500.
                var ultimoResultado = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pdvPagamentoResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The third argument asks for 500 records per page. The offset still advances
                    // by the count the response reports.
                    pdvPagamentoResponse = apiVarejoFacil.PDVPagamento(auth.accessToken, ultimoResultado, 500).Result;
                    foreach (var item in pdvPagamentoResponse.items)
                    {
                        // Top-level payment fields are copied one by one instead of through the
                        // mapper. The child collections are filled afterwards and are assumed to
                        // be created by Pagamento itself, since the code adds to them directly.
                        var pagamentoDto = new Pagamento();
                        pagamentoDto.idVarejoFacil = item.id;
                        pagamentoDto.assinante = assinante;
                        pagamentoDto.autorizadorId = item.autorizadorId;
                        pagamentoDto.codigoImpressora = item.codigoImpressora;
                        pagamentoDto.contadorDocumento = item.contadorDocumento;
                        pagamentoDto.coo = item.coo;
                        pagamentoDto.data = item.data;
                        pagamentoDto.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        pagamentoDto.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        pagamentoDto.funcionarioId = item.funcionarioId;
                        pagamentoDto.hora = item.hora;
                        pagamentoDto.idExterno = item.idExterno;
                        pagamentoDto.lojaId = item.lojaId;
                        pagamentoDto.numeroCaixa = item.numeroCaixa;
                        pagamentoDto.numeroEquipamento = item.numeroEquipamento;
                        pagamentoDto.sequencial = item.sequencial;
                        pagamentoDto.sequencialOperador = item.sequencialOperador;
                        pagamentoDto.serieEquipamento = item.serieEquipamento;
                        pagamentoDto.valor = item.valor;

                        // A null list is skipped. Each returned coupon-return id becomes its own
                        // DevolucaoPagamento row holding only that id.
                        if (!ReferenceEquals(item.devolucoesDeCupomIds, null))
                            foreach (var itemDevolucao in item.devolucoesDeCupomIds)
                                pagamentoDto.devolucoesDeCupomIds.Add(new DevolucaoPagamento
                                {
                                    IdDevolucao = itemDevolucao
                                });

                        if (!ReferenceEquals(item.finalizacoes, null))
                            foreach (var itemFinalizacaoPagamento in item.finalizacoes)
                            {
                                // Each finalization is mapped first. Its remote id then moves to
                                // FinalizacaoPagamentoId and id is set to 0, so the remote value
                                // survives only in that field.
                                var objFinalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(itemFinalizacaoPagamento);
                                objFinalizacaoPagamento.FinalizacaoPagamentoId = itemFinalizacaoPagamento.id;
                                objFinalizacaoPagamento.id = 0;
                                pagamentoDto.finalizacoes.Add(objFinalizacaoPagamento);
                            }

                        if (!ReferenceEquals(item.itensPagamento, null))
                            foreach (var itemItemPagamento in item.itensPagamento)
                            {
                                // Payment items are mapped as they come, without moving or
                                // resetting their id the way finalizations do.
                                var objItemPagamento = _mapper.Map<ItemPagamento>(itemItemPagamento);
                                pagamentoDto.itensPagamento.Add(objItemPagamento);
                            }

                        // The payment is added together with its filled child collections in a
                        // single Adicionar call.
                        _pagamentoRepositorio.Adicionar(pagamentoDto);
                    }

                    ultimoResultado = ultimoResultado + pdvPagamentoResponse.count;
                } while (ultimoResultado < pdvPagamentoResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Recebimento

            try
            {
                // Receipts page from their own stored offset with no explicit page size.
                var ultimoResultado = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse pdvRecebimentoResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    pdvRecebimentoResponse = apiVarejoFacil.PDVRecebimento(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in pdvRecebimentoResponse.items)
                    {
                        var recebimentoDto = new Recebimento();
                        recebimentoDto.assinante = assinante;
                        // RecebimentoId is cleared on purpose, and the remote id goes into
                        // idVarejoFacil on the next line.
                        recebimentoDto.RecebimentoId = null;
                        recebimentoDto.idVarejoFacil = item.id;
                        recebimentoDto.idExterno = item.idExterno;
                        recebimentoDto.sequencial = item.sequencial;
                        recebimentoDto.numeroCaixa = item.numeroCaixa;
                        recebimentoDto.data = item.data;
                        recebimentoDto.lojaId = item.lojaId;
                        recebimentoDto.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        recebimentoDto.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        recebimentoDto.funcionarioId = item.funcionarioId;
                        recebimentoDto.autorizadorId = item.autorizadorId;
                        recebimentoDto.codigoImpressora = item.codigoImpressora;
                        recebimentoDto.contadorDocumento = item.contadorDocumento;
                        recebimentoDto.coo = item.coo;
                        recebimentoDto.numeroEquipamento = item.numeroEquipamento;
                        recebimentoDto.sequencialOperador = item.sequencialOperador;
                        recebimentoDto.serieEquipamento = item.serieEquipamento;
                        recebimentoDto.valor = item.valor;

                        // As with payments, a null finalization list is skipped. Each finalization
                        // keeps its remote id in FinalizacaoRecebimentoId, and id is set to 0.
                        if (!ReferenceEquals(item.finalizacoes, null))
                            foreach (var itemFinalizacaoRecebimento in item.finalizacoes)
                            {
                                var objFinalizacaoRecebimento =
                                    _mapper.Map<FinalizacaoRecebimento>(itemFinalizacaoRecebimento);
                                objFinalizacaoRecebimento.FinalizacaoRecebimentoId = itemFinalizacaoRecebimento.id;
                                objFinalizacaoRecebimento.id = 0;
                                recebimentoDto.finalizacoes.Add(objFinalizacaoRecebimento);
                            }

                        // Unlike payment items, receipt items also move their remote id into
                        // ItemRecebimentoId and reset id to 0.
                        if (!ReferenceEquals(item.itensRecebimento, null))
                            foreach (var itemItemRecebimento in item.itensRecebimento)
                            {
                                var objItemRecebimento = _mapper.Map<ItemRecebimento>(itemItemRecebimento);
                                objItemRecebimento.ItemRecebimentoId = itemItemRecebimento.id;
                                objItemRecebimento.id = 0;
                                recebimentoDto.itensRecebimento.Add(objItemRecebimento);
                            }

                        // The receipt is added with its finalizations and items attached.
                        _recebimentoRepositorio.Adicionar(recebimentoDto);
                    }

                    ultimoResultado = ultimoResultado + pdvRecebimentoResponse.count;
                } while (ultimoResultado < pdvRecebimentoResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Pdv Trocas Devolucao Cupon

            try
            {
                // Coupon exchanges and returns page from their own stored offset. The items need
                // only mapping plus the subscriber link.
                var ultimoResultado = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoCupomResponse = apiVarejoFacil.PDVTrocasDevolucaoCupon(auth.accessToken, ultimoResultado)
                        .Result;
                    foreach (var item in devolucaoCupomResponse.items)
                    {
                        // The mapper builds the whole entity, and the only fields set by hand are
                        // the remote id and the subscriber.
                        var devolucaoCupomDto = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupomDto.idVarejoFacil = item.id;
                        devolucaoCupomDto.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupomDto);
                    }

                    ultimoResultado = ultimoResultado + devolucaoCupomResponse.count;
                } while (ultimoResultado < devolucaoCupomResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Loja

            try
            {
                // Stores have to be stored before the sales section runs, because each sale looks
                // up its store's CNPJ through _lojaRepositorio.PegarCNPJ.
                var ultimoResultado = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    lojaResponse = apiVarejoFacil.Loja(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in lojaResponse.items)
                    {
                        // Each store is built field by field. The list of location ids is filled
                        // before the scalar fields.
                        var lojaDto = new Loja();
                        // When locaisDaLojaId is null, no location rows are made. Otherwise each
                        // id becomes one LocaisDaLojaId entry.
                        if (item.locaisDaLojaId != null)
                            foreach (var itemLojaId in item.locaisDaLojaId)
                            {
                                var locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = itemLojaId;
                                lojaDto.locaisDaLojaId.Add(locaisDaLojaId);
                            }

                        lojaDto.assinante = assinante;
                        lojaDto.idVarejoFacil = item.id;
                        lojaDto.agenteValidacao = item.agenteValidacao;
                        lojaDto.aliquotaTotal = item.aliquotaTotal;
                        // The source property atividadeEconomica goes into a target with a
                        // different name, atividadeEconomicaEnum.
                        lojaDto.atividadeEconomicaEnum = item.atividadeEconomica;
                        lojaDto.ativo = item.ativo;
                        lojaDto.bairro = item.bairro;
                        lojaDto.categoriaFinanceiraDeAcrescimosEmComprasId =
                            item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        lojaDto.categoriaFinanceiraDeAcrescimosEmVendasId =
                            item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        lojaDto.categoriaFinanceiraDeDescontosConcedidosId =
                            item.categoriaFinanceiraDeDescontosConcedidosId;
                        lojaDto.categoriaFinanceiraDeEstornosDePagamentoId =
                            item.categoriaFinanceiraDeEstornosDePagamentoId;
                        lojaDto.categoriaFinanceiraDeEstornosDeRecebimentoId =
                            item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        lojaDto.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        lojaDto.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        lojaDto.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        lojaDto.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        lojaDto.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        lojaDto.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        lojaDto.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        lojaDto.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        lojaDto.cei = item.cei;
                        lojaDto.cep = item.cep;
                        lojaDto.chaveDoServer = item.chaveDoServer;
                        lojaDto.codigoIbge = item.codigoIbge;
                        lojaDto.codigoPais = item.codigoPais;
                        lojaDto.codReceitaCOFINS = item.codReceitaCOFINS;
                        lojaDto.codReceitaICMS = item.codReceitaICMS;
                        lojaDto.codReceitaICMSST = item.codReceitaICMSST;
                        lojaDto.codReceitaPIS = item.codReceitaPIS;
                        lojaDto.codRecolherICMSST = item.codRecolherICMSST;
                        lojaDto.cofins = item.cofins;
                        lojaDto.complemento = item.complemento;
                        lojaDto.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        lojaDto.conciliadora = item.conciliadora;
                        lojaDto.contaDeEmailId = item.contaDeEmailId;
                        lojaDto.controlaCartao = item.controlaCartao;
                        lojaDto.controlaValidade = item.controlaValidade;
                        lojaDto.cpp = item.cpp;
                        lojaDto.crt = item.crt;
                        lojaDto.csll = item.csll;
                        lojaDto.descricaoMunicipio = item.descricaoMunicipio;
                        lojaDto.ecommerce = item.ecommerce;
                        lojaDto.email = item.email;
                        lojaDto.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        lojaDto.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        lojaDto.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        lojaDto.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        lojaDto.faixaFinal = item.faixaFinal;
                        lojaDto.faixaInicial = item.faixaInicial;
                        lojaDto.fantasia = item.fantasia;
                        lojaDto.faturamedoInicial = item.faturamedoInicial;
                        lojaDto.fax = item.fax;
                        lojaDto.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        lojaDto.holdingId = item.holdingId;
                        lojaDto.homePage = item.homePage;
                        lojaDto.icms = item.icms;
                        lojaDto.idExterno = item.idExterno;
                        lojaDto.inscricaoMunicipal = item.inscricaoMunicipal;
                        lojaDto.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        lojaDto.ip = item.ip;
                        lojaDto.ipi = item.ipi;
                        lojaDto.irpj = item.irpj;
                        lojaDto.iss = item.iss;
                        lojaDto.logradouro = item.logradouro;
                        lojaDto.matriz = item.matriz;
                        lojaDto.meses = item.meses;
                        lojaDto.metroQuadrado = item.metroQuadrado;
                        lojaDto.mix = item.mix;
                        lojaDto.nome = item.nome;
                        lojaDto.numero = item.numero;
                        lojaDto.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        lojaDto.numeroDoDocumento = item.numeroDoDocumento;
                        lojaDto.orgaoExpedidor = item.orgaoExpedidor;
                        lojaDto.perfilFiscal = item.perfilFiscal;
                        lojaDto.pis = item.pis;
                        lojaDto.pontoReferencia = item.pontoReferencia;
                        lojaDto.porta = item.porta;
                        lojaDto.precoAplicado = item.precoAplicado;
                        lojaDto.ramoAtuacaoId = item.ramoAtuacaoId;
                        lojaDto.redeSocial = item.redeSocial;
                        lojaDto.regimeEstadual = item.regimeEstadual;
                        lojaDto.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        lojaDto.regimeFederal = item.regimeFederal;
                        lojaDto.regimeMunicipal = item.regimeMunicipal;
                        lojaDto.sigla = item.sigla;
                        lojaDto.suframa = item.suframa;
                        lojaDto.telefone1 = item.telefone1;
                        lojaDto.telefone2 = item.telefone2;
                        lojaDto.tipo = item.tipo;
                        lojaDto.tipoContribuinte = item.tipoContribuinte;
                        lojaDto.tokenBRWS = item.tokenBRWS;
                        lojaDto.tokenNetpoints = item.tokenNetpoints;
                        lojaDto.twitter = item.twitter;
                        lojaDto.uf = item.uf;
                        lojaDto.validarIcms = item.validarIcms;
                        lojaDto.validarPisCofins = item.validarPisCofins;
                        lojaDto.versaoDoPDV = item.versaoDoPDV;
                        lojaDto.versaoDoServer = item.versaoDoServer;
                        lojaDto.versaoNFe = item.versaoNFe;

                        // The store is added with no ValidarId check, so it relies only on the
                        // paging offset.
                        _lojaRepositorio.Adicionar(lojaDto);
                    }

                    ultimoResultado = ultimoResultado + lojaResponse.count;
                } while (ultimoResultado < lojaResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Preco Produto

            try
            {
                // Prices page from the stored offset, and each item is mapped whole, linked to the
                // subscriber and given its remote id.
                var ultimoResultado = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    precoResponse = apiVarejoFacil.ProdutoPreco(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in precoResponse.items)
                    {
                        var precoDto = _mapper.Map<Preco>(item);
                        precoDto.assinante = assinante;
                        precoDto.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(precoDto);
                    }

                    ultimoResultado = ultimoResultado + precoResponse.count;
                } while (ultimoResultado < precoResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Genero

            try
            {
                // Genres follow the same mapped-item paging as prices, starting from the genre
                // repository's stored offset.
                var ultimoResultado = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoResponse = apiVarejoFacil.ProdutoGenero(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in generoResponse.items)
                    {
                        var generoDto = _mapper.Map<Genero>(item);
                        generoDto.idVarejoFacil = item.id;
                        generoDto.assinante = assinante;
                        _generoRepositorio.Adicionar(generoDto);
                    }

                    ultimoResultado = ultimoResultado + generoResponse.count;
                } while (ultimoResultado < generoResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Custo

            try
            {
                // Costs follow the same mapped-item paging, starting from the cost repository's
                // stored offset.
                var ultimoResultado = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoResponse = apiVarejoFacil.ProdutoCusto(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in custoResponse.items)
                    {
                        var custoDto = _mapper.Map<Custo>(item);
                        custoDto.idVarejoFacil = item.id;
                        custoDto.assinante = assinante;
                        _custoRepositorio.Adicionar(custoDto);
                    }

                    ultimoResultado = ultimoResultado + custoResponse.count;
                } while (ultimoResultado < custoResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Produto

            try
            {
                // Products page from their stored offset. Each product is built by hand, and its
                // nested lists are converted one by one.
                var ultimoResultado = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoResponse = apiVarejoFacil.ProdutoProduto(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in produtoResponse.items)
                    {
                        // All scalar product fields are copied explicitly. The mapper is used only
                        // for some of the child lists further down.
                        var produtoDto = new Produto();

                        #region Classe de Produto

                        produtoDto.assinante = assinante;
                        produtoDto.idVarejoFacil = item.id;
                        produtoDto.altura = item.altura;
                        produtoDto.ativoNoEcommerce = item.ativoNoEcommerce;
                        produtoDto.atualizaFamilia = item.atualizaFamilia;
                        produtoDto.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        produtoDto.cest = item.cest;
                        produtoDto.codigoANP = item.codigoANP;
                        produtoDto.codigoInterno = item.codigoInterno;
                        produtoDto.comissaoCapitacao = item.comissaoCapitacao;
                        produtoDto.comissaoProducao = item.comissaoProducao;
                        produtoDto.comissaoVenda = item.comissaoVenda;
                        produtoDto.compoeTotalDaNota = item.compoeTotalDaNota;
                        produtoDto.composicao = item.composicao;
                        produtoDto.comprimento = item.comprimento;
                        produtoDto.controlaEstoque = item.controlaEstoque;
                        produtoDto.controlaNumeroSerie = item.controlaNumeroSerie;
                        produtoDto.controlaValidade = item.controlaValidade;
                        produtoDto.custoMedio = item.custoMedio;
                        produtoDto.dataAlteracao = item.dataAlteracao;
                        produtoDto.dataInclusao = item.dataInclusao;
                        produtoDto.dataSaida = item.dataSaida;
                        produtoDto.descontoMaximo1 = item.descontoMaximo1;
                        produtoDto.descontoMaximo2 = item.descontoMaximo2;
                        produtoDto.descontoMaximo3 = item.descontoMaximo3;
                        produtoDto.descricao = item.descricao;
                        produtoDto.descricaoReduzida = item.descricaoReduzida;
                        produtoDto.descricaoVariavel = item.descricaoVariavel;
                        produtoDto.diasDeSeguranca = item.diasDeSeguranca;
                        produtoDto.endereco = item.endereco;
                        produtoDto.enviaBalanca = item.enviaBalanca;
                        produtoDto.fatorBonificacao = item.fatorBonificacao;
                        produtoDto.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        produtoDto.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        produtoDto.finalidadeProduto = item.finalidadeProduto;
                        produtoDto.foraDeLinha = item.foraDeLinha;
                        produtoDto.fornecedorId = item.fornecedorId;
                        produtoDto.frenteLoja = item.frenteLoja;
                        produtoDto.funcionarioId = item.funcionarioId;
                        produtoDto.generoId = item.generoId;
                        produtoDto.grupoId = item.grupoId;
                        produtoDto.identificadorDeOrigem = item.identificadorDeOrigem;
                        produtoDto.idExterno = item.idExterno;
                        produtoDto.imagem = item.imagem;
                        produtoDto.incentivoZonaFranca = item.incentivoZonaFranca;
                        produtoDto.incidenciaIPI = item.incidenciaIPI;
                        produtoDto.indiceAT = item.indiceAT;
                        produtoDto.ipi = item.ipi;
                        produtoDto.itensEmbalagem = item.itensEmbalagem;
                        produtoDto.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        produtoDto.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        produtoDto.largura = item.largura;
                        produtoDto.localDeImpressaoId = item.localDeImpressaoId;
                        produtoDto.marcaId = item.marcaId;
                        produtoDto.medidaReferencial = item.medidaReferencial;
                        produtoDto.mix = item.mix;
                        produtoDto.modelo = item.modelo;
                        produtoDto.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        produtoDto.naturezaId = item.naturezaId;
                        produtoDto.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        produtoDto.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        produtoDto.pagaComissao = item.pagaComissao;
                        produtoDto.percentualPerda = item.percentualPerda;
                        produtoDto.permiteDesconto = item.permiteDesconto;
                        produtoDto.pesoBruto = item.pesoBruto;
                        produtoDto.pesoLiquido = item.pesoLiquido;
                        produtoDto.pesoVariavel = item.pesoVariavel;
                        produtoDto.precoVariavel = item.precoVariavel;
                        produtoDto.producao = item.producao;
                        produtoDto.produtoDestinoId = item.produtoDestinoId;
                        produtoDto.qtdMaximaVenda = item.qtdMaximaVenda;
                        produtoDto.quantidadeComposto = item.quantidadeComposto;
                        produtoDto.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        produtoDto.secaoId = item.secaoId;
                        produtoDto.situacaoFiscalId = item.situacaoFiscalId;
                        produtoDto.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        produtoDto.subgrupoId = item.subgrupoId;
                        produtoDto.tabelaA = item.tabelaA;
                        produtoDto.textoDaReceita = item.textoDaReceita;
                        produtoDto.tipoAgregacao = item.tipoAgregacao;
                        produtoDto.tipoBonificacao = item.tipoBonificacao;
                        produtoDto.tipoFatorKit = item.tipoFatorKit;
                        produtoDto.tipoIPI = item.tipoIPI;
                        produtoDto.tributacaoId = item.tributacaoId;
                        produtoDto.unidadeDeCompra = item.unidadeDeCompra;
                        produtoDto.unidadeDeReferencia = item.unidadeDeReferencia;
                        produtoDto.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        produtoDto.unidadeDeVenda = item.unidadeDeVenda;
                        produtoDto.validade = item.validade;
                        produtoDto.validadeMinima = item.validadeMinima;
                        produtoDto.valorAgregacao = item.valorAgregacao;
                        produtoDto.associacao = item.associacao;

                        // Application ids and characteristic ids are plain values, so each one is
                        // wrapped in its own small entity. A null list adds nothing.
                        if (!ReferenceEquals(item.aplicacoesIds, null))
                            foreach (var aplicacoesIdsDto in item.aplicacoesIds)
                            {
                                var aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = aplicacoesIdsDto;
                                produtoDto.AplicacoesIds.Add(aplicacoesIds);
                            }

                        if (!ReferenceEquals(item.caracteristicasIds, null))
                            foreach (var caracteristicasIdsDto in item.caracteristicasIds)
                            {
                                var caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = caracteristicasIdsDto;
                                produtoDto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        // For components the remote id moves into ComponenteId and id is set to
                        // null rather than 0, so this id is a nullable type here.
                        if (!ReferenceEquals(item.componentes, null))
                            foreach (var componenteProduto in item.componentes)
                            {
                                var objComponenteProduto = _mapper.Map<Componente>(componenteProduto);
                                objComponenteProduto.ComponenteId = componenteProduto.id;
                                objComponenteProduto.id = null;
                                produtoDto.Componentes.Add(objComponenteProduto);
                            }

                        // State regimes, price lists (pautas) and stock entries are mapped with
                        // their id left as the mapper sets it.
                        if (!ReferenceEquals(item.regimesDoProduto, null))
                            foreach (var regimeEstadualProduto in item.regimesDoProduto)
                            {
                                var objRegimeEstadualProduto =
                                    _mapper.Map<RegimeEstadualProduto>(regimeEstadualProduto);

                                produtoDto.RegimeEstadualProduto.Add(objRegimeEstadualProduto);
                            }

                        if (!ReferenceEquals(item.pautasDoProduto, null))
                            foreach (var pautaDoProduto in item.pautasDoProduto)
                            {
                                var objPautaDoProduto = _mapper.Map<PautaDoProduto>(pautaDoProduto);

                                produtoDto.PautaDoProduto.Add(objPautaDoProduto);
                            }

                        if (!ReferenceEquals(item.estoqueDoProduto, null))
                            foreach (var estoqueDoProduto in item.estoqueDoProduto)
                            {
                                var objEstoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueDoProduto);

                                produtoDto.EstoqueDoProduto.Add(objEstoqueDoProduto);
                            }

                        if (!ReferenceEquals(item.itensImpostosFederais, null))
                            foreach (var itensImpostosFederais in item.itensImpostosFederais)
                            {
                                // Federal tax items keep their remote id in ItemImpostoFederalId,
                                // and id is set to null, as with components.
                                var objItensImpostosFederais = _mapper.Map<ItemImpostoFederal>(itensImpostosFederais);
                                objItensImpostosFederais.ItemImpostoFederalId = itensImpostosFederais.id;
                                objItensImpostosFederais.id = null;
                                produtoDto.ItemImpostoFederal.Add(objItensImpostosFederais);
                            }

                        #endregion

                        // The product and all its child collections go to the repository in one
                        // Adicionar call.
                        _produtoRepositorio.Adicionar(produtoDto);
                    }

                    ultimoResultado = ultimoResultado + produtoResponse.count;
                } while (ultimoResultado < produtoResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Secao / Grupo / SubGrupo

            try
            {
                // Sections, groups and subgroups share one try block, so a failure at any level
                // skips everything after it in this region.
                var ultimoResultado = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoResponse = apiVarejoFacil.ProdutoSecao(auth.accessToken, ultimoResultado).Result;
                    foreach (var item in secaoResponse.items)
                    {
                        // The remote id goes through Convert.ToString because the stored
                        // idVarejoFacil is a string here. That string is later passed back to the
                        // group request.
                        var secaoDto = _mapper.Map<Secao>(item);
                        secaoDto.assinante = assinante;
                        secaoDto.idVarejoFacil = Convert.ToString(item.id);

                        // Sections are added only when ValidarId returns true for their string id
                        // and subscriber.
                        if (_secaoRepositorio.ValidarId(secaoDto.idVarejoFacil, secaoDto.assinante))
                            _secaoRepositorio.Adicionar(secaoDto);
                    }

                    ultimoResultado = ultimoResultado + secaoResponse.count;
                } while (ultimoResultado < secaoResponse.total);

                // ObterTodos loads every stored section. The filter keeps those whose assinante
                // compares equal to the current one with ==, which can include sections stored by
                // earlier runs.
                var listSecao = _secaoRepositorio.ObterTodos().Result
                    .Where(secao => secao.assinante == assinante).ToList();
                foreach (var itemSecao in listSecao)
                {
                    // The group offset starts at 0 for every section instead of coming from the
                    // repository, so every group of every listed section is requested on each run.
                    var ultimoResultadoGrupo = 0;
                    GrupoResponse grupoResponse;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Groups are requested per section, using the section's stored remote id.
                        // Three sections with one page each make three group requests.
                        grupoResponse = apiVarejoFacil.Grupo(auth.accessToken, itemSecao.idVarejoFacil, ultimoResultadoGrupo)
                            .Result;
                        foreach (var item in grupoResponse.items)
                        {
                            var grupoDto = _mapper.Map<Grupo>(item);
                            grupoDto.assinante = assinante;
                            grupoDto.idVarejoFacil = Convert.ToString(item.id);

                            // Because groups are fetched again each run, this ValidarId check on
                            // id, subscriber and secaoId decides which ones get added.
                            if (_grupoRepositorio.ValidarId(grupoDto.idVarejoFacil, grupoDto.assinante,
                                grupoDto.secaoId))
                                _grupoRepositorio.Adicionar(grupoDto);
                        }

                        ultimoResultadoGrupo = ultimoResultadoGrupo + grupoResponse.count;
                    } while (ultimoResultadoGrupo < grupoResponse.total);
                }

                // This list is built after the group loop, so it includes groups added just now.
                var listGrupo = _grupoRepositorio.ObterTodos().Result
                    .Where(grupo => grupo.assinante == assinante).ToList();
                foreach (var itemGrupo in listGrupo)
                {
                    // Subgroup paging restarts at 0 for each group, just like group paging.
                    var ultimoResultadoSubGrupo = 0;
                    SubGrupoResponse subGrupoResponse;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The group's remote id and its secaoId, converted to a string, both go
                        // into the subgroup request.
                        subGrupoResponse = apiVarejoFacil.SubGrupo(auth.accessToken, itemGrupo.idVarejoFacil,
                            Convert.ToString(itemGrupo.secaoId), ultimoResultadoSubGrupo).Result;
                        foreach (var item in subGrupoResponse.items)
                        {
                            var subGrupoDto = _mapper.Map<SubGrupo>(item);
                            subGrupoDto.assinante = assinante;
                            subGrupoDto.idVarejoFacil = Convert.ToString(item.id);
                            // Subgroups are added only when ValidarId accepts their id, subscriber
                            // and secaoId.
                            if (_subGrupoRepositorio.ValidarId(subGrupoDto.idVarejoFacil, subGrupoDto.assinante,
                                subGrupoDto.secaoId))
                                _subGrupoRepositorio.Adicionar(subGrupoDto);
                        }

                        ultimoResultadoSubGrupo = ultimoResultadoSubGrupo + subGrupoResponse.count;
                    } while (ultimoResultadoSubGrupo < subGrupoResponse.total);
                }
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Venda

            try
            {
                // Sales run last of all, after the stores they look up by lojaId. The request
                // below asks for 250 records per page.
                var ultimoResultado = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaResponse;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    vendaResponse = apiVarejoFacil.VendaCuponFiscal(auth.accessToken, ultimoResultado, 250).Result;
                    foreach (var item in vendaResponse.items)
                    {
                        var vendaDto = new Venda();
                        vendaDto.assinante = assinante;
                        vendaDto.idVarejoFacil = item.id;
                        vendaDto.data = item.data;
                        vendaDto.lojaId = item.lojaId;
                        // The store CNPJ comes from the local store repository. Convert.ToInt64
                        // throws a FormatException on a non-numeric value, and that exception ends
                        // the whole sales section.
                        vendaDto.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        vendaDto.valor = item.valor;
                        vendaDto.acrescimo = item.acrescimo;
                        vendaDto.desconto = item.desconto;
                        vendaDto.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        vendaDto.valorItensCancelados = item.valorItensCancelados;
                        vendaDto.dataVenda = item.dataVenda;
                        vendaDto.hora = item.hora;
                        vendaDto.cancelada = item.cancelada;
                        // The subscriber's CNPJ goes through the same Int64 conversion, so a
                        // non-numeric value here also ends the section.
                        vendaDto.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        vendaDto.assinante = assinante;

                        // Each sale item keeps its remote id in ItemVendaId and the parent sale's
                        // remote id in idVarejoFacilVenda, and its id is set to 0.
                        if (!ReferenceEquals(item.itensVenda, null))
                            foreach (var itemVenda in item.itensVenda)
                            {
                                var itemVendaDto = _mapper.Map<ItemVenda>(itemVenda);
                                itemVendaDto.ItemVendaId = itemVenda.id;
                                itemVendaDto.idVarejoFacilVenda = vendaDto.idVarejoFacil;
                                itemVendaDto.id = 0;
                                vendaDto.itensVenda.Add(itemVendaDto);
                            }

                        // The sale is added together with its items. Sales have no ValidarId
                        // check.
                        _vendaRepositorio.Adicionar(vendaDto);
                    }

                    ultimoResultado = ultimoResultado + vendaResponse.count;
                } while (ultimoResultado < vendaResponse.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            // A single failed section is enough to turn the reply into a 400 carrying every
            // collected message, even though the other sections' data was already sent to the
            // repositories. An empty list gives a 200 with no body.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
