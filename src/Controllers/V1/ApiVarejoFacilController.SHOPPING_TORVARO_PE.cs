/*
 * Copies data for the configuration keys suffixed SHOPPING_TORVARO_PE from the VarejoFacil REST
 * API into local repositories, one record type after another. Two Refit clients are built from the
 * same configured address: one for authentication, one for data. Most data sections ask the
 * matching repository for a starting offset. They then fetch pages until the offset reaches the
 * total the API reports, map each item into a domain entity and hand it to the repository. The
 * subscriber is loaded and stored first, and every later section attaches that stored instance to
 * its records. Failures in later sections are collected as messages and reported together at the
 * end.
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
        /// The sections run in a fixed order: subscriber, returns, financial categories, payments,
        /// receipts, coupon returns, stores, prices, product types, costs, products, sections with
        /// their groups and subgroups, then sales. Each section has its own try block, so an
        /// exception stops only the rest of that section. The next section still runs, except
        /// after a subscriber failure, which ends the request with 400.
        /// </summary>
        [HttpGet(template: "api/APIVarejoFacilSHOPPING_TORVARO_PE")]
        public ActionResult APIVarejoFacilSHOPPING_TORVARO_PE()
        {
            // This client has no suffix and is passed only to ApiRoutes.auth, so token requests go
            // to the configured address exactly as written.
            var gerenciadorAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_TORVARO_PE"]);
            // The data client's address is the configured value with "v1" appended as plain text,
            // with no separator added. Whether the path reads …/v1 or …v1 therefore depends on how
            // the configured value ends. Every data call in this method goes through this client,
            // including the subscriber call that takes no token.
            var gerenciadorDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_TORVARO_PE"] + "v1");
            // The configuration indexer yields null for a missing key, and that null is passed on
            // to ApiRoutes.auth as it stands.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_TORVARO_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_TORVARO_PE"];
            // This first token request runs before any try block. An exception here therefore
            // leaves the method rather than becoming a 400 or an entry in erros. Each later
            // section requests a token of its own before it sends one.
            var auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
            // Set by the subscriber section. If that section throws, the endpoint answers 400 and
            // no later section runs.
            Assinante assinanteCriado = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            #region Assinante
            try
            {

                // .Result blocks the request thread until the Refit call completes. A failure
                // surfaces as an AggregateException, and that exception's message is what the
                // catch returns.
                var assinante = gerenciadorDados.Assinante().Result;
                // AutoMapper builds the entity, then the API's id is copied into idVarejoFacil by
                // hand. The local record thus carries the remote id next to whatever key the store
                // assigns.
                assinanteCriado = _mapper.Map<Assinante>(assinante);
                assinanteCriado.idVarejoFacil = assinante.id;
                // Adicionar is called only when ValidarId returns true for this remote id.
                // Otherwise nothing is written here, and the lookup below alone decides which
                // stored subscriber the later sections use.
                if (_assinanteRepositorio.ValidarId(assinanteCriado.idVarejoFacil, assinanteCriado))
                {
                    _assinanteRepositorio.Adicionar(assinanteCriado);
                }

                // The mapped object is replaced by the instance read back by CNPJ. Every record
                // saved later points at this stored subscriber, not at the freshly mapped copy,
                // and the sales section also reads its cnpj from it.
                assinanteCriado = _assinanteRepositorio.ObterPorCNPJ(assinanteCriado.cnpj);
            }
            catch (Exception e)
            {
                // The exception's message is returned with a 400. No later section runs.
                return BadRequest(e.Message);
            }
            #endregion
            #region Devoluções

            try
            {
                // The first offset comes from PegarUltimoValor for this subscriber instead of
                // zero, so the first request can begin past the start of the remote list.
                var inicio = _devolucaoRepositorio.PegarUltimoValor(assinanteCriado);
                // This is declared outside the loop because the while condition reads its total
                // after the body runs. It is always assigned in the body before that read.
                DevolucaoResponse devolucaoPagina = null;
                do
                {
                    // A new token is requested before every page, so each page request carries a
                    // token obtained just before it.
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    devolucaoPagina = gerenciadorDados.FinanceiroMotivoDevolucao(auth.accessToken, inicio).Result;
                    // Each item on the page becomes one Devolucao holding the remote id and the
                    // stored subscriber. Each one is passed to Adicionar separately.
                    foreach (var item in devolucaoPagina.items)
                    {
                        var devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinanteCriado;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }
                    // inicio advances by the item count the page reports. Example: start 0, pages
                    // of 100, total 250. inicio goes to 100, 200, then 300, and the loop stops
                    // after the third page because 300 is not below 250. A start already at or
                    // past total still fetches one page, since the check follows the body.
                    inicio += devolucaoPagina.count;
                } while (inicio < devolucaoPagina.total);

            }
            catch (Exception e)
            {
                // The message is recorded and the method moves on to the next section. Records
                // already passed to Adicionar before the failure are not removed by this method.
                erros.Add(e.Message);
            }

            #endregion

            #region Financeiro Categoria
            try
            {
                // Unlike the other paged sections, this one requests a token once before the loop.
                // Every page of financial categories reuses that same token.
                auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                var inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinanteCriado);
                FinanceiroCategoriaResponse financeiro = null;

                do
                {
                    financeiro = gerenciadorDados.FinanceiroCategoria(auth.accessToken, inicio).Result;
                    foreach (var item in financeiro.items)
                    {
                        // Categories go through the mapper. The subscriber and remote id are then
                        // set before each single Adicionar call.
                        var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        categoriaFinanceira.assinante = assinanteCriado;
                        categoriaFinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }
                    inicio += financeiro.count;
                } while (inicio < financeiro.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion
            #region Pagamento
            // Payments are built by hand, not by the mapper. Each payment's child lists are
            // assembled here and stored together with it in one Adicionar call.
            try
            {
                var inicio = _pagamentoRepositorio.PegarUltimoValor(assinanteCriado);
                PDVPagamentoResponse pagamentoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    // Payments ask for pages of 500. Only this section and sales pass a page size;
                    // the other sections pass none.
                    pagamentoPagina = gerenciadorDados.PDVPagamento(auth.accessToken, inicio, 500).Result;
                    foreach (var item in pagamentoPagina.items)
                    {

                        // Each field is copied one by one from the API item. A field added to the
                        // API response is stored only if a line for it is added here.
                        var pagamento = new Pagamento();
                        pagamento.idVarejoFacil = item.id;
                        pagamento.assinante = assinanteCriado;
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
                        if (item.devolucoesDeCupomIds != null)
                        {
                            // Each coupon-return id on the payment becomes its own
                            // DevolucaoPagamento row holding just that id. A null list adds no
                            // such rows.
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = idDevolucao;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }

                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacao in item.finalizacoes)
                            {
                                // The remote finalization id is moved into FinalizacaoPagamentoId
                                // and id is reset to 0. The remote value is kept while id no
                                // longer carries it; receipts below do the same.
                                var novaFinalizacao = _mapper.Map<FinalizacaoPagamento>(finalizacao);
                                novaFinalizacao.FinalizacaoPagamentoId = finalizacao.id;
                                novaFinalizacao.id = 0;
                                pagamento.finalizacoes.Add(novaFinalizacao);
                            }
                        }
                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPag in item.itensPagamento)
                            {
                                // Payment items are mapped without moving or resetting their id,
                                // unlike the finalizations above. Their id stays as the mapper set
                                // it.
                                var novoItemPagamento = _mapper.Map<ItemPagamento>(itemPag);
                                pagamento.itensPagamento.Add(novoItemPagamento);
                            }

                        }
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    // Same paging rule as the returns section. With 500 per page and a total of
                    // 1200 from offset 0, inicio goes 500, 1000, 1500, so three requests.
                    inicio += pagamentoPagina.count;
                } while (inicio < pagamentoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion

            #region Recebimento
            try
            {

                var inicio = _recebimentoRepositorio.PegarUltimoValor(assinanteCriado);
                PDVRecebimentoResponse recebimentoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    // Receipts pass no page size. The token is refreshed per page as in the
                    // returns section.
                    recebimentoPagina = gerenciadorDados.PDVRecebimento(auth.accessToken, inicio).Result;
                    foreach (var item in recebimentoPagina.items)
                    {
                        // Receipts are filled field by field like payments. RecebimentoId is
                        // cleared on purpose while the remote id goes to idVarejoFacil.
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinanteCriado;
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
                            foreach (var finalizacao in item.finalizacoes)
                            {
                                var novaFinalizacao = _mapper.Map<FinalizacaoRecebimento>(finalizacao);
                                // For receipts, the remote finalization id is kept in
                                // FinalizacaoRecebimentoId, and id is set to 0 so the store generates the
                                // key.
                                novaFinalizacao.FinalizacaoRecebimentoId = finalizacao.id;
                                novaFinalizacao.id = 0;
                                recebimento.finalizacoes.Add(novaFinalizacao);
                            }
                        }

                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimento in item.itensRecebimento)
                            {
                                // Receipt items follow the same rule as receipt finalizations. The
                                // remote id goes into ItemRecebimentoId and id becomes 0. Payment
                                // items, by contrast, keep the id the mapper gave them.
                                var novoItemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimento);
                                novoItemRecebimento.ItemRecebimentoId = itemRecebimento.id;
                                novoItemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(novoItemRecebimento);
                            }

                        }
                        // One Adicionar call stores the receipt together with its finalizations
                        // and items.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    inicio += recebimentoPagina.count;
                } while (inicio < recebimentoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Devolucao Cupom
            try
            {
                var inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinanteCriado);
                DevolucaoCupomResponse devolucaoCupom = null;
                do
                {
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    devolucaoCupom = gerenciadorDados.PDVTrocasDevolucaoCupon(auth.accessToken, inicio).Result;
                    foreach (var item in devolucaoCupom.items)
                    {
                        // Coupon returns rely entirely on the mapper. Only the remote id and the
                        // subscriber are set afterwards.
                        var novaDevolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        novaDevolucaoCupom.idVarejoFacil = item.id;
                        novaDevolucaoCupom.assinante = assinanteCriado;
                        _devolucaoCupomRepositorio.Adicionar(novaDevolucaoCupom);
                    }
                    inicio += devolucaoCupom.count;
                } while (inicio < devolucaoCupom.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Loja
            try
            {
                var inicio = _lojaRepositorio.PegarUltimoValor(assinanteCriado);
                LojaResponse loja = null;
                do
                {
                    // Stores refresh the token per page and pass no page size, like returns.
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    loja = gerenciadorDados.Loja(auth.accessToken, inicio).Result;
                    foreach (var item in loja.items)
                    {
                        // Stores are copied field by field. Among the copied fields, only
                        // atividadeEconomica changes name, landing in atividadeEconomicaEnum.
                        var novaLoja = new Loja();
                        // The if guards only the foreach that follows. Each id becomes a
                        // LocaisDaLojaId child storing it in idLoja, and a null list adds none.
                        if (item.locaisDaLojaId != null)
                            foreach (var itemId in item.locaisDaLojaId)
                            {
                                var locaisDaLoja = new LocaisDaLojaId();
                                locaisDaLoja.idLoja = itemId;
                                novaLoja.locaisDaLojaId.Add(locaisDaLoja);
                            }
                        novaLoja.assinante = assinanteCriado;
                        novaLoja.idVarejoFacil = item.id;
                        novaLoja.agenteValidacao = item.agenteValidacao;
                        novaLoja.aliquotaTotal = item.aliquotaTotal;
                        novaLoja.atividadeEconomicaEnum = item.atividadeEconomica;
                        novaLoja.ativo = item.ativo;
                        novaLoja.bairro = item.bairro;
                        novaLoja.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        novaLoja.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        novaLoja.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        novaLoja.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        novaLoja.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        novaLoja.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        novaLoja.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        novaLoja.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        novaLoja.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        novaLoja.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        novaLoja.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        novaLoja.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        novaLoja.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        novaLoja.cei = item.cei;
                        novaLoja.cep = item.cep;
                        novaLoja.chaveDoServer = item.chaveDoServer;
                        novaLoja.codigoIbge = item.codigoIbge;
                        novaLoja.codigoPais = item.codigoPais;
                        novaLoja.codReceitaCOFINS = item.codReceitaCOFINS;
                        novaLoja.codReceitaICMS = item.codReceitaICMS;
                        novaLoja.codReceitaICMSST = item.codReceitaICMSST;
                        novaLoja.codReceitaPIS = item.codReceitaPIS;
                        novaLoja.codRecolherICMSST = item.codRecolherICMSST;
                        novaLoja.cofins = item.cofins;
                        novaLoja.complemento = item.complemento;
                        novaLoja.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        novaLoja.conciliadora = item.conciliadora;
                        novaLoja.contaDeEmailId = item.contaDeEmailId;
                        novaLoja.controlaCartao = item.controlaCartao;
                        novaLoja.controlaValidade = item.controlaValidade;
                        novaLoja.cpp = item.cpp;
                        novaLoja.crt = item.crt;
                        novaLoja.csll = item.csll;
                        novaLoja.descricaoMunicipio = item.descricaoMunicipio;
                        novaLoja.ecommerce = item.ecommerce;
                        novaLoja.email = item.email;
                        novaLoja.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        novaLoja.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        novaLoja.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        novaLoja.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        novaLoja.faixaFinal = item.faixaFinal;
                        novaLoja.faixaInicial = item.faixaInicial;
                        novaLoja.fantasia = item.fantasia;
                        novaLoja.faturamedoInicial = item.faturamedoInicial;
                        novaLoja.fax = item.fax;
                        novaLoja.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        novaLoja.holdingId = item.holdingId;
                        novaLoja.homePage = item.homePage;
                        novaLoja.icms = item.icms;
                        novaLoja.idExterno = item.idExterno;
                        novaLoja.inscricaoMunicipal = item.inscricaoMunicipal;
                        novaLoja.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        novaLoja.ip = item.ip;
                        novaLoja.ipi = item.ipi;
                        novaLoja.irpj = item.irpj;
                        novaLoja.iss = item.iss;
                        novaLoja.logradouro = item.logradouro;
                        novaLoja.matriz = item.matriz;
                        novaLoja.meses = item.meses;
                        novaLoja.metroQuadrado = item.metroQuadrado;
                        novaLoja.mix = item.mix;
                        novaLoja.nome = item.nome;
                        novaLoja.numero = item.numero;
                        novaLoja.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        novaLoja.numeroDoDocumento = item.numeroDoDocumento;
                        novaLoja.orgaoExpedidor = item.orgaoExpedidor;
                        novaLoja.perfilFiscal = item.perfilFiscal;
                        novaLoja.pis = item.pis;
                        novaLoja.pontoReferencia = item.pontoReferencia;
                        novaLoja.porta = item.porta;
                        novaLoja.precoAplicado = item.precoAplicado;
                        novaLoja.ramoAtuacaoId = item.ramoAtuacaoId;
                        novaLoja.redeSocial = item.redeSocial;
                        novaLoja.regimeEstadual = item.regimeEstadual;
                        novaLoja.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        novaLoja.regimeFederal = item.regimeFederal;
                        novaLoja.regimeMunicipal = item.regimeMunicipal;
                        novaLoja.sigla = item.sigla;
                        novaLoja.suframa = item.suframa;
                        novaLoja.telefone1 = item.telefone1;
                        novaLoja.telefone2 = item.telefone2;
                        novaLoja.tipo = item.tipo;
                        novaLoja.tipoContribuinte = item.tipoContribuinte;
                        novaLoja.tokenBRWS = item.tokenBRWS;
                        novaLoja.tokenNetpoints = item.tokenNetpoints;
                        novaLoja.twitter = item.twitter;
                        novaLoja.uf = item.uf;
                        novaLoja.validarIcms = item.validarIcms;
                        novaLoja.validarPisCofins = item.validarPisCofins;
                        novaLoja.versaoDoPDV = item.versaoDoPDV;
                        novaLoja.versaoDoServer = item.versaoDoServer;
                        novaLoja.versaoNFe = item.versaoNFe;
                        // Stores are saved before prices, products and sales run. The sales
                        // section asks _lojaRepositorio for each sale's store CNPJ.
                        _lojaRepositorio.Adicionar(novaLoja);
                    }
                    inicio += loja.count;
                } while (inicio < loja.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion
            #region Preco
            try
            {
                var inicio = _precoRepositorio.PegarUltimoValor(assinanteCriado);
                PrecoResponse precoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    // Prices, product types and costs follow the same steps as the returns
                    // section. Each takes its offset from its repository, gets a token per page
                    // and converts items with the mapper. The remote id and subscriber are set
                    // before each Adicionar.
                    precoPagina = gerenciadorDados.ProdutoPreco(auth.accessToken, inicio).Result;
                    foreach (var item in precoPagina.items)
                    {
                        var preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinanteCriado;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }
                    inicio += precoPagina.count;
                } while (inicio < precoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion
            #region Genero
            try
            {
                var inicio = _generoRepositorio.PegarUltimoValor(assinanteCriado);
                GeneroResponse genero = null;

                do
                {
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    // ProdutoGenero pages are stored as Genero records, one Adicionar per item.
                    genero = gerenciadorDados.ProdutoGenero(auth.accessToken, inicio).Result;
                    foreach (var item in genero.items)
                    {
                        var novoGenero = _mapper.Map<Genero>(item);
                        novoGenero.idVarejoFacil = item.id;
                        novoGenero.assinante = assinanteCriado;
                        _generoRepositorio.Adicionar(novoGenero);
                    }
                    inicio += genero.count;
                } while (inicio < genero.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion
            #region Custo
            try
            {
                var inicio = _custoRepositorio.PegarUltimoValor(assinanteCriado);
                CustoResponse custoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    // Cost pages are stored as Custo records, with the same offset rule as the
                    // other paged sections.
                    custoPagina = gerenciadorDados.ProdutoCusto(auth.accessToken, inicio).Result;
                    foreach (var item in custoPagina.items)
                    {
                        var custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinanteCriado;
                        _custoRepositorio.Adicionar(custo);
                    }
                    inicio += custoPagina.count;
                } while (inicio < custoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            #endregion
            #region Produto
            try
            {
                var inicio = _produtoRepositorio.PegarUltimoValor(assinanteCriado);
                ProdutoResponse produtoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    // Products pass no page size and get a fresh token per page.
                    produtoPagina = gerenciadorDados.ProdutoProduto(auth.accessToken, inicio).Result;
                    foreach (var item in produtoPagina.items)
                    {
                        // Products are copied field by field. A list of scalar ids or child
                        // objects is turned into child rows only when it is not null.
                        var novoProduto = new Produto();
                        novoProduto.assinante = assinanteCriado;
                        novoProduto.idVarejoFacil = item.id;
                        novoProduto.altura = item.altura;
                        novoProduto.ativoNoEcommerce = item.ativoNoEcommerce;
                        novoProduto.atualizaFamilia = item.atualizaFamilia;
                        novoProduto.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        novoProduto.cest = item.cest;
                        novoProduto.codigoANP = item.codigoANP;
                        novoProduto.codigoInterno = item.codigoInterno;
                        novoProduto.comissaoCapitacao = item.comissaoCapitacao;
                        novoProduto.comissaoProducao = item.comissaoProducao;
                        novoProduto.comissaoVenda = item.comissaoVenda;
                        novoProduto.compoeTotalDaNota = item.compoeTotalDaNota;
                        novoProduto.composicao = item.composicao;
                        novoProduto.comprimento = item.comprimento;
                        novoProduto.controlaEstoque = item.controlaEstoque;
                        novoProduto.controlaNumeroSerie = item.controlaNumeroSerie;
                        novoProduto.controlaValidade = item.controlaValidade;
                        novoProduto.custoMedio = item.custoMedio;
                        novoProduto.dataAlteracao = item.dataAlteracao;
                        novoProduto.dataInclusao = item.dataInclusao;
                        novoProduto.dataSaida = item.dataSaida;
                        novoProduto.descontoMaximo1 = item.descontoMaximo1;
                        novoProduto.descontoMaximo2 = item.descontoMaximo2;
                        novoProduto.descontoMaximo3 = item.descontoMaximo3;
                        novoProduto.descricao = item.descricao;
                        novoProduto.descricaoReduzida = item.descricaoReduzida;
                        novoProduto.descricaoVariavel = item.descricaoVariavel;
                        novoProduto.diasDeSeguranca = item.diasDeSeguranca;
                        novoProduto.endereco = item.endereco;
                        novoProduto.enviaBalanca = item.enviaBalanca;
                        novoProduto.fatorBonificacao = item.fatorBonificacao;
                        novoProduto.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        novoProduto.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        novoProduto.finalidadeProduto = item.finalidadeProduto;
                        novoProduto.foraDeLinha = item.foraDeLinha;
                        novoProduto.fornecedorId = item.fornecedorId;
                        novoProduto.frenteLoja = item.frenteLoja;
                        novoProduto.funcionarioId = item.funcionarioId;
                        novoProduto.generoId = item.generoId;
                        novoProduto.grupoId = item.grupoId;
                        novoProduto.identificadorDeOrigem = item.identificadorDeOrigem;
                        novoProduto.idExterno = item.idExterno;
                        novoProduto.imagem = item.imagem;
                        novoProduto.incentivoZonaFranca = item.incentivoZonaFranca;
                        novoProduto.incidenciaIPI = item.incidenciaIPI;
                        novoProduto.indiceAT = item.indiceAT;
                        novoProduto.ipi = item.ipi;
                        novoProduto.itensEmbalagem = item.itensEmbalagem;
                        novoProduto.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        novoProduto.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        novoProduto.largura = item.largura;
                        novoProduto.localDeImpressaoId = item.localDeImpressaoId;
                        novoProduto.marcaId = item.marcaId;
                        novoProduto.medidaReferencial = item.medidaReferencial;
                        novoProduto.mix = item.mix;
                        novoProduto.modelo = item.modelo;
                        novoProduto.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        novoProduto.naturezaId = item.naturezaId;
                        novoProduto.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        novoProduto.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        novoProduto.pagaComissao = item.pagaComissao;
                        novoProduto.percentualPerda = item.percentualPerda;
                        novoProduto.permiteDesconto = item.permiteDesconto;
                        novoProduto.pesoBruto = item.pesoBruto;
                        novoProduto.pesoLiquido = item.pesoLiquido;
                        novoProduto.pesoVariavel = item.pesoVariavel;
                        novoProduto.precoVariavel = item.precoVariavel;
                        novoProduto.producao = item.producao;
                        novoProduto.produtoDestinoId = item.produtoDestinoId;
                        novoProduto.qtdMaximaVenda = item.qtdMaximaVenda;
                        novoProduto.quantidadeComposto = item.quantidadeComposto;
                        novoProduto.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        novoProduto.secaoId = item.secaoId;
                        novoProduto.situacaoFiscalId = item.situacaoFiscalId;
                        novoProduto.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        novoProduto.subgrupoId = item.subgrupoId;
                        novoProduto.tabelaA = item.tabelaA;
                        novoProduto.textoDaReceita = item.textoDaReceita;
                        novoProduto.tipoAgregacao = item.tipoAgregacao;
                        novoProduto.tipoBonificacao = item.tipoBonificacao;
                        novoProduto.tipoFatorKit = item.tipoFatorKit;
                        novoProduto.tipoIPI = item.tipoIPI;
                        novoProduto.tributacaoId = item.tributacaoId;
                        novoProduto.unidadeDeCompra = item.unidadeDeCompra;
                        novoProduto.unidadeDeReferencia = item.unidadeDeReferencia;
                        novoProduto.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        novoProduto.unidadeDeVenda = item.unidadeDeVenda;
                        novoProduto.validade = item.validade;
                        novoProduto.validadeMinima = item.validadeMinima;
                        novoProduto.valorAgregacao = item.valorAgregacao;
                        novoProduto.associacao = item.associacao;
                        if (item.aplicacoesIds != null)
                        {
                            // Each application id becomes its own AplicacoesIds row, and each
                            // characteristic id below becomes a CaracteristicasIds row.
                            foreach (var aplicacao in item.aplicacoesIds)
                            {
                                var aplicacaoProduto = new AplicacoesIds();
                                aplicacaoProduto.aplicacoesIds = aplicacao;
                                novoProduto.AplicacoesIds.Add(aplicacaoProduto);
                            }

                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var caracteristica in item.caracteristicasIds)
                            {
                                var caracteristicaProduto = new CaracteristicasIds();
                                caracteristicaProduto.caracteristicasIds = caracteristica;
                                novoProduto.caracteristicasIds.Add(caracteristicaProduto);
                            }
                        }
                        if (item.componentes != null)
                        {
                            foreach (var componente in item.componentes)
                            {
                                // Components keep the remote id in ComponenteId, and id is set to
                                // null rather than 0, so this id is nullable. Federal tax items
                                // below follow the same pattern.
                                var novoComponente = _mapper.Map<Componente>(componente);
                                novoComponente.ComponenteId = componente.id;
                                novoComponente.id = null;
                                novoProduto.Componentes.Add(novoComponente);
                            }
                        }

                        if (item.regimesDoProduto != null)
                        {
                            foreach (var regimeEstadualProduto in item.regimesDoProduto)
                            {
                                // State regimes, tax schedules and stock entries are mapped and
                                // attached with their ids left as the mapper set them.
                                var novoRegimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(regimeEstadualProduto);
                                novoProduto.RegimeEstadualProduto.Add(novoRegimeEstadualProduto);
                            }

                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (var pautaDoProduto in item.pautasDoProduto)
                            {
                                var novoPautaDoProduto = _mapper.Map<PautaDoProduto>(pautaDoProduto);
                                novoProduto.PautaDoProduto.Add(novoPautaDoProduto);
                            }

                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var estoqueDoProduto in item.estoqueDoProduto)
                            {
                                var novoEstoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueDoProduto);
                                novoProduto.EstoqueDoProduto.Add(novoEstoqueDoProduto);
                            }
                        }
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var itemImpostosFederais in item.itensImpostosFederais)
                            {
                                var novoItemImpostosFederais = _mapper.Map<ItemImpostoFederal>(itemImpostosFederais);
                                novoItemImpostosFederais.ItemImpostoFederalId = itemImpostosFederais.id;
                                novoItemImpostosFederais.id = null;
                                novoProduto.ItemImpostoFederal.Add(novoItemImpostosFederais);
                            }

                        }
                        // The product and all its child rows go to the repository in one Adicionar
                        // call.
                        _produtoRepositorio.Adicionar(novoProduto);
                    }
                    inicio += produtoPagina.count;
                } while (inicio < produtoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion
            #region Secao
            try
            {
                var inicio = _secaoRepositorio.PegarUltimoValor(assinanteCriado);
                SecaoResponse secao = null;
                do
                {
                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    secao = gerenciadorDados.ProdutoSecao(auth.accessToken, inicio).Result;
                    foreach (var item in secao.items)
                    {
                        var novaSecao = _mapper.Map<Secao>(item);
                        novaSecao.assinante = assinanteCriado;
                        // The remote id is stored as text. The group request below sends this
                        // stored text back to the API for each section.
                        novaSecao.idVarejoFacil = Convert.ToString(item.id);
                        // Sections, groups and subgroups are added only when ValidarId returns
                        // true. The other sections in this method call Adicionar without this
                        // check. Groups and subgroups also pass their secaoId.
                        if (_secaoRepositorio.ValidarId(novaSecao.idVarejoFacil, novaSecao.assinante))
                        {
                            _secaoRepositorio.Adicionar(novaSecao);
                        }
                    }
                    inicio += secao.count;
                } while (inicio < secao.total);


                // After the section pages, every section is reread and filtered in memory to those
                // whose assinante equals assinanteCriado under ==. The group loop covers every
                // section ObterTodos returns for this subscriber, not only those added above.
                var listaSecao = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinanteCriado).ToList();
                foreach (var secaoIn in listaSecao)
                {
                    // Group paging restarts at 0 for each section and consults no repository
                    // offset. Every run therefore requests all groups of every stored section.
                    var inicioGrupo = 0;
                    GrupoResponse grupoResult = null;
                    do
                    {
                        auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                        // Groups are requested per section, using that section's stored remote id,
                        // with a token fetched per page.
                        grupoResult = gerenciadorDados.Grupo(auth.accessToken, secaoIn.idVarejoFacil, inicioGrupo).Result;
                        foreach (var itemGrupo in grupoResult.items)
                        {
                            var grupo = _mapper.Map<Grupo>(itemGrupo);
                            grupo.assinante = assinanteCriado;
                            grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }

                        }
                        // Example: a section with 30 groups served 20 per page. inicioGrupo goes
                        // 20, then 40, so two requests for that section before moving on.
                        inicioGrupo += grupoResult.count;
                    } while (inicioGrupo < grupoResult.total);
                }
                // Groups are reread the same way, so the subgroup loop runs once per group stored
                // for this subscriber.
                var listaGrupo = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinanteCriado).ToList();
                foreach (var grupoIn in listaGrupo)
                {
                    var inicioSubGrupo = 0;
                    SubGrupoResponse subGrupoResult = null;
                    do
                    {
                        auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                        // Subgroups are requested with the group's remote id and its secaoId
                        // converted to text. Both values come from the stored group row.
                        subGrupoResult = gerenciadorDados.SubGrupo(auth.accessToken, grupoIn.idVarejoFacil, Convert.ToString(grupoIn.secaoId), inicioSubGrupo).Result;
                        foreach (var itemSubGrupo in subGrupoResult.items)
                        {
                            var subGrupo = _mapper.Map<SubGrupo>(itemSubGrupo);
                            subGrupo.assinante = assinanteCriado;
                            subGrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }
                        inicioSubGrupo += subGrupoResult.count;
                    } while (inicioSubGrupo < subGrupoResult.total);
                }

            }
            catch (Exception e)
            {
                // One try covers sections, groups and subgroups together. A failure on any of
                // their requests ends the rest of this block, including all remaining subgroups,
                // and is recorded once.
                erros.Add(e.Message);
            }
            #endregion
            #region Venda
            try
            {
                var inicio = _vendaRepositorio.PegarUltimoValor(assinanteCriado);
                VendaResponse venda = null;
                do
                {

                    auth = ApiRoutes.auth(gerenciadorAutenticacao, usuario, senha);
                    // Sales ask for pages of 250 and refresh the token before each page.
                    venda = gerenciadorDados.VendaCuponFiscal(auth.accessToken, inicio, 250).Result;
                    foreach (var item in venda.items)
                    {
                        // Sales are filled by hand. Each sale is stamped with two CNPJs: the
                        // store's, looked up locally, and the subscriber's.
                        var novaVenda = new Venda();
                        novaVenda.assinante = assinanteCriado;
                        novaVenda.idVarejoFacil = item.id;
                        novaVenda.data = item.data;
                        novaVenda.lojaId = item.lojaId;
                        // Convert.ToInt64 turns a null into 0 and throws FormatException for text
                        // that is not a plain integer. Such an exception ends the sales section,
                        // and its message is recorded.
                        novaVenda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinanteCriado));
                        novaVenda.valor = item.valor;
                        novaVenda.acrescimo = item.acrescimo;
                        novaVenda.desconto = item.desconto;
                        novaVenda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        novaVenda.valorItensCancelados = item.valorItensCancelados;
                        novaVenda.dataVenda = item.dataVenda;
                        novaVenda.hora = item.hora;
                        novaVenda.cancelada = item.cancelada;
                        // The subscriber's cnpj goes through the same conversion, so the same null
                        // and format rules apply on every sale.
                        novaVenda.assinanteCNPJ = Convert.ToInt64(assinanteCriado.cnpj);
                        novaVenda.assinante = assinanteCriado;
                        if (item.itensVenda != null)
                        {
                            foreach (var itemItensVenda in item.itensVenda)
                            {
                                var novoItemVenda = _mapper.Map<ItemVenda>(itemItensVenda);
                                // Each sale item keeps the remote item id in ItemVendaId. It is
                                // tied to its sale through the sale's remote id in
                                // idVarejoFacilVenda, and its id becomes 0.
                                novoItemVenda.ItemVendaId = itemItensVenda.id;
                                novoItemVenda.idVarejoFacilVenda = novaVenda.idVarejoFacil;
                                novoItemVenda.id = 0;
                                novaVenda.itensVenda.Add(novoItemVenda);
                            }
                        }
                        // One Adicionar per sale stores it with its items.
                        _vendaRepositorio.Adicionar(novaVenda);
                    }
                    inicio += venda.count;
                } while (inicio < venda.total);
            }
            catch (Exception e)
            {
                // Sales is the last section, and its message joins the others in the final
                // response.
                erros.Add(e.Message);
            }
            #endregion
            // The response is 200 OK when every section worked, else 400 with the failures' messages.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
