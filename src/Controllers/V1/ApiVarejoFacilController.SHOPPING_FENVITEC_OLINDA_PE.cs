/*
 * Copies one subscriber's data from a remote retail API into local repositories, feed by feed, and
 * answers with the messages of any feeds that failed. Two Refit clients built from the same
 * configured base address do the work: one obtains access tokens through ApiRoutes.auth, and the
 * other fetches the data pages. The subscriber is resolved first, and that stored instance is
 * attached to every row the later feeds write. Each paged feed starts at the offset its
 * repository's PegarUltimoValor returns and keeps requesting pages until the running offset
 * reaches the reported total. Stores are loaded before sales because each sale looks up its
 * store's CNPJ, and groups and subgroups are read from the sections and groups already stored.
 */
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace APICalsarex.Controllers.V1
{
  public partial class ApiVarejoFacilController:Controller
    {






       /// <summary>
       /// Pulls every feed for one subscriber in a fixed order: subscriber, return reasons, finance
       /// categories, payments, receipts, coupon returns, stores, prices, product types, costs,
       /// products, sections with groups and subgroups, then sales. Each feed has its own try
       /// block. An exception ends only that feed's remaining pages, and the rows it already added
       /// stay added; a subscriber failure ends the whole request with 400.
       /// </summary>
       [HttpGet("api/APIVarejoFacilSHOPPING_FENVITEC_OLINDA_PE")]
        public ActionResult APIVarejoFacilSHOPPING_FENVITEC_OLINDA_PE()
        {
            // Both clients read the same configuration key. This client uses the bare base address
            // and is passed to ApiRoutes.auth for every token request, while the data client below
            // gets the same address with "v1" appended.
            IAPIVarejoFacil clienteAutenticacao = Refit.RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_FENVITEC_OLINDA_PE"]);
            // The suffix is joined by plain string concatenation with no separator, so whether
            // data calls land under a "v1" path segment depends on how the configured base address
            // ends.
            IAPIVarejoFacil clienteDados = Refit.RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_FENVITEC_OLINDA_PE"] + "v1");
            // The user and password come from keys with the same subscriber suffix as the address
            // key, and the token request before every page reuses them.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_FENVITEC_OLINDA_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_FENVITEC_OLINDA_PE"];
            // This token request sits outside every try block, so if it throws, the action fails
            // before any feed runs. The subscriber call below sends no token, and each paging loop
            // requests its own token before every page, reassigning this variable.
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
            // This stays null until the subscriber block below resolves it. If that block throws,
            // the endpoint answers 400 and no later feed runs.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            // A failure anywhere in this block returns at once instead of being collected with the
            // other errors.
            try
            {

                // .Result blocks until the request completes. A failed request surfaces as an
                // AggregateException, so the message the catch returns is that wrapper's message.
                var RetornoAssinante = clienteDados.Assinante().Result;
                assinante = _mapper.Map<Assinante>(RetornoAssinante);
                // The remote id is copied onto idVarejoFacil after mapping, and ValidarId receives
                // that id together with the mapped subscriber.
                assinante.idVarejoFacil = RetornoAssinante.id;

                // The subscriber is inserted only when ValidarId returns true. When it returns
                // false nothing is written, and the stored copy is looked up below instead.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // Reloading by CNPJ swaps the mapped object for the repository's instance. Every
                // row the later feeds write then points at the stored subscriber, whether it was
                // inserted just now or in an earlier run.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);



            }

            catch (Exception ex)
            {

                // Returning here skips every later feed, because all of them need the resolved
                // subscriber.
                return BadRequest(ex.Message);
            }

            // This feed shows the paging pattern that the later feeds repeat, apart from the group
            // and subgroup loops, which start from zero.
            try
            {
                // PegarUltimoValor gives the offset to resume from for this subscriber, so a
                // repeated call continues after the rows this feed already stored instead of
                // starting at zero.
                var startindex = _devolucaoRepositorio.PegarUltimoValor(assinante);

                // The page variable is declared outside the loop so that the while condition can
                // read the total from the last page fetched.
                DevolucaoResponse RetornoDevolucao = null;

                // Because this is a do/while, at least one request is made even when the stored
                // offset is already at or past the total. That page is processed, and the
                // condition then ends the loop.
                do
                {
                    // A new token is requested before every page, so a long feed never sends a
                    // token older than one page's round trip.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Only the offset is passed here. Unlike the payment and sales feeds, this
                    // call sends no extra numeric argument.
                    RetornoDevolucao = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, startindex).Result;

                    // If a page comes back with null items, this foreach throws. The catch then
                    // records the message, and the rest of this feed is abandoned.
                    foreach (var item in RetornoDevolucao.items)
                    {
                        var devolucao = _mapper.Map<Devolucao>(item);
                        // The mapped row gets the remote id in idVarejoFacil, which keeps the link
                        // to the source record separate from the local key.
                        devolucao.idVarejoFacil = item.id;

                        devolucao.assinante = assinante;

                        _devolucaoRepositorio.Adicionar(devolucao);
                    }
                    // The offset advances by the count the server reports for this page. For
                    // example, starting at 0 with pages of 100 and a total of 250, requests go out
                    // at 0, 100 and 200. The last page reports 50, the offset becomes 250, and 250
                    // < 250 is false, so the loop stops.
                    startindex += RetornoDevolucao.count;
                } while (startindex < RetornoDevolucao.total);
            }
            catch (Exception ex)
            {

                // The message is recorded and control falls through to the next feed, so one
                // failing feed does not stop the others.
                erros.Add(ex.Message);
            }


            try
            {
                // Finance categories follow the same resume, page and advance pattern, starting at
                // the offset their own repository reports for this subscriber.
                var startindex = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);


                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, startindex).Result;
                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        // The subscriber and remote id are assigned after mapping, so they
                        // override whatever the map placed in those properties.
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    startindex += categoriaFinanceiraPagina.count;
                } while (startindex < categoriaFinanceiraPagina.total);
            }
            catch (Exception ex)
            {

                erros.Add(ex.Message);
            }


            try
            {
                // Payments resume from the payment repository's own stored offset, independent of
                // the other feeds.
                var startindex = _pagamentoRepositorio.PegarUltimoValor(assinante);

                PDVPagamentoResponse retornoPagamento = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // This call sends 500 as an extra argument after the offset; the sales feed
                    // passes 250 in the same position. The loop still advances by the count the
                    // server returns, not by this number.
                    retornoPagamento = clienteDados.PDVPagamento(auth.accessToken, startindex, 500).Result;
                    foreach (var itemRequest in retornoPagamento.items)
                    {
                        // Payments are built field by field instead of through the mapper, so a
                        // field added to the response reaches storage only if a matching
                        // assignment is added here.
                        var pagamento = new Pagamento();
                        pagamento.idVarejoFacil = itemRequest.id;
                        pagamento.assinante = assinante;
                        pagamento.autorizadorId = itemRequest.autorizadorId;
                        pagamento.codigoImpressora = itemRequest.codigoImpressora;
                        pagamento.contadorDocumento = itemRequest.contadorDocumento;
                        pagamento.coo = itemRequest.coo;
                        pagamento.data = itemRequest.data;
                        pagamento.dataHoraAberturaPagamento = itemRequest.dataHoraAberturaPagamento;
                        pagamento.dataHoraFechamentoPagamento = itemRequest.dataHoraFechamentoPagamento;

                        pagamento.funcionarioId = itemRequest.funcionarioId;
                        pagamento.hora = itemRequest.hora;
                        pagamento.idExterno = itemRequest.idExterno;
                        pagamento.lojaId = itemRequest.lojaId;
                        pagamento.numeroCaixa = itemRequest.numeroCaixa;
                        pagamento.numeroEquipamento = itemRequest.numeroEquipamento;
                        pagamento.sequencial = itemRequest.sequencial;
                        pagamento.sequencialOperador = itemRequest.sequencialOperador;
                        pagamento.serieEquipamento = itemRequest.serieEquipamento;
                        pagamento.valor = itemRequest.valor;

                        // Every child list is checked for null first. Without these checks, a
                        // payment lacking a list would throw, and the feed would stop at that
                        // payment.
                        if (itemRequest.devolucoesDeCupomIds != null)
                        {
                            foreach (var idDevolucao in itemRequest.devolucoesDeCupomIds)
                            {
                                // Each returned return-coupon id is wrapped in its own
                                // DevolucaoPagamento row and attached to the payment, so it is
                                // stored with the parent.
                                var devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = idDevolucao;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }

                        if (itemRequest.finalizacoes != null)
                        {
                            foreach (var itemFinalizacoes in itemRequest.finalizacoes)
                            {
                                var finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(itemFinalizacoes);
                                // The remote finalization id moves to FinalizacaoPagamentoId, and
                                // the key is set to 0 so that the stored row does not reuse the
                                // remote id as its key.
                                finalizacaoPagamento.FinalizacaoPagamentoId = itemFinalizacoes.id;
                                finalizacaoPagamento.id = 0;
                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }

                        if (itemRequest.itensPagamento != null)
                        {
                            foreach (var itemItensPagamento in itemRequest.itensPagamento)
                            {
                                // No key is reset for payment items, so each row keeps whatever id
                                // the mapping gives it.
                                var itemPagamento = _mapper.Map<ItemPagamento>(itemItensPagamento);

                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }

                        // The payment goes to the repository in one call, with its return ids,
                        // finalizations and items already attached.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    startindex += retornoPagamento.count;
                } while (startindex < retornoPagamento.total);
            }
            catch (Exception ex)
            {

                erros.Add(ex.Message);
            }

            try
            {
                // Receipts repeat the payment structure, with their own stored offset and no extra
                // argument after it.
                var startIndex = _recebimentoRepositorio.PegarUltimoValor(assinante);

                PDVRecebimentoResponse retornoRecebimento = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    retornoRecebimento = clienteDados.PDVRecebimento(auth.accessToken, startIndex).Result;
                    foreach (var itemRequest in retornoRecebimento.items)
                    {
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is set to null explicitly, while the remote id goes to
                        // idVarejoFacil on the next line.
                        recebimento.RecebimentoId = null;
                        recebimento.idVarejoFacil = itemRequest.id;
                        recebimento.idExterno = itemRequest.idExterno;
                        recebimento.sequencial = itemRequest.sequencial;
                        recebimento.numeroCaixa = itemRequest.numeroCaixa;
                        recebimento.data = itemRequest.data;
                        recebimento.lojaId = itemRequest.lojaId;
                        recebimento.dataHoraAberturaRecebimento = itemRequest.dataHoraAberturaRecebimento;
                        recebimento.dataHoraFechamentoRecebimento = itemRequest.dataHoraFechamentoRecebimento;
                        recebimento.funcionarioId = itemRequest.funcionarioId;
                        recebimento.autorizadorId = itemRequest.autorizadorId;
                        recebimento.codigoImpressora = itemRequest.codigoImpressora;
                        recebimento.contadorDocumento = itemRequest.contadorDocumento;
                        recebimento.coo = itemRequest.coo;
                        recebimento.numeroEquipamento = itemRequest.numeroEquipamento;
                        recebimento.sequencialOperador = itemRequest.sequencialOperador;
                        recebimento.serieEquipamento = itemRequest.serieEquipamento;
                        recebimento.valor = itemRequest.valor;
                        if (itemRequest.finalizacoes != null)
                        {
                            foreach (var itemFinalizacoes in itemRequest.finalizacoes)
                            {
                                var finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(itemFinalizacoes);
                                // The remote finalization id is kept in FinalizacaoRecebimentoId, and the
                                // key is reset on the next line so the store assigns it.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = itemFinalizacoes.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }

                        if (itemRequest.itensRecebimento != null)
                        {
                            foreach (var itemItensRecebimento in itemRequest.itensRecebimento)
                            {
                                var itemRecebimento = _mapper.Map<ItemRecebimento>(itemItensRecebimento);
                                // Receipt items keep the remote id in ItemRecebimentoId and have
                                // their key reset to 0, the same treatment the finalizations above
                                // receive.
                                itemRecebimento.ItemRecebimentoId = itemItensRecebimento.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }



                        // The receipt is added with its finalizations and items attached.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    startIndex += retornoRecebimento.count;
                } while (startIndex < retornoRecebimento.total);
            }
            catch (Exception ex)
            {

                erros.Add(ex.Message);
            }

            try
            {
                // Coupon returns are mapped whole, with only the remote id and the subscriber
                // assigned afterwards.
                var startIndex = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);

                DevolucaoCupomResponse devolucaoCupomPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, startIndex).Result;
                    foreach (var itemRequest in devolucaoCupomPagina.items)
                    {
                        var devolucaoCupom = _mapper.Map<DevolucaoCupom>(itemRequest);
                        devolucaoCupom.idVarejoFacil = itemRequest.id;
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }
                    startIndex += devolucaoCupomPagina.count;
                } while (startIndex < devolucaoCupomPagina.total);
            }

            catch (Exception ex)
            {

                erros.Add(ex.Message);
            }


            try
            {
                // Stores must be loaded before the sales feed, because each sale's lojaCNPJ is
                // read back through _lojaRepositorio.PegarCNPJ.
                var startIndex = _lojaRepositorio.PegarUltimoValor(assinante);

                LojaResponse retornoLoja = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    retornoLoja = clienteDados.Loja(auth.accessToken, startIndex).Result;
                    foreach (var item in retornoLoja.items)
                    {
                        var loja = new Loja();
                        // This if has no braces, so it guards only the foreach below. A store with
                        // no local ids is still built and saved.
                        if (item.locaisDaLojaId != null)
                            foreach (var idLocal in item.locaisDaLojaId)
                            {
                                var lojalocaisId = new LocaisDaLojaId();
                                // Each local id is stored in the property named idLoja of its own
                                // LocaisDaLojaId row.
                                lojalocaisId.idLoja = idLocal;
                                loja.locaisDaLojaId.Add(lojalocaisId);
                            }


                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The response field atividadeEconomica is stored under the entity
                        // property atividadeEconomicaEnum, so the names differ between the two
                        // sides.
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

                        // The store is added only after all of its scalar fields and local ids
                        // have been set.
                        _lojaRepositorio.Adicionar(loja);
                    }
                    startIndex += retornoLoja.count;
                } while (startIndex < retornoLoja.total);
            }
            catch (Exception ex)
            {

                erros.Add(ex.Message);
            }


            try
            {
                // Prices are mapped whole and tagged with the subscriber and remote id, resuming
                // from the price repository's stored offset.
                var startIndex = _precoRepositorio.PegarUltimoValor(assinante);

                PrecoResponse retornoPreco = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    retornoPreco = clienteDados.ProdutoPreco(auth.accessToken, startIndex).Result;
                    foreach (var itemRequest in retornoPreco.items)
                    {
                        var preco = _mapper.Map<Preco>(itemRequest);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = itemRequest.id;
                        _precoRepositorio.Adicionar(preco);
                    }
                    startIndex += retornoPreco.count;
                } while (startIndex < retornoPreco.total);
            }

            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            try
            {
                // Product types (Genero) follow the same pattern, with a stored offset, a fresh
                // token per page and the mapper for each row.
                var startIndex = _generoRepositorio.PegarUltimoValor(assinante);

                GeneroResponse retornoGenero = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    retornoGenero = clienteDados.ProdutoGenero(auth.accessToken, startIndex).Result;
                    foreach (var itemRequest in retornoGenero.items)
                    {
                        var genero = _mapper.Map<Genero>(itemRequest);
                        genero.idVarejoFacil = itemRequest.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }

                    startIndex += retornoGenero.count;
                } while (startIndex < retornoGenero.total);
            }

            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            try
            {
                // Costs are paged and stored the same way, from the cost repository's own offset.
                var startIndex = _custoRepositorio.PegarUltimoValor(assinante);

                CustoResponse retornoCusto = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    retornoCusto = clienteDados.ProdutoCusto(auth.accessToken, startIndex).Result;
                    foreach (var itemRequest in retornoCusto.items)
                    {
                        var custo = _mapper.Map<Custo>(itemRequest);
                        custo.idVarejoFacil = itemRequest.id;
                        custo.assinante = assinante;
                        _custoRepositorio.Adicionar(custo);
                    }

                    startIndex += retornoCusto.count;
                } while (startIndex < retornoCusto.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Products resume from the product repository's offset; each product is assembled
                // with all its child lists before it is added.
                var startIndex = _produtoRepositorio.PegarUltimoValor(assinante);

                ProdutoResponse retornoProduto = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    retornoProduto = clienteDados.ProdutoProduto(auth.accessToken, startIndex).Result;
                    foreach (var itemRequest in retornoProduto.items)
                    {
                        // Product scalars are copied one by one, so a response field without a
                        // line here is not stored.
                        var produto = new Produto();
                        produto.assinante = assinante;
                        produto.idVarejoFacil = itemRequest.id;
                        produto.altura = itemRequest.altura;
                        produto.ativoNoEcommerce = itemRequest.ativoNoEcommerce;
                        produto.atualizaFamilia = itemRequest.atualizaFamilia;
                        produto.baixaNaVendaComposto = itemRequest.baixaNaVendaComposto;
                        produto.cest = itemRequest.cest;
                        produto.codigoANP = itemRequest.codigoANP;
                        produto.codigoInterno = itemRequest.codigoInterno;
                        produto.comissaoCapitacao = itemRequest.comissaoCapitacao;
                        produto.comissaoProducao = itemRequest.comissaoProducao;
                        produto.comissaoVenda = itemRequest.comissaoVenda;
                        produto.compoeTotalDaNota = itemRequest.compoeTotalDaNota;
                        produto.composicao = itemRequest.composicao;
                        produto.comprimento = itemRequest.comprimento;
                        produto.controlaEstoque = itemRequest.controlaEstoque;
                        produto.controlaNumeroSerie = itemRequest.controlaNumeroSerie;
                        produto.controlaValidade = itemRequest.controlaValidade;
                        produto.custoMedio = itemRequest.custoMedio;
                        produto.dataAlteracao = itemRequest.dataAlteracao;
                        produto.dataInclusao = itemRequest.dataInclusao;
                        produto.dataSaida = itemRequest.dataSaida;
                        produto.descontoMaximo1 = itemRequest.descontoMaximo1;
                        produto.descontoMaximo2 = itemRequest.descontoMaximo2;
                        produto.descontoMaximo3 = itemRequest.descontoMaximo3;
                        produto.descricao = itemRequest.descricao;
                        produto.descricaoReduzida = itemRequest.descricaoReduzida;
                        produto.descricaoVariavel = itemRequest.descricaoVariavel;
                        produto.diasDeSeguranca = itemRequest.diasDeSeguranca;
                        produto.endereco = itemRequest.endereco;
                        produto.enviaBalanca = itemRequest.enviaBalanca;
                        produto.fatorBonificacao = itemRequest.fatorBonificacao;
                        produto.fatorRendimentoCusto = itemRequest.fatorRendimentoCusto;
                        produto.fatorRendimentoUnidade = itemRequest.fatorRendimentoUnidade;
                        produto.finalidadeProduto = itemRequest.finalidadeProduto;
                        produto.foraDeLinha = itemRequest.foraDeLinha;
                        produto.fornecedorId = itemRequest.fornecedorId;
                        produto.frenteLoja = itemRequest.frenteLoja;
                        produto.funcionarioId = itemRequest.funcionarioId;
                        produto.generoId = itemRequest.generoId;
                        produto.grupoId = itemRequest.grupoId;
                        produto.identificadorDeOrigem = itemRequest.identificadorDeOrigem;
                        produto.idExterno = itemRequest.idExterno;
                        produto.imagem = itemRequest.imagem;
                        produto.incentivoZonaFranca = itemRequest.incentivoZonaFranca;
                        produto.incidenciaIPI = itemRequest.incidenciaIPI;
                        produto.indiceAT = itemRequest.indiceAT;
                        produto.ipi = itemRequest.ipi;
                        produto.itensEmbalagem = itemRequest.itensEmbalagem;
                        produto.itensEmbalagemTransferencia = itemRequest.itensEmbalagemTransferencia;
                        produto.itensEmbalagemVenda = itemRequest.itensEmbalagemVenda;
                        produto.largura = itemRequest.largura;
                        produto.localDeImpressaoId = itemRequest.localDeImpressaoId;
                        produto.marcaId = itemRequest.marcaId;
                        produto.medidaReferencial = itemRequest.medidaReferencial;
                        produto.mix = itemRequest.mix;
                        produto.modelo = itemRequest.modelo;
                        produto.naturezaDeImpostoFederalId = itemRequest.naturezaDeImpostoFederalId;
                        produto.naturezaId = itemRequest.naturezaId;
                        produto.nomeclaturaMercosulExcecaoId = itemRequest.nomeclaturaMercosulExcecaoId;
                        produto.nomeclaturaMercosulId = itemRequest.nomeclaturaMercosulId;
                        produto.pagaComissao = itemRequest.pagaComissao;
                        produto.percentualPerda = itemRequest.percentualPerda;
                        produto.permiteDesconto = itemRequest.permiteDesconto;
                        produto.pesoBruto = itemRequest.pesoBruto;
                        produto.pesoLiquido = itemRequest.pesoLiquido;
                        produto.pesoVariavel = itemRequest.pesoVariavel;
                        produto.precoVariavel = itemRequest.precoVariavel;
                        produto.producao = itemRequest.producao;
                        produto.produtoDestinoId = itemRequest.produtoDestinoId;
                        produto.qtdMaximaVenda = itemRequest.qtdMaximaVenda;
                        produto.quantidadeComposto = itemRequest.quantidadeComposto;
                        produto.quantidadeEtiqueta = itemRequest.quantidadeEtiqueta;
                        produto.secaoId = itemRequest.secaoId;
                        produto.situacaoFiscalId = itemRequest.situacaoFiscalId;
                        produto.situacaoFiscalSaidaId = itemRequest.situacaoFiscalSaidaId;
                        produto.subgrupoId = itemRequest.subgrupoId;
                        produto.tabelaA = itemRequest.tabelaA;
                        produto.textoDaReceita = itemRequest.textoDaReceita;
                        produto.tipoAgregacao = itemRequest.tipoAgregacao;
                        produto.tipoBonificacao = itemRequest.tipoBonificacao;
                        produto.tipoFatorKit = itemRequest.tipoFatorKit;
                        produto.tipoIPI = itemRequest.tipoIPI;
                        produto.tributacaoId = itemRequest.tributacaoId;
                        produto.unidadeDeCompra = itemRequest.unidadeDeCompra;
                        produto.unidadeDeReferencia = itemRequest.unidadeDeReferencia;
                        produto.unidadeDeTransferencia = itemRequest.unidadeDeTransferencia;
                        produto.unidadeDeVenda = itemRequest.unidadeDeVenda;
                        produto.validade = itemRequest.validade;
                        produto.validadeMinima = itemRequest.validadeMinima;
                        produto.valorAgregacao = itemRequest.valorAgregacao;
                        produto.associacao = itemRequest.associacao;

                        // Each application id becomes its own AplicacoesIds row; the
                        // characteristic ids below are wrapped the same way into
                        // CaracteristicasIds.
                        if (itemRequest.aplicacoesIds != null)
                        {
                            foreach (var aplicacoesIds in itemRequest.aplicacoesIds)
                            {
                                var aplicacoesIdsadd = new AplicacoesIds();
                                aplicacoesIdsadd.aplicacoesIds = aplicacoesIds;
                                produto.AplicacoesIds.Add(aplicacoesIdsadd);
                            }
                        }

                        if (itemRequest.caracteristicasIds != null)
                        {
                            foreach (var caracteristicasIds in itemRequest.caracteristicasIds)
                            {
                                var caracteristicasIdsadd = new CaracteristicasIds();
                                caracteristicasIdsadd.caracteristicasIds = caracteristicasIds;
                                produto.caracteristicasIds.Add(caracteristicasIdsadd);
                            }
                        }
                        // Components keep the remote id in ComponenteId and have their key set to
                        // null instead of 0.
                        if (itemRequest.componentes != null)
                        {
                            foreach (var itemComponente in itemRequest.componentes)
                            {
                                var componente = _mapper.Map<Componente>(itemComponente);
                                componente.ComponenteId = itemComponente.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }
                        }

                        // Regimes, price guides (pautas) and stock entries are mapped as they
                        // come, with no key reset and no remote id copied aside.
                        if (itemRequest.regimesDoProduto != null)
                        {
                            foreach (var regimesDoProduto in itemRequest.regimesDoProduto)
                            {
                                var RegimeEstadualProdutoAdd = _mapper.Map<RegimeEstadualProduto>(regimesDoProduto);
                                produto.RegimeEstadualProduto.Add(RegimeEstadualProdutoAdd);
                            }
                        }
                        if (itemRequest.pautasDoProduto != null)
                        {
                            foreach (var pautasDoProduto in itemRequest.pautasDoProduto)
                            {
                                var PautaDoProdutoAdd = _mapper.Map<PautaDoProduto>(pautasDoProduto);
                                produto.PautaDoProduto.Add(PautaDoProdutoAdd);
                            }
                        }

                        if (itemRequest.estoqueDoProduto != null)
                        {
                            foreach (var estoqueDoProduto in itemRequest.estoqueDoProduto)
                            {
                                var EstoqueDoProdutoAdd = _mapper.Map<EstoqueDoProduto>(estoqueDoProduto);
                                produto.EstoqueDoProduto.Add(EstoqueDoProdutoAdd);
                            }
                        }

                        // Federal tax items keep the remote id in ItemImpostoFederalId and have
                        // their key set to null, the same treatment components get.
                        if (itemRequest.itensImpostosFederais != null)
                        {
                            foreach (var itensImpostosFederais in itemRequest.itensImpostosFederais)
                            {
                                var ItemImpostoFederalAdd = _mapper.Map<ItemImpostoFederal>(itensImpostosFederais);
                                ItemImpostoFederalAdd.ItemImpostoFederalId = itensImpostosFederais.id;
                                ItemImpostoFederalAdd.id = null;
                                produto.ItemImpostoFederal.Add(ItemImpostoFederalAdd);
                            }
                        }


                        // The product is added with every child collection filled in this
                        // iteration.
                        _produtoRepositorio.Adicionar(produto);
                    }
                    startIndex += retornoProduto.count;
                } while (startIndex < retornoProduto.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            // Sections, groups and subgroups share one try block. A failure while reading any
            // section's groups also skips the remaining sections and every subgroup.
            try
            {
                var startIndex = _secaoRepositorio.PegarUltimoValor(assinante);

                SecaoResponse retornoSecao = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    retornoSecao = clienteDados.ProdutoSecao(auth.accessToken, startIndex).Result;
                    foreach (var itemRequest in retornoSecao.items)
                    {
                        var secao = _mapper.Map<Secao>(itemRequest);
                        secao.assinante = assinante;
                        // The numeric remote id is stored as a string, and that string is later
                        // sent back as the section argument of the group request.
                        secao.idVarejoFacil = Convert.ToString(itemRequest.id);
                        // Unlike most feeds, a section is inserted only when ValidarId returns
                        // true, so a section that is already stored is not written again.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }
                    startIndex += retornoSecao.count;
                } while (startIndex < retornoSecao.total);

                // All stored sections are read back and narrowed to this subscriber, including
                // those saved by earlier runs, so groups are requested for each one.
                var ListaSecao =  _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
                foreach (var itemSecao in ListaSecao)
                {
                    // Group paging restarts at 0 for every section instead of using a stored
                    // offset, so already stored groups are kept from being duplicated only by
                    // ValidarId.
                    var startIndexGrupo = 0;
                    GrupoResponse retornoGrupo = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);


                        // Groups are requested per section, using the section's remote id string
                        // saved above.
                        retornoGrupo = clienteDados.Grupo(auth.accessToken, itemSecao.idVarejoFacil, startIndexGrupo).Result;

                        foreach (var itemRequest in retornoGrupo.items)
                        {
                            var grupo = _mapper.Map<Grupo>(itemRequest);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(itemRequest.id);
                            // Group validation also takes secaoId, which comes from the mapped
                            // response, so the same group id under a different section is checked
                            // separately.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante,grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }
                        // The same advance rule applies per section: the offset grows by the
                        // returned count until it reaches that section's total.
                        startIndexGrupo += retornoGrupo.count;
                    } while (startIndexGrupo < retornoGrupo.total);

                }

                // The group list is read after all sections are processed, so it contains both the
                // groups inserted above and those from earlier runs.
                var ListaGrupo = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var itemGrupo in ListaGrupo)
                {
                    // Subgroup paging also restarts at 0 for every group.
                    var startIndexSubGrupo = 0;
                    SubGrupoResponse retornoSubGrupo = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);



                        // Subgroups are requested by the group's remote id and its section id, the
                        // latter converted to a string for the call.
                        retornoSubGrupo = clienteDados.SubGrupo(auth.accessToken, itemGrupo.idVarejoFacil, Convert.ToString(itemGrupo.secaoId), startIndexSubGrupo).Result;




                        foreach (var itemRequest in retornoSubGrupo.items)
                        {
                            var subGrupo = _mapper.Map<SubGrupo>(itemRequest);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(itemRequest.id);
                            // A subgroup is inserted only when ValidarId accepts its id,
                            // subscriber and section.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }


                        }
                        startIndexSubGrupo += retornoSubGrupo.count;
                    } while (startIndexSubGrupo < retornoSubGrupo.total);
                }

                

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }








            try
            {
                // Sales resume from the sale repository's stored offset and are the final feed,
                // after stores have been loaded.
                var startIndex = _vendaRepositorio.PegarUltimoValor(assinante);

                VendaResponse retornoVenda = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // This call sends 250 as the extra argument after the offset, where the
                    // payment feed sends 500.
                    retornoVenda = clienteDados.VendaCuponFiscal(auth.accessToken, startIndex,250).Result;
                    foreach (var itemRequest in retornoVenda.items)
                    {
                        var venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = itemRequest.id;
                        venda.data = itemRequest.data;                      
                        venda.lojaId = itemRequest.lojaId;
                        // The store's CNPJ is looked up through the store repository for this
                        // sale's store and converted to Int64. If the value cannot be read as a
                        // number, Convert throws, and the rest of the sales feed is abandoned.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(itemRequest.lojaId, assinante));
                        venda.valor = itemRequest.valor;
                        venda.acrescimo = itemRequest.acrescimo;
                        venda.desconto = itemRequest.desconto;
                        venda.qtdUnidadesCanceladas = itemRequest.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = itemRequest.valorItensCancelados;
                        venda.dataVenda = itemRequest.dataVenda;
                        venda.hora = itemRequest.hora;
                        venda.cancelada = itemRequest.cancelada;
                        // The subscriber's CNPJ is converted the same way and copied onto every
                        // sale.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;
                        if (itemRequest.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in itemRequest.itensVenda)
                            {
                                var itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                itemVenda.ItemVendaId= itemVendaResponse.id;
                                // Each item carries its sale's remote id in idVarejoFacilVenda and
                                // keeps its own remote id in ItemVendaId, and its key is reset on
                                // the next line.
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }


                        // The sale is added with its items, so each sale and its items are written
                        // through this single call.
                        _vendaRepositorio.Adicionar(venda);
                    }
                    startIndex += retornoVenda.count;
                } while (startIndex < retornoVenda.total);
            }
            catch (Exception ex)
            {

                // A failure here is recorded like the others, so rows added before the failing
                // page remain, and the call answers 400.
                erros.Add(ex.Message);
            }





            // This returns 200 when every feed worked; otherwise 400 with the messages of the
            // feeds that failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }






    }
}
