/*
 * Copies one configured account's data from a remote retail API into local repositories through a
 * single GET action. The action builds two Refit clients from one base address. It first stores or
 * finds the subscriber record, then runs one block per entity type; each block pages through a
 * remote list and hands every mapped row to its repository. All blocks share the subscriber, the
 * token variable and the error list, and most resume from a per-subscriber offset. Order matters:
 * the subscriber comes first, sections come before groups and subgroups, and stores are loaded
 * before sales look up store CNPJs.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.InterfaceConsumoVarejoFacil;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        
        /// <summary>
        /// Pulls every entity for one subscriber in a fixed order and returns 200 OK when no block
        /// failed, else 400 with the failures' messages. Each block has its own try/catch, so an
        /// exception in one block ends only that block and the next one still runs.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSHOPPING_LORVALOR_PE")]
        public ActionResult APIVarejoFacilSHOPPING_LORVALOR_PE()
        {
            // Both Refit clients share one configured base address. The data client appends "v1"
            // directly with no separator, so the configured value decides the final path.
            // Authentication goes through the bare address and every data call goes through the
            // "v1" one.
            var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_LORVALOR_PE"]);
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_LORVALOR_PE"] + "v1");
            // User and password come from two other configuration sections keyed by the same name.
            // The configuration indexer returns null for a missing key, and that null is passed to
            // ApiRoutes.auth as is.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_LORVALOR_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_LORVALOR_PE"];
            // This first authentication sits outside every try block. If it throws, the exception
            // leaves the action instead of being turned into a 400 answer or added to the error
            // list.
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            // Starts as null. If the subscriber block throws, the endpoint answers 400 and no later
            // block runs.
            Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            // The subscriber is resolved before anything else because every later block tags its
            // rows with it and reads its starting offset through it.
            try
            {
                // Task.Result blocks the request thread until the call completes. A failure
                // surfaces as an AggregateException, whose Message is the wrapper's text rather
                // than the inner error's. This is the only data call here that takes no access
                // token.
                var resultAssinante = clienteDados.Assinante().Result;
                assinante = _mapper.Map<Assinante>(resultAssinante);
                // The remote id is copied into idVarejoFacil by hand after mapping. Every entity
                // below repeats this step, and ValidarId just below receives this value.
                assinante.idVarejoFacil = resultAssinante.id;

                // Adicionar runs only when ValidarId returns true for this remote id and
                // subscriber. Otherwise nothing is written here, and the stored row is read back
                // on the next step.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // Re-reading by CNPJ replaces the mapped object with whatever the repository
                // returns, whether it was just added or already stored. Every later block attaches
                // its rows to this returned instance.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception ex)
            {
                // Only this block ends the action early. The answer carries this one message as a
                // string, not the list that the final return sends.
                return BadRequest(ex.Message);
            }

            try
            {
                // Each paged block below has this shape: take the offset from PegarUltimoValor for
                // the subscriber, get a new token, fetch the page at that offset, add every item,
                // advance by the page's count, and repeat while below total. Example: offset 0,
                // pages of 100 and a total of 250 fetch at 0, 100 and 200, then stop when the
                // offset reaches 300.
                var inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                // The page variable is declared outside the do block because the while condition
                // sits outside the loop body's scope and must read the last page's total.
                DevolucaoResponse devolucaoPagina = null;

                // Because this is a do-while, at least one request is always sent, even when the
                // stored offset already equals the remote total. Any items that page returns are
                // still added.
                do
                {
                    // A token is requested again before every page, so each page request carries a
                    // token obtained just before it.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, inicio).Result;
                    // Each returned reason is added with no ValidarId check. Only the subscriber,
                    // sections, groups and subgroups pass through such a guard.
                    foreach (var item in devolucaoPagina.items)
                    {
                        var devolucao = _mapper.Map<Devolucao>(item);

                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // The offset grows by the count the page reports, not by a fixed size. The
                    // loop ends only once the sum of reported counts brings inicio up to total.
                    inicio = inicio + devolucaoPagina.count;
                }
                while (inicio < devolucaoPagina.total);
            }
            catch (Exception ex)
            {
                // Recording the message instead of returning lets the financial categories block
                // still run with the same subscriber. The final answer lists every such message.
                erros.Add(ex.Message);
            }

            try
            {
                // Financial categories page exactly like the reasons above. Their own repository
                // supplies the starting offset, and each row goes through the mapper before its
                // remote id and subscriber are set.
                var inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, inicio).Result;
                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    inicio = inicio + categoriaFinanceiraPagina.count;
                }
                while (inicio < categoriaFinanceiraPagina.total);
            }
            catch (Exception ex)
            {
                // As with every block after the subscriber, a failure here ends only this block.
                erros.Add(ex.Message);
            }
            try
            {

                // Payments resume from their own stored offset. The header is copied by hand, and
                // the mapper is used only for the finalization and item children.
                var inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Unlike most calls here, this one passes a third argument, 500. The offset
                    // still advances by the count each page reports, not by that argument.
                    pagamentoPagina = clienteDados.PDVPagamento(auth.accessToken, inicio, 500).Result;
                    foreach (var item in pagamentoPagina.items)
                    {
                        // A fresh Pagamento is filled field by field. Any response field not
                        // assigned below is not carried onto the stored payment header.
                        var pagamento = new Pagamento();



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

                        // Each coupon-return id becomes its own DevolucaoPagamento holding just
                        // that id. A null list is skipped by this check, and an empty one adds
                        // nothing.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolucoesDeCupom in item.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = devolucoesDeCupom;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacoes in item.finalizacoes)
                            {
                                var dadosFinalizacoes = _mapper.Map<FinalizacaoPagamento>(finalizacoes);
                                // The remote finalization id is kept in FinalizacaoPagamentoId,
                                // and id is then set to 0. The mapped remote value therefore does
                                // not stay in the row's own id.
                                dadosFinalizacoes.FinalizacaoPagamentoId = finalizacoes.id;
                                dadosFinalizacoes.id = 0;
                                pagamento.finalizacoes.Add(dadosFinalizacoes);
                            }
                        }
                        if (item.itensPagamento!= null)
                        {
                            foreach (var itensPagamento in item.itensPagamento)
                            {
                                // Payment items are mapped without re-keying, so they keep
                                // whatever id the mapper copies. The finalizations above are
                                // handled differently.
                                var dadosItensPagamento = _mapper.Map<ItemPagamento>(itensPagamento);
                                pagamento.itensPagamento.Add(dadosItensPagamento);
                            }
                        }

                        // One Adicionar call per payment writes the header with its child lists
                        // already attached.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }

                    inicio = inicio + pagamentoPagina.count;
                }
                while (inicio < pagamentoPagina.total);
            }
            catch (Exception ex)
            {
                // A payment failure is recorded here, and receipts still run next.
                erros.Add(ex.Message);
            }

            try
            {
                // The offset starts from the stored receipts and is advanced by `count`.
                var inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                // As in every paged block, the page variable lives outside the loop so the while
                // condition can read its total.
                PDVRecebimentoResponse recebimentoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Receipt requests pass no third argument, unlike payments and sales.
                    recebimentoPagina = clienteDados.PDVRecebimento(auth.accessToken, inicio).Result;
                    foreach (var item in recebimentoPagina.items)
                    {
                        // The receipt header is copied by hand like the payment header.
                        // RecebimentoId is explicitly set to null, and the remote id goes into
                        // idVarejoFacil.
                        var dadosRecebimento = new Recebimento();
                        dadosRecebimento.assinante = assinante;
                        dadosRecebimento.RecebimentoId = null;
                        dadosRecebimento.idVarejoFacil = item.id;
                        dadosRecebimento.idExterno = item.idExterno;
                        dadosRecebimento.sequencial = item.sequencial;
                        dadosRecebimento.numeroCaixa = item.numeroCaixa;
                        dadosRecebimento.data = item.data;
                        dadosRecebimento.lojaId = item.lojaId;
                        dadosRecebimento.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        dadosRecebimento.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        dadosRecebimento.funcionarioId = item.funcionarioId;
                        dadosRecebimento.autorizadorId = item.autorizadorId;
                        dadosRecebimento.codigoImpressora = item.codigoImpressora;
                        dadosRecebimento.contadorDocumento = item.contadorDocumento;
                        dadosRecebimento.coo = item.coo;
                        dadosRecebimento.numeroEquipamento = item.numeroEquipamento;
                        dadosRecebimento.sequencialOperador = item.sequencialOperador;
                        dadosRecebimento.serieEquipamento = item.serieEquipamento;
                        dadosRecebimento.valor = item.valor;

                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacoes in item.finalizacoes)
                            {
                                var dadosFinalizacoes = _mapper.Map<FinalizacaoRecebimento>(finalizacoes);
                                // The remote finalization id goes into FinalizacaoRecebimentoId and the
                                // local id is zeroed, the same re-keying the payment finalizations
                                // use.
                                dadosFinalizacoes.FinalizacaoRecebimentoId = finalizacoes.id;
                                dadosFinalizacoes.id = 0;
                                dadosRecebimento.finalizacoes.Add(dadosFinalizacoes);
                            }
                        }
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itensRecebimento in item.itensRecebimento)
                            {
                                // Receipt items are re-keyed like finalizations: the remote id
                                // moves to ItemRecebimentoId and id becomes 0. Payment items are
                                // not re-keyed this way.
                                var dadosItensRecebimento = _mapper.Map<ItemRecebimento>(itensRecebimento);
                                dadosItensRecebimento.ItemRecebimentoId = itensRecebimento.id;
                                dadosItensRecebimento.id = 0;
                                dadosRecebimento.itensRecebimento.Add(dadosItensRecebimento);
                            }
                        }

                        // Each receipt is written once, with both child lists attached.
                        _recebimentoRepositorio.Adicionar(dadosRecebimento);
                    }

                    inicio = inicio + recebimentoPagina.count;
                }
                while (inicio < recebimentoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Coupon returns resume from their own stored offset and go through the mapper
                // alone, then get their remote id and subscriber.
                var inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, inicio).Result;
                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        // The mapper builds the whole row; only idVarejoFacil and assinante are
                        // set by hand afterwards.
                        var dadosDevolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        dadosDevolucaoCupom.idVarejoFacil = item.id;
                        dadosDevolucaoCupom.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(dadosDevolucaoCupom);
                    }

                    inicio = inicio + devolucaoCupomPagina.count;
                }
                while (inicio < devolucaoCupomPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Stores resume from their own stored offset. Each store is assembled by hand and
                // is not checked with ValidarId before being added.
                var inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    lojaPagina = clienteDados.Loja(auth.accessToken, inicio).Result;
                    foreach (var item in lojaPagina.items)
                    {
                        // The store's location-id list is built first, then every scalar field is
                        // copied from the response.
                        var dadosLoja = new Loja();

                        // This if has no braces, so it governs only the foreach below. Each
                        // returned id becomes a LocaisDaLojaId whose idLoja holds it.
                        if (item.locaisDaLojaId != null)
                            foreach (var locaisDaLojaId in item.locaisDaLojaId)
                            {
                                var dadosLocaisId = new LocaisDaLojaId();
                                dadosLocaisId.idLoja = locaisDaLojaId;
                                dadosLoja.locaisDaLojaId.Add(dadosLocaisId);
                            }

                        dadosLoja.assinante = assinante;
                        dadosLoja.idVarejoFacil = item.id;
                        dadosLoja.agenteValidacao = item.agenteValidacao;
                        dadosLoja.aliquotaTotal = item.aliquotaTotal;
                        // Apart from the id, this is the only store field in the list whose name
                        // differs between the two sides: atividadeEconomica is stored as
                        // atividadeEconomicaEnum.
                        dadosLoja.atividadeEconomicaEnum = item.atividadeEconomica;
                        dadosLoja.ativo = item.ativo;
                        dadosLoja.bairro = item.bairro;
                        dadosLoja.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        dadosLoja.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        dadosLoja.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        dadosLoja.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        dadosLoja.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        dadosLoja.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        dadosLoja.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        dadosLoja.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        dadosLoja.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        dadosLoja.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        dadosLoja.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        dadosLoja.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        dadosLoja.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        dadosLoja.cei = item.cei;
                        dadosLoja.cep = item.cep;
                        dadosLoja.chaveDoServer = item.chaveDoServer;
                        dadosLoja.codigoIbge = item.codigoIbge;
                        dadosLoja.codigoPais = item.codigoPais;
                        dadosLoja.codReceitaCOFINS = item.codReceitaCOFINS;
                        dadosLoja.codReceitaICMS = item.codReceitaICMS;
                        dadosLoja.codReceitaICMSST = item.codReceitaICMSST;
                        dadosLoja.codReceitaPIS = item.codReceitaPIS;
                        dadosLoja.codRecolherICMSST = item.codRecolherICMSST;
                        dadosLoja.cofins = item.cofins;
                        dadosLoja.complemento = item.complemento;
                        dadosLoja.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        dadosLoja.conciliadora = item.conciliadora;
                        dadosLoja.contaDeEmailId = item.contaDeEmailId;
                        dadosLoja.controlaCartao = item.controlaCartao;
                        dadosLoja.controlaValidade = item.controlaValidade;
                        dadosLoja.cpp = item.cpp;
                        dadosLoja.crt = item.crt;
                        dadosLoja.csll = item.csll;
                        dadosLoja.descricaoMunicipio = item.descricaoMunicipio;
                        dadosLoja.ecommerce = item.ecommerce;
                        dadosLoja.email = item.email;
                        dadosLoja.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        dadosLoja.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        dadosLoja.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        dadosLoja.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        dadosLoja.faixaFinal = item.faixaFinal;
                        dadosLoja.faixaInicial = item.faixaInicial;
                        dadosLoja.fantasia = item.fantasia;
                        dadosLoja.faturamedoInicial = item.faturamedoInicial;
                        dadosLoja.fax = item.fax;
                        dadosLoja.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        dadosLoja.holdingId = item.holdingId;
                        dadosLoja.homePage = item.homePage;
                        dadosLoja.icms = item.icms;
                        dadosLoja.idExterno = item.idExterno;
                        dadosLoja.inscricaoMunicipal = item.inscricaoMunicipal;
                        dadosLoja.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        dadosLoja.ip = item.ip;
                        dadosLoja.ipi = item.ipi;
                        dadosLoja.irpj = item.irpj;
                        dadosLoja.iss = item.iss;
                        dadosLoja.logradouro = item.logradouro;
                        dadosLoja.matriz = item.matriz;
                        dadosLoja.meses = item.meses;
                        dadosLoja.metroQuadrado = item.metroQuadrado;
                        dadosLoja.mix = item.mix;
                        dadosLoja.nome = item.nome;

                        dadosLoja.numero = item.numero;
                        dadosLoja.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        dadosLoja.numeroDoDocumento = item.numeroDoDocumento;
                        dadosLoja.orgaoExpedidor = item.orgaoExpedidor;
                        dadosLoja.perfilFiscal = item.perfilFiscal;
                        dadosLoja.pis = item.pis;
                        dadosLoja.pontoReferencia = item.pontoReferencia;
                        dadosLoja.porta = item.porta;
                        dadosLoja.precoAplicado = item.precoAplicado;
                        dadosLoja.ramoAtuacaoId = item.ramoAtuacaoId;
                        dadosLoja.redeSocial = item.redeSocial;
                        dadosLoja.regimeEstadual = item.regimeEstadual;

                        dadosLoja.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        dadosLoja.regimeFederal = item.regimeFederal;
                        dadosLoja.regimeMunicipal = item.regimeMunicipal;
                        dadosLoja.sigla = item.sigla;
                        dadosLoja.suframa = item.suframa;
                        dadosLoja.telefone1 = item.telefone1;
                        dadosLoja.telefone2 = item.telefone2;
                        dadosLoja.tipo = item.tipo;
                        dadosLoja.tipoContribuinte = item.tipoContribuinte;
                        dadosLoja.tokenBRWS = item.tokenBRWS;
                        dadosLoja.tokenNetpoints = item.tokenNetpoints;
                        dadosLoja.twitter = item.twitter;
                        dadosLoja.uf = item.uf;
                        dadosLoja.validarIcms = item.validarIcms;
                        dadosLoja.validarPisCofins = item.validarPisCofins;
                        dadosLoja.versaoDoPDV = item.versaoDoPDV;
                        dadosLoja.versaoDoServer = item.versaoDoServer;
                        dadosLoja.versaoNFe = item.versaoNFe;

                        // The sales block later calls PegarCNPJ on this repository with each
                        // sale's lojaId, and this block runs before it.
                        _lojaRepositorio.Adicionar(dadosLoja);

                    }

                    inicio = inicio + lojaPagina.count;
                }
                while (inicio < lojaPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Prices page from the stored offset.
                var inicio = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Prices go through the mapper alone. The remote id and subscriber are set
                    // afterwards, as for the other simple entities.
                    precoPagina = clienteDados.ProdutoPreco(auth.accessToken, inicio).Result;
                    foreach (var item in precoPagina.items)
                    {
                        var preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }

                    inicio = inicio + precoPagina.count;
                }
                while (inicio < precoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Genres page the same way as prices, starting from their own stored offset.
                var inicio = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoPagina = clienteDados.ProdutoGenero(auth.accessToken, inicio).Result;
                    foreach (var item in generoPagina.items)
                    {
                        var dadosGenero = _mapper.Map<Genero>(item);
                        dadosGenero.idVarejoFacil = item.id;
                        dadosGenero.assinante = assinante;
                        _generoRepositorio.Adicionar(dadosGenero);
                    }

                    inicio = inicio + generoPagina.count;
                }
                while (inicio < generoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Costs page the same way as prices, starting from their own stored offset.
                var inicio = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoPagina = clienteDados.ProdutoCusto(auth.accessToken, inicio).Result;
                    foreach (var item in custoPagina.items)
                    {
                        var dadosCusto = _mapper.Map<Custo>(item);
                        dadosCusto.idVarejoFacil = item.id;
                        dadosCusto.assinante = assinante;
                        _custoRepositorio.Adicionar(dadosCusto);
                    }

                    inicio = inicio + custoPagina.count;
                }
                while (inicio < custoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            try
            {
                // Products resume from their own stored offset. The scalar fields are copied by
                // hand, and then each child list is built from the response behind its own null
                // check.
                var inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoPagina = clienteDados.ProdutoProduto(auth.accessToken, inicio).Result;
                    foreach (var item in produtoPagina.items)
                    {
                        // Any product response field not assigned below is not stored on the
                        // product row.
                        var produto = new Produto();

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



                        // aplicacoesIds and caracteristicasIds are plain id lists. Each id is
                        // wrapped in its own small entity before it is added to the product.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var aplicacoesIds in item.aplicacoesIds)
                            {
                                var dadosAplicacaoIds = new AplicacoesIds();
                                dadosAplicacaoIds.aplicacoesIds = aplicacoesIds;
                                produto.AplicacoesIds.Add(dadosAplicacaoIds);
                            }
                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var caracteristicas in item.caracteristicasIds)
                            {
                                var dadosCaracteristicasId = new CaracteristicasIds();
                                dadosCaracteristicasId.caracteristicasIds = caracteristicas;
                                produto.caracteristicasIds.Add(dadosCaracteristicasId);
                            }
                        }
                        if(item.componentes != null)
                        {
                            foreach (var componente in item.componentes)
                            {
                                var dadosComponente = _mapper.Map<Componente>(componente);
                                // Components are re-keyed with null rather than 0: the remote id
                                // goes into ComponenteId and id becomes null. The assignment
                                // compiles only because Componente.id is nullable.
                                dadosComponente.ComponenteId = componente.id;
                                dadosComponente.id = null;
                                produto.Componentes.Add(dadosComponente);
                            }
                        }
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var regimesDoProduto in item.regimesDoProduto)
                            {
                                // RegimeEstadualProduto, PautaDoProduto and EstoqueDoProduto rows
                                // are added as the mapper returns them, with no re-keying of their
                                // ids.
                                var dadosRegimeDoProduto = _mapper.Map<RegimeEstadualProduto>(regimesDoProduto);
                                produto.RegimeEstadualProduto.Add(dadosRegimeDoProduto);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (var pautasDoProduto in item.pautasDoProduto)
                            {
                                var dadosPautadoProduto = _mapper.Map<PautaDoProduto>(pautasDoProduto);
                                produto.PautaDoProduto.Add(dadosPautadoProduto);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var estoqueDoProduto in item.estoqueDoProduto)
                            {
                                var dadosEstoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueDoProduto);
                                produto.EstoqueDoProduto.Add(dadosEstoqueDoProduto);
                            }
                        }
                        if(item.itensImpostosFederais != null)
                        {
                            foreach (var itensImpostosFederais in item.itensImpostosFederais)
                            {
                                var dadosItensImpostoFederal = _mapper.Map<ItemImpostoFederal>(itensImpostosFederais);
                                // ItemImpostoFederal rows follow the Componente pattern: the
                                // remote id goes into ItemImpostoFederalId and id becomes null.
                                dadosItensImpostoFederal.ItemImpostoFederalId = itensImpostosFederais.id;
                                dadosItensImpostoFederal.id = null;
                                produto.ItemImpostoFederal.Add(dadosItensImpostoFederal);
                            }
                        }

                        // The product and all of its attached child lists go to the repository in
                        // one call.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    inicio = inicio + produtoPagina.count;
                }
                while (inicio < produtoPagina.total);

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Sections, groups and subgroups share one try block. A failure at any stage skips
                // every later stage of the three and records a single message. Only the section
                // list resumes from a stored offset.
                var inicio = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoPagina = clienteDados.ProdutoSecao(auth.accessToken, inicio).Result;
                    foreach (var item in secaoPagina.items)
                    {
                        var dadosSecao = _mapper.Map<Secao>(item);
                        dadosSecao.assinante = assinante;
                        // The remote section id is stored as a string. ValidarId decides whether
                        // the section is added, the same guard the subscriber uses.
                        dadosSecao.idVarejoFacil = Convert.ToString(item.id);

                        if (_secaoRepositorio.ValidarId(dadosSecao.idVarejoFacil, dadosSecao.assinante))
                        {
                            _secaoRepositorio.Adicionar(dadosSecao);
                        }
                    }

                    inicio = inicio + secaoPagina.count;
                }
                while (inicio < secaoPagina.total);

                // After paging, the block reads back every stored section and keeps those whose
                // assinante equals the current one. Sections stored on earlier runs are therefore
                // walked again too.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var secao in secoes)
                {
                    // Group paging starts at 0 for each section instead of from a stored offset.
                    // Every run therefore requests all groups of all those sections, and ValidarId
                    // alone decides which of them are added.
                    int inicioGrupo = 0;
                    GrupoResponse grupoPagina = null;

                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Groups are requested per section, using that section's idVarejoFacil
                        // string.
                        grupoPagina = clienteDados.Grupo(auth.accessToken, secao.idVarejoFacil, inicioGrupo).Result;
                        foreach (var item in grupoPagina.items)
                        {
                            var dadosGrupo = _mapper.Map<Grupo>(item);
                            dadosGrupo.assinante = assinante;
                            dadosGrupo.idVarejoFacil = Convert.ToString(item.id);

                            // The guard also receives secaoId, which is whatever the mapper set on
                            // the group. The code does not copy it from the section being walked.
                            if (_grupoRepositorio.ValidarId(dadosGrupo.idVarejoFacil, dadosGrupo.assinante, dadosGrupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(dadosGrupo);
                            }
                        }

                        inicioGrupo = inicioGrupo + grupoPagina.count;
                    }
                    while (inicioGrupo < grupoPagina.total);
                }

                // Subgroups are walked the same way, over every stored group of this subscriber,
                // each group starting again at offset 0.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var grupo in grupos)
                {
                    int inicioSubGrupo = 0;
                    SubGrupoResponse subGrupoPagina = null;

                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Each subgroup request names both the group's remote id and its secaoId
                        // converted to a string.
                        subGrupoPagina = clienteDados.SubGrupo(auth.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;
                        foreach (var item in subGrupoPagina.items)
                        {
                            var dadosSubGrupo = _mapper.Map<SubGrupo>(item);
                            dadosSubGrupo.assinante = assinante;
                            dadosSubGrupo.idVarejoFacil = Convert.ToString(item.id);
                            // The subgroup guard receives the mapped secaoId, mirroring the group
                            // guard above.
                            if (_subGrupoRepositorio.ValidarId(dadosSubGrupo.idVarejoFacil, dadosSubGrupo.assinante, dadosSubGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(dadosSubGrupo);
                            }
                        }

                        inicioSubGrupo = inicioSubGrupo + subGrupoPagina.count;
                    }
                    while (inicioSubGrupo < subGrupoPagina.total);
                }
            }
            catch(Exception ex)
            {
                // This one message stands for whichever of the three stages failed.
                erros.Add(ex.Message);
            }



            try
            {
                // Sales resume from their own stored offset. Each sale's header is copied by hand,
                // enriched with two CNPJ values, and written with its items.
                var inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Sales pass 250 as a third argument. The offset still advances by each page's
                    // reported count.
                    vendaPagina = clienteDados.VendaCuponFiscal(auth.accessToken, inicio,250).Result;
                    foreach (var item in vendaPagina.items)
                    {
                        var venda = new Venda();

                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // Each sale triggers a PegarCNPJ lookup by lojaId. Convert.ToInt64 gives 0
                        // for a null result and throws FormatException on text that is not a whole
                        // number, which ends the entire sales block.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's CNPJ string is converted the same way. If
                        // ObterPorCNPJ found no subscriber, `assinante` is null here and the first
                        // sale throws.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in item.itensVenda)
                            {
                                var dadosItensVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                dadosItensVenda.ItemVendaId = itemVendaResponse.id;
                                // Each sale item keeps its own remote id in ItemVendaId and its
                                // sale's remote id in idVarejoFacilVenda. Its id is zeroed, like
                                // the other re-keyed children.
                                dadosItensVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                dadosItensVenda.id = 0;
                                venda.itensVenda.Add(dadosItensVenda);
                            }
                        }

                        // The sale is written once, with all its items attached.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    inicio = inicio + vendaPagina.count;
                }
                while (inicio < vendaPagina.total);
            }
            catch (Exception ex)
            {
                // This is the last block. Its message joins any earlier ones in the list that the
                // final return reports.
                erros.Add(ex.Message);
            }

            // Returns 200 OK unless a block was abandoned because of an exception; then 400 with
            // the messages.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
