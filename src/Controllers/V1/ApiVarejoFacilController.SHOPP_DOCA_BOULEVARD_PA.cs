/*
 * Pulls one subscriber's records from the remote retail API through two Refit clients and passes
 * them to local repositories. The subscriber is resolved first. The resolved `assinante` and the
 * `erros` list are then shared by every later section, and `auth` is overwritten before each page
 * in every section. The sections run in this order: return reasons, financial categories,
 * payments, receipts, coupon returns, stores, prices, genres, costs, products, then sections with
 * their groups and subgroups, and finally sales. Most sections resume paging at an offset their
 * repository reports for the subscriber. The sales section reads store CNPJs that the store
 * section has already saved, so the store section must run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using Microsoft.AspNetCore.Mvc;
using Assinante = APICalsarex.Dominio.Entidades.VarejoFacil.Assinante;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Synchronous import endpoint for one subscriber. Each section below runs in its own try
        /// block, so a failure in one section ends only that section and the next one still runs;
        /// the answer is 200 OK when every section worked, else 400 with the failures' messages.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSHOPP_DOCA_BOULEVARD_PA")]
        public ActionResult APIVarejoFacilSHOPP_DOCA_BOULEVARD_PA()
        {
            // The authentication client uses the configured base address exactly as read. The data
            // client on the next line appends "v1" to the same text by plain string concatenation,
            // with no separator added. So the configured value must already end the way the data
            // routes expect.
            var clienteAutenticacao = Refit.RestService.For<InterfaceConsumoVarejoFacil.IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPP_DOCA_BOULEVARD_PA"]);
            var clienteDados = Refit.RestService.For<InterfaceConsumoVarejoFacil.IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPP_DOCA_BOULEVARD_PA"] + "v1");
            // Both credentials are read under the same subscriber key as the address. They are
            // passed unchanged to every token request made by this action.
            var usuario = _configuration["VarejoFacilUsuario:SHOPP_DOCA_BOULEVARD_PA"];
            var senha = _configuration["VarejoFacilSenha:SHOPP_DOCA_BOULEVARD_PA"];
            // This first token request sits outside any try block, so an exception thrown here
            // leaves the action rather than becoming a 400 answer. The subscriber call below
            // passes no token. Every later section requests a new token before each page, so the
            // value stored here is replaced before any call that takes a token.
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            // Set by the subscriber lookup below. If that lookup throws, the endpoint answers 400
            // and no later section runs.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // .Result blocks the request thread until the HTTP call finishes; a failed call
                // surfaces here as an AggregateException, which the catch below answers with 400.
                var assinanteFromAPI = clienteDados.Assinante().Result;
                // The mapped entity receives the remote id in `idVarejoFacil`. That is the value
                // `ValidarId` is given on the next step.
                assinante = _mapper.Map<Assinante>(assinanteFromAPI);
                assinante.idVarejoFacil = assinanteFromAPI.id;

                // `Adicionar` runs only when `ValidarId` returns true for this remote id and
                // entity. Either way, the code goes on to reload the subscriber by CNPJ below.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                   _assinanteRepositorio.Adicionar(assinante);

                // The mapped entity is replaced by whatever the repository returns for the mapped
                // CNPJ. Every later section therefore attaches its records to this returned
                // instance, not to the one just mapped. The subscriber reference comparisons in
                // the section-tree block depend on this.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                // Any exception in this block ends the import: the answer is 400 with its message.
                return BadRequest(e.Message);
            }

            // Return reasons use the pattern most later sections repeat. The offset starts at
            // `PegarUltimoValor(assinante)` instead of 0, so each run begins from the value the
            // repository reports for this subscriber. Pages are then requested until the offset
            // reaches the remote total. Worked example: start 0 and total 230, with pages of 100,
            // 100 and 30 items. Requests are made at offsets 0, 100 and 200; the offset then
            // becomes 230, which is not below 230, so the loop stops after three requests.
            try
            {
                int skipValue = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoPaginada = null;

                // Because this is a do-while loop, one page is always requested, even when the
                // starting offset already equals or exceeds the remote total. Any items that page
                // returns are still added.
                do
                {
                    // A new token is requested before every page, so each page costs one
                    // authentication call plus one data call. Every later paging loop in this
                    // method does the same.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoPaginada = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, skipValue).Result;

                    foreach (var item in devolucaoPaginada.items)
                    {
                        // Each item is mapped, given its remote id and the subscriber, and then
                        // added. This section makes no per-item duplicate check, so what gets
                        // re-added depends only on the starting offset.
                        var devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;

                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // The offset grows by the count the page reports, not by a fixed page size.
                    // The loop condition compares it with the total reported by that same page.
                    skipValue += devolucaoPaginada.count;
                } while (skipValue < devolucaoPaginada.total);

            }
            catch (Exception e)
            {
                // Only the message is kept. The section stops at the page where the exception was
                // thrown. Records already passed to `Adicionar` are not undone by this method, and
                // the next section starts regardless.
                erros.Add(e.Message);
            }
          

            // Financial categories follow the same resume-and-page pattern. Each category is
            // mapped, then given the subscriber and its remote id in `idVarejoFacil`.
            try
            {
                int skipValue = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse financeiroCategoriaPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // The request takes the current token and offset only. The page size is
                    // whatever the client method or the remote side uses by default.
                    financeiroCategoriaPaginada =
                        clienteDados.FinanceiroCategoria(auth.accessToken, skipValue).Result;
                    foreach (var item in financeiroCategoriaPaginada.items)
                    {
                        var finCat = _mapper.Map<CategoriaFinanceira>(item);
                        finCat.assinante = assinante;
                        finCat.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(finCat);
                    }

                    // Example: start at offset 300 and total 300. One request is made at offset
                    // 300. If it reports count 0, the offset stays at 300, which is not below 300,
                    // so the loop ends after that single request.
                    skipValue += financeiroCategoriaPaginada.count;
                } while (skipValue < financeiroCategoriaPaginada.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            

            // Payments use the same paging, but each page request also passes 500. Each payment is
            // copied field by field rather than through the mapper, and up to three optional child
            // lists are attached to it.
            try
            {
                int skipValue = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // The 500 goes with every page request. The offset still advances by the count
                    // each page reports, so the loop follows what the remote side actually
                    // returns.
                    pagamentoPaginada =
                        clienteDados.PDVPagamento(auth.accessToken, skipValue, 500).Result;
                    foreach (var item in pagamentoPaginada.items)
                    {
                        // Scalar fields are copied one by one under the same names. The exceptions
                        // are `idVarejoFacil`, which takes the remote id, and `assinante`, which
                        // links the payment to the resolved subscriber.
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
                        // Each returned-coupon id becomes a `DevolucaoPagamento` row that holds
                        // only that id. A null list is skipped, and an empty list adds nothing, so
                        // the payment is stored with no such rows in both cases.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolucaoDeCupom in item.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento
                                {
                                    IdDevolucao = devolucaoDeCupom
                                };

                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        // Finalizations go through the mapper. The remote id is moved into
                        // `FinalizacaoPagamentoId` and `id` is set to 0, so the local row does not
                        // keep the remote id as its own `id`.
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacoesItem in item.finalizacoes)
                            {
                                var finalizacoesDomain =
                                    _mapper.Map<FinalizacaoPagamento>(finalizacoesItem);

                                finalizacoesDomain.FinalizacaoPagamentoId = finalizacoesItem.id;
                                finalizacoesDomain.id = 0;

                                pagamento.finalizacoes.Add(finalizacoesDomain);
                            }
                        }

                        // Payment items are added exactly as the mapper returns them. Unlike
                        // finalizations, their `id` is not changed here.
                        if (item.itensPagamento != null)
                        {
                            foreach (var itensPagamentoItem in item.itensPagamento)
                            {
                                var itensPagamentoDomain =
                                    _mapper.Map<ItemPagamento>(itensPagamentoItem);

                                pagamento.itensPagamento.Add(itensPagamentoDomain);
                            }
                        }

                        // The payment and the child rows collected above are handed to the
                        // repository together in this single call.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }

                    skipValue += pagamentoPaginada.count;
                } while (skipValue < pagamentoPaginada.total);
            }
            catch (Exception e)
            {
                // A failure anywhere in the payment pages, including inside a child list, ends
                // only this section. The message goes into `erros`.
                erros.Add(e.Message);
            }

            // Receipts use the same paging without a page-size argument. Each receipt is built
            // field by field like a payment, with optional finalizations and items.
            try
            {
                int skipValue = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse recebimentoPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    recebimentoPaginada =
                        clienteDados.PDVRecebimento(auth.accessToken, skipValue).Result;
                    foreach (var item in recebimentoPaginada.items)
                    {
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // `RecebimentoId` is set to null explicitly, while the remote id goes into
                        // `idVarejoFacil` on the next line.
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
                            foreach (var finalizacoesItem in item.finalizacoes)
                            {
                                var finalizacoesDomain =
                                    _mapper.Map<FinalizacaoRecebimento>(finalizacoesItem);
                                // The remote id of the finalisation is kept in
                                // FinalizacaoRecebimentoId, as payments keep theirs in
                                // FinalizacaoPagamentoId.
                                finalizacoesDomain.FinalizacaoRecebimentoId = finalizacoesItem.id;
                                finalizacoesDomain.id = 0;
                                recebimento.finalizacoes.Add(finalizacoesDomain);
                            }
                        }

                        // Receipt items keep their remote id in `ItemRecebimentoId` and have `id`
                        // set to 0, the same way receipt finalizations are handled above. Payment
                        // items get no such handling.
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itensRecebimentoItem in item.itensRecebimento)
                            {
                                var itensRecebimentoDomain =
                                    _mapper.Map<ItemRecebimento>(itensRecebimentoItem);
                                itensRecebimentoDomain.ItemRecebimentoId = itensRecebimentoItem.id;
                                itensRecebimentoDomain.id = 0;
                                recebimento.itensRecebimento.Add(itensRecebimentoDomain);
                            }
                        }

                        // The receipt goes to the repository with all its finalizations and items
                        // already attached.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    skipValue += recebimentoPaginada.count;
                } while (skipValue < recebimentoPaginada.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            // Coupon returns follow the return-reason pattern, but with their own repository,
            // response type and remote route. The name `devolucaoPaginada` is reused, but it is a
            // separate variable scoped to this try block.
            try
            {
                int skipValue = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The route differs from the return-reason route. The mapping, remote-id copy
                    // and subscriber link below are otherwise the same.
                    devolucaoPaginada = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, skipValue).Result;

                    foreach (var item in devolucaoPaginada.items)
                    {
                        var devolucao = _mapper.Map<DevolucaoCupom>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(devolucao);
                    }

                    skipValue += devolucaoPaginada.count;
                } while (skipValue < devolucaoPaginada.total);

            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            // Stores use the same resume-and-page pattern. Each store is built by hand with its
            // list of location ids.
            try
            {
                int skipValue = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    lojaPaginada = clienteDados.Loja(auth.accessToken, skipValue).Result;

                    foreach (var item in lojaPaginada.items)
                    {
                        var loja = new Loja();

                        // locaisDaLojaId is checked for null, like the lists in the other
                        // sections; a store without it is stored with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var locaisDaLojaId in item.locaisDaLojaId)
                            {
                                // Each location id becomes its own `LocaisDaLojaId` row under the
                                // store, holding just that id.
                                var idLoja = new LocaisDaLojaId();
                                idLoja.idLoja = locaisDaLojaId;
                                loja.locaisDaLojaId.Add(idLoja);
                            }

                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        // Apart from `idVarejoFacil` and `assinante`, every field is copied under
                        // the same name. The one exception is the remote `atividadeEconomica`,
                        // which goes into `atividadeEconomicaEnum`.
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        loja.atividadeEconomicaEnum = item.atividadeEconomica;
                        loja.ativo = item.ativo;
                        loja.bairro = item.bairro;
                        loja.categoriaFinanceiraDeAcrescimosEmComprasId =
                            item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        loja.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        loja.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        loja.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        loja.categoriaFinanceiraDeEstornosDeRecebimentoId =
                            item.categoriaFinanceiraDeEstornosDeRecebimentoId;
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

                        // The stores saved here are what `PegarCNPJ` looks up in the sales section
                        // later in this method. If this section fails part-way, stores on the
                        // pages it never reached are not saved for that lookup.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    skipValue += lojaPaginada.count;
                } while (skipValue < lojaPaginada.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

      
            // Prices follow the same mapped pattern: each item is mapped, then given the
            // subscriber and its remote id before being added.
            try
            {
                int skipValue = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    precoPaginada = clienteDados.ProdutoPreco(auth.accessToken, skipValue).Result;

                    foreach (var item in precoPaginada.items)
                    {
                        var preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;

                        _precoRepositorio.Adicionar(preco);
                    }

                    skipValue += precoPaginada.count;
                } while (skipValue < precoPaginada.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            // Genres follow the same mapped pattern, with their own repository supplying the
            // starting offset.
            try
            {
                int skipValue = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoPaginada = clienteDados.ProdutoGenero(auth.accessToken, skipValue).Result;

                    foreach (var item in generoPaginada.items)
                    {
                        var genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;

                        _generoRepositorio.Adicionar(genero);
                    }

                    skipValue += generoPaginada.count;
                } while (skipValue < generoPaginada.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

         
            // Costs follow the same mapped pattern, resuming from the offset their repository
            // reports for this subscriber.
            try
            {
                int skipValue = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoPaginada = clienteDados.ProdutoCusto(auth.accessToken, skipValue).Result;

                    foreach (var item in custoPaginada.items)
                    {
                        var custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;

                        _custoRepositorio.Adicionar(custo);
                    }

                    skipValue += custoPaginada.count;
                } while (skipValue < custoPaginada.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
          

            // Products use the same paging. Each product is built by hand and then gets up to
            // seven optional child collections, each added only when the remote list is not null.
            try
            {
                int skipValue = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoPaginada = clienteDados.ProdutoProduto(auth.accessToken, skipValue).Result;

                    foreach (var itemProduto in produtoPaginada.items)
                    {
                        // Scalar fields are copied under the same names. Only `idVarejoFacil`,
                        // taken from the remote id, and `assinante` differ.
                        var produto = new Produto();

                        produto.assinante = assinante;
                        produto.idVarejoFacil = itemProduto.id;
                        produto.altura = itemProduto.altura;
                        produto.ativoNoEcommerce = itemProduto.ativoNoEcommerce;
                        produto.atualizaFamilia = itemProduto.atualizaFamilia;
                        produto.baixaNaVendaComposto = itemProduto.baixaNaVendaComposto;
                        produto.cest = itemProduto.cest;
                        produto.codigoANP = itemProduto.codigoANP;
                        produto.codigoInterno = itemProduto.codigoInterno;
                        produto.comissaoCapitacao = itemProduto.comissaoCapitacao;
                        produto.comissaoProducao = itemProduto.comissaoProducao;
                        produto.comissaoVenda = itemProduto.comissaoVenda;
                        produto.compoeTotalDaNota = itemProduto.compoeTotalDaNota;
                        produto.composicao = itemProduto.composicao;
                        produto.comprimento = itemProduto.comprimento;
                        produto.controlaEstoque = itemProduto.controlaEstoque;
                        produto.controlaNumeroSerie = itemProduto.controlaNumeroSerie;
                        produto.controlaValidade = itemProduto.controlaValidade;
                        produto.custoMedio = itemProduto.custoMedio;
                        produto.dataAlteracao = itemProduto.dataAlteracao;
                        produto.dataInclusao = itemProduto.dataInclusao;
                        produto.dataSaida = itemProduto.dataSaida;
                        produto.descontoMaximo1 = itemProduto.descontoMaximo1;
                        produto.descontoMaximo2 = itemProduto.descontoMaximo2;
                        produto.descontoMaximo3 = itemProduto.descontoMaximo3;
                        produto.descricao = itemProduto.descricao;
                        produto.descricaoReduzida = itemProduto.descricaoReduzida;
                        produto.descricaoVariavel = itemProduto.descricaoVariavel;
                        produto.diasDeSeguranca = itemProduto.diasDeSeguranca;
                        produto.endereco = itemProduto.endereco;
                        produto.enviaBalanca = itemProduto.enviaBalanca;
                        produto.fatorBonificacao = itemProduto.fatorBonificacao;
                        produto.fatorRendimentoCusto = itemProduto.fatorRendimentoCusto;
                        produto.fatorRendimentoUnidade = itemProduto.fatorRendimentoUnidade;
                        produto.finalidadeProduto = itemProduto.finalidadeProduto;
                        produto.foraDeLinha = itemProduto.foraDeLinha;
                        produto.fornecedorId = itemProduto.fornecedorId;
                        produto.frenteLoja = itemProduto.frenteLoja;
                        produto.funcionarioId = itemProduto.funcionarioId;
                        produto.generoId = itemProduto.generoId;
                        produto.grupoId = itemProduto.grupoId;
                        produto.identificadorDeOrigem = itemProduto.identificadorDeOrigem;
                        produto.idExterno = itemProduto.idExterno;
                        produto.imagem = itemProduto.imagem;
                        produto.incentivoZonaFranca = itemProduto.incentivoZonaFranca;
                        produto.incidenciaIPI = itemProduto.incidenciaIPI;
                        produto.indiceAT = itemProduto.indiceAT;
                        produto.ipi = itemProduto.ipi;
                        produto.itensEmbalagem = itemProduto.itensEmbalagem;
                        produto.itensEmbalagemTransferencia = itemProduto.itensEmbalagemTransferencia;
                        produto.itensEmbalagemVenda = itemProduto.itensEmbalagemVenda;
                        produto.largura = itemProduto.largura;
                        produto.localDeImpressaoId = itemProduto.localDeImpressaoId;
                        produto.marcaId = itemProduto.marcaId;
                        produto.medidaReferencial = itemProduto.medidaReferencial;
                        produto.mix = itemProduto.mix;
                        produto.modelo = itemProduto.modelo;
                        produto.naturezaDeImpostoFederalId = itemProduto.naturezaDeImpostoFederalId;
                        produto.naturezaId = itemProduto.naturezaId;
                        produto.nomeclaturaMercosulExcecaoId = itemProduto.nomeclaturaMercosulExcecaoId;
                        produto.nomeclaturaMercosulId = itemProduto.nomeclaturaMercosulId;
                        produto.pagaComissao = itemProduto.pagaComissao;
                        produto.percentualPerda = itemProduto.percentualPerda;
                        produto.permiteDesconto = itemProduto.permiteDesconto;
                        produto.pesoBruto = itemProduto.pesoBruto;
                        produto.pesoLiquido = itemProduto.pesoLiquido;
                        produto.pesoVariavel = itemProduto.pesoVariavel;
                        produto.precoVariavel = itemProduto.precoVariavel;
                        produto.producao = itemProduto.producao;
                        produto.produtoDestinoId = itemProduto.produtoDestinoId;
                        produto.qtdMaximaVenda = itemProduto.qtdMaximaVenda;
                        produto.quantidadeComposto = itemProduto.quantidadeComposto;
                        produto.quantidadeEtiqueta = itemProduto.quantidadeEtiqueta;
                        produto.secaoId = itemProduto.secaoId;
                        produto.situacaoFiscalId = itemProduto.situacaoFiscalId;
                        produto.situacaoFiscalSaidaId = itemProduto.situacaoFiscalSaidaId;
                        produto.subgrupoId = itemProduto.subgrupoId;
                        produto.tabelaA = itemProduto.tabelaA;
                        produto.textoDaReceita = itemProduto.textoDaReceita;
                        produto.tipoAgregacao = itemProduto.tipoAgregacao;
                        produto.tipoBonificacao = itemProduto.tipoBonificacao;
                        produto.tipoFatorKit = itemProduto.tipoFatorKit;
                        produto.tipoIPI = itemProduto.tipoIPI;
                        produto.tributacaoId = itemProduto.tributacaoId;
                        produto.unidadeDeCompra = itemProduto.unidadeDeCompra;
                        produto.unidadeDeReferencia = itemProduto.unidadeDeReferencia;
                        produto.unidadeDeTransferencia = itemProduto.unidadeDeTransferencia;
                        produto.unidadeDeVenda = itemProduto.unidadeDeVenda;
                        produto.validade = itemProduto.validade;
                        produto.validadeMinima = itemProduto.validadeMinima;
                        produto.valorAgregacao = itemProduto.valorAgregacao;
                        produto.associacao = itemProduto.associacao;

                        // Application ids and characteristic ids are each wrapped one per row, the
                        // same way store location ids are. The application rows go into the
                        // `AplicacoesIds` property.
                        if (itemProduto.aplicacoesIds != null)
                        {
                            foreach (var aplicacoesIds in itemProduto.aplicacoesIds)
                            {
                                var listaProdutoAplicacoesIds = new AplicacoesIds();
                                listaProdutoAplicacoesIds.aplicacoesIds = aplicacoesIds;
                                produto.AplicacoesIds.Add(listaProdutoAplicacoesIds);
                            }
                        }

                        if (itemProduto.caracteristicasIds != null)
                        {
                            foreach (var caracteristicasIds in itemProduto.caracteristicasIds)
                            {
                                var listaProdutoCaracteristicasIds = new CaracteristicasIds();
                                listaProdutoCaracteristicasIds.caracteristicasIds = caracteristicasIds;
                                produto.caracteristicasIds.Add(listaProdutoCaracteristicasIds);
                            }
                        }


                        // Components keep their remote id in `ComponenteId` and have `id` set to
                        // null rather than 0, so `id` is nullable on this type. Federal tax items
                        // below are handled the same way.
                        if (itemProduto.componentes != null)
                        {
                            foreach (var componentesItem in itemProduto.componentes)
                            {
                                var compDomain =
                                    _mapper.Map<Componente>(componentesItem);
                                compDomain.ComponenteId = componentesItem.id;
                                compDomain.id = null;
                                produto.Componentes.Add(compDomain);
                            }
                        }

                        // State regimes, tax schedules and stock entries are added as the mapper
                        // returns them. This method does not touch their ids.
                        if (itemProduto.regimesDoProduto != null)
                        {
                            foreach (var regimesDoProdutoItem in itemProduto.regimesDoProduto)
                            {
                                var regimesDoProdutoDomain =
                                    _mapper.Map<RegimeEstadualProduto>(regimesDoProdutoItem);
                                produto.RegimeEstadualProduto.Add(regimesDoProdutoDomain);
                            }
                        }

                        if (itemProduto.pautasDoProduto != null)
                        {
                            foreach (var pautasDoProdutoItem in itemProduto.pautasDoProduto)
                            {
                                var pautasDoProdutoDomain =
                                    _mapper.Map<PautaDoProduto>(pautasDoProdutoItem);
                                produto.PautaDoProduto.Add(pautasDoProdutoDomain);
                            }
                        }

                        if (itemProduto.estoqueDoProduto != null)
                        {
                            foreach (var estoqueDoProdutoItem in itemProduto.estoqueDoProduto)
                            {
                                var estoqueDoProdutoDomain =
                                    _mapper.Map<EstoqueDoProduto>(estoqueDoProdutoItem);
                                produto.EstoqueDoProduto.Add(estoqueDoProdutoDomain);
                            }
                        }

                        // Federal tax items move the remote id into `ItemImpostoFederalId` and
                        // clear `id`, as components do.
                        if (itemProduto.itensImpostosFederais != null)
                        {
                            foreach (var itensImpostosFederaisItem in itemProduto.itensImpostosFederais)
                            {

                                var itensImpostosFederaisDomain =
                                    _mapper.Map<ItemImpostoFederal>(itensImpostosFederaisItem);
                                itensImpostosFederaisDomain.ItemImpostoFederalId =
                                    itensImpostosFederaisItem.id;
                                itensImpostosFederaisDomain.id = null;
                                produto.ItemImpostoFederal.Add(itensImpostosFederaisDomain);
                            }
                        }

                        // The product and every child row attached above are passed to the
                        // repository together.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    skipValue += produtoPaginada.count;
                } while (skipValue < produtoPaginada.total);

            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
          

            // Sections, groups and subgroups share one try block, so a failure at any of the three
            // levels skips whatever levels remain. Sections resume from `PegarUltimoValor`. Unlike
            // the sections above, each section, group and subgroup is added only when `ValidarId`
            // returns true.
            try
            {
                int skipValue = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoPaginada = clienteDados.ProdutoSecao(auth.accessToken, skipValue).Result;

                    foreach (var item in secaoPaginada.items)
                    {
                        var secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // `Convert.ToString` stores the remote id as text. That text is what
                        // `ValidarId` receives and what the group request is later given for this
                        // section.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                            _secaoRepositorio.Adicionar(secao);
                    }

                    skipValue += secaoPaginada.count;
                } while (skipValue < secaoPaginada.total);

                // Every stored section of this subscriber is walked, not only the ones added in
                // this run, so each run asks for the groups of all known sections. secao.assinante ==
                // assinante compares the objects themselves.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante)?.ToList();

                // Groups for each stored section are requested starting at offset 0, not at a
                // repository value. So every run pages through all groups of all sections, and
                // `ValidarId` decides which ones are added. Example: three stored sections whose
                // groups each fit on one page cost three token calls and three group calls.
                foreach (var secao in secoes)
                {
                    var inicioGrupo = 0;

                    GrupoResponse grupoPaginada = null;

                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The section's text id chooses whose groups this page returns, and
                        // `inicioGrupo` pages within that section only.
                        grupoPaginada = clienteDados.Grupo(auth.accessToken, secao.idVarejoFacil, inicioGrupo).Result;

                        foreach (var itemGrupo in grupoPaginada.items)
                        {
                            var grupo = _mapper.Map<Grupo>(itemGrupo);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);
                            // Besides the text id and subscriber, `secaoId` is also passed to
                            // `ValidarId`, so the section a group belongs to is part of the check.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                                _grupoRepositorio.Adicionar(grupo);
                        }

                        inicioGrupo += grupoPaginada.count;
                    } while (inicioGrupo < grupoPaginada.total);

                }

                // Groups are reloaded from the repository and filtered by subscriber reference,
                // the same way sections were.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante)?.ToList();

                foreach (var grupo in grupos)
                {
                    var inicioSubGrupo = 0;

                    SubGrupoResponse subGrupoPaginada = null;

                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The subgroup request uses the stored group's text id and its `secaoId`
                        // converted to text. Both values come from the repository, not from the
                        // pages just read.
                        subGrupoPaginada = clienteDados.SubGrupo(auth.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;

                        foreach (var itemSubGrupo in subGrupoPaginada.items)
                        {
                            var subGrupo = _mapper.Map<SubGrupo>(itemSubGrupo);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);
                            // Subgroups are checked with their own `secaoId`, as groups are,
                            // before being added.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                                _subGrupoRepositorio.Adicionar(subGrupo);
                        }

                        inicioSubGrupo += subGrupoPaginada.count;
                    } while (inicioSubGrupo < subGrupoPaginada.total);
                }
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Sales resume from `PegarUltimoValor` and pass 250 with every page request. Each
                // sale is built by hand with its optional items.
                int skipValue = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPaginada = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    vendaPaginada =
                        clienteDados.VendaCuponFiscal(auth.accessToken, skipValue, 250).Result;
                    foreach (var item in vendaPaginada.items)
                    {
                        var venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // For every sale, the store CNPJ is looked up locally by store id and
                        // subscriber. `Convert.ToInt64` turns a null result into 0, while text
                        // that is not a plain integer throws `FormatException`, which ends the
                        // sales section.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // Reads assinante.cnpj, so if ObterPorCNPJ found no subscriber, assinante
                        // is null and this throws on the first sale.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var itensVendaItem in item.itensVenda)
                            {
                                var itensVendaDomain =
                                    _mapper.Map<ItemVenda>(itensVendaItem);
                                // Each sale item keeps its own remote id in `ItemVendaId` and its
                                // sale's remote id in `idVarejoFacilVenda`, and `id` is set to 0.
                                itensVendaDomain.ItemVendaId = itensVendaItem.id;
                                itensVendaDomain.idVarejoFacilVenda = venda.idVarejoFacil;
                                itensVendaDomain.id = 0;
                                venda.itensVenda.Add(itensVendaDomain);
                            }
                        }

                        // The sale is added together with its items in one call.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    // Example: the repository reports 500 and the total is 900. Requests are made
                    // at offset 500 (250 items) and offset 750 (150 items). The offset then
                    // reaches 900, which is not below 900, so the loop stops.
                    skipValue += vendaPaginada.count;
                } while (skipValue < vendaPaginada.total);
            }
            catch (Exception e)
            {
                // A failure here is recorded like the others, and the answer below still reports
                // any earlier sections that failed.
                erros.Add(e.Message);
            }

            // 200 when every section worked; otherwise 400 with the message of each section that
            // failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
