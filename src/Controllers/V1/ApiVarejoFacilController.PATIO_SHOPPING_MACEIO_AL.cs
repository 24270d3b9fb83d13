/*
 * Imports one tenant's data from the remote retail service into local repositories, one entity set
 * after another, through two Refit clients built from the same configured base address. The
 * subscriber is read first and becomes the shared owner: every row built later gets it in its
 * assinante field. Most sets use the same paging loop: a start offset from the matching
 * repository, then for each page a fresh token, one request at that offset, one mapped object per
 * item passed to Adicionar, and the offset advanced by the page's count until it reaches the
 * reported total. Sections, groups and subgroups are chained: groups are requested per stored
 * section and subgroups per stored group, so the three must run in that order. Each failure
 * message goes into one shared list that decides the final answer.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;
using Refit;
using System;
using System.Collections.Generic;
using APICalsarex.Helpers;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Pulls every entity set for one tenant in a fixed order and answers 200 OK when all of
        /// them worked, else 400 with the failures' messages. Each set sits in its own try block,
        /// so a failure in one set ends only that set and the later ones still run.
        /// </summary>
        [HttpGet("api/APIVarejoFacilPATIO_SHOPPING_MACEIO_AL")]
        public ActionResult APIVarejoFacilPATIO_SHOPPING_MACEIO_AL()
        {
            // The configuration key is the tenant suffix, so the same four entries (base address,
            // user, password) pick out this tenant; this client keeps the base as configured and
            // serves only the ApiRoutes.auth calls.
            var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:PATIO_SHOPPING_MACEIO_AL"]);
            // The data client appends "v1" by plain string concatenation, so the configured base
            // must already end with a path separator for the two to join, e.g. a base ending in
            // "/api/" gives "/api/v1" while one ending in "/api" would give "/apiv1".
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:PATIO_SHOPPING_MACEIO_AL"] + "v1");
            var usuario = _configuration["VarejoFacilUsuario:PATIO_SHOPPING_MACEIO_AL"];
            var senha = _configuration["VarejoFacilSenha:PATIO_SHOPPING_MACEIO_AL"];
            // The subscriber request below passes no token; each paging loop calls this same
            // method again before every page request, so every request after that gets its own
            // token rather than this one.
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
            // Set by the subscriber step below. If that step fails, the endpoint answers 400 and
            // no later set runs.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            // The subscriber step must come first, because each later set reads its start offset
            // for this subscriber and stamps it on every row.
            try
            {
                // .Result blocks until the call finishes. A failed call surfaces as an
                // AggregateException, which the catch below answers with 400.
                var assinanteResponse = clienteDados.Assinante().Result;
                // The mapper fills the entity, and the remote id is copied by hand into
                // idVarejoFacil, the field that ValidarId checks next.
                assinante = _mapper.Map<Assinante>(assinanteResponse);
                assinante.idVarejoFacil = assinanteResponse.id;
                // Adicionar runs only when ValidarId returns true for the remote id; when it
                // returns false the mapped object is dropped, and the lookup below still supplies
                // the stored subscriber.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }
                // Re-reading by CNPJ makes every later set attach the object held by the
                // repository instead of the freshly mapped one, whichever branch was taken above.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch(Exception ex)
            {
                // A failure here ends the whole import: the answer is 400 with the exception's
                // message, and no later set runs.
                return BadRequest(ex.Message);
            }
            // Paging pattern shared by most sets: with a start offset of 0, pages of 100 and a
            // total of 250, the offset moves 0 to 100 to 200 to 250 and the loop stops after the
            // third page. Because it is a do-while, one page is always requested, even when the
            // start offset already equals the total.
            try
            {
                // The start offset comes from this set's repository for the current subscriber;
                // the loop asks only for pages from that offset onward, so rows before it are not
                // requested again in this run.
                var contador = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse retorno_devolucao;
                do
                {
                    // A new token is fetched before every page, so each request carries a token
                    // obtained just before it, however long the earlier pages took.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Only the token and the offset are sent; no page size is passed here, unlike
                    // the payment and sales sets, which send 500 and 250.
                    retorno_devolucao = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, contador).Result;
                    foreach (var item in retorno_devolucao.items)
                    {
                        var devolucao = _mapper.Map<Devolucao>(item);
                        // The remote id is copied by hand after mapping and the subscriber is
                        // attached before the row is handed to the repository.
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }
                    // The offset grows by the count the service reports for the page, not by the
                    // number of items iterated, and that count is what the loop condition compares
                    // with the total.
                    contador += retorno_devolucao.count;
                } while (contador < retorno_devolucao.total);

            }
            catch(Exception ex)
            {
                // Only the message is kept. Rows already passed to Adicionar before the failure
                // are not taken back by this code, and the next set starts regardless.
                erros.Add(ex.Message);
            }
            try
            {
                // Same paging loop as the return reasons set, with its offset read from the
                // financial category repository for this subscriber.
                var contador = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse categoriaFinanceiraPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Token and offset only; the page size is whatever the client method or the
                    // service applies.
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, contador).Result;
                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        var financeiro_categoria = _mapper.Map<CategoriaFinanceira>(item);
                        financeiro_categoria.assinante = assinante;
                        // The remote id goes into idVarejoFacil after the mapper runs, so it holds
                        // the item's id even if the mapper fills that field differently.
                        financeiro_categoria.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(financeiro_categoria);
                    }
                    // The offset advances by the reported count; the loop ends once it reaches or
                    // passes the reported total.
                    contador += categoriaFinanceiraPagina.count;
                } while (contador < categoriaFinanceiraPagina.total);
            }
            catch(Exception ex)
            {
                // A failure here is recorded and the payment set below still runs.
                erros.Add(ex.Message);
            }
            try
            {
                // Payments page from the offset the payment repository gives for this subscriber.
                var contador = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // An explicit page size of 500 is sent, so with a start of 0 and a total of
                    // 1200 the offsets requested are 0, 500 and 1000, if the service fills each
                    // page.
                    pagamentoPagina = clienteDados.PDVPagamento(auth.accessToken, contador, 500).Result;
                    foreach(var item in pagamentoPagina.items)
                    {
                        // Payments are copied field by field instead of through the mapper, so a
                        // field added to the response reaches the entity only if a line is added
                        // here.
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
                        // A null list is skipped and leaves the payment with no return rows;
                        // otherwise each remote id becomes its own DevolucaoPagamento row in the
                        // payment's collection.
                        if(item.devolucoesDeCupomIds != null)
                        {
                            foreach(var devolucaoID in item.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = devolucaoID;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        if(item.finalizacoes != null)
                        {
                            foreach(var finalizacao in item.finalizacoes)
                            {
                                // Each settlement is mapped first; the next two lines then keep
                                // the remote id apart from the local key.
                                var finalizacoes = _mapper.Map<FinalizacaoPagamento>(finalizacao);                                
                                finalizacoes.FinalizacaoPagamentoId = finalizacao.id;
                                // The remote id now lives in FinalizacaoPagamentoId, and id is set
                                // to 0 so the mapped remote id does not end up as the row's own
                                // key.
                                finalizacoes.id = 0;
                                pagamento.finalizacoes.Add(finalizacoes);
                            }
                        }
                        if(item.itensPagamento != null)
                        {
                            foreach(var itemPagamento in item.itensPagamento)
                            {
                                // Unlike the settlements, payment items get no id move or reset;
                                // the object is added as the mapper returns it.
                                var itemPagamentos = _mapper.Map<ItemPagamento>(itemPagamento);
                                pagamento.itensPagamento.Add(itemPagamentos);
                            }
                        }
                        // One Adicionar call per payment carries its return ids, settlements and
                        // items with it as child collections.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    // Same offset step as the other sets, using the count reported for this page.
                    contador += pagamentoPagina.count;
                } while (contador < pagamentoPagina.total);
            }
            catch(Exception ex)
            {
                // A failure in any payment page or child mapping ends the payment set only.
                erros.Add(ex.Message);
            }
            try
            {
                // Receipts page from the offset held by the receipt repository for this
                // subscriber.
                var contador = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse recebimentoPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // No page size is sent for receipts, unlike payments.
                    recebimentoPagina = clienteDados.PDVRecebimento(auth.accessToken, contador).Result;
                    foreach (var item in recebimentoPagina.items)
                    {
                        // Receipts are copied field by field like payments, with RecebimentoId
                        // explicitly cleared to null before the remote fields are copied.
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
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
                        if(item.finalizacoes != null)
                        {
                            foreach(var finalizacao in item.finalizacoes)
                            {
                                var finalizacoes = _mapper.Map<FinalizacaoRecebimento>(finalizacao);
                                // The remote id is stored in FinalizacaoRecebimentoId, and id is reset to 0
                                // for the database to assign.
                                finalizacoes.FinalizacaoRecebimentoId = finalizacao.id;
                                finalizacoes.id = 0;
                                recebimento.finalizacoes.Add(finalizacoes);
                            }
                        }
                        // Receipt items get the same id handling as settlements: remote id into
                        // ItemRecebimentoId, local id reset to 0. This differs from payment items,
                        // which keep whatever id the mapper gives.
                        if(item.itensRecebimento != null)
                        {
                            foreach(var itemRecebimento in item.itensRecebimento)
                            {
                                var itemRecebimentos = _mapper.Map<ItemRecebimento>(itemRecebimento);
                                itemRecebimentos.ItemRecebimentoId = itemRecebimento.id;
                                itemRecebimentos.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimentos);
                            }
                        }

                        // The receipt and all its child collections are handed to the repository
                        // in one call.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    // The offset step uses the reported count, as in every other set.
                    contador += recebimentoPagina.count;
                } while (contador < recebimentoPagina.total);
            }
            catch (Exception ex)
            {
                // The message is recorded and the coupon returns set below still runs.
                erros.Add(ex.Message);
            }
            try
            {
                // Coupon returns page from the offset the coupon return repository gives for this
                // subscriber.
                var contador = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Token and offset are the only arguments; the service decides the page size.
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, contador).Result;
                    foreach(var item in devolucaoCupomPagina.items)
                    {
                        var devolucao_cupom = _mapper.Map<DevolucaoCupom>(item);
                        // The mapper builds the row and the remote id and subscriber are then set
                        // by hand.
                        devolucao_cupom.idVarejoFacil = item.id;
                        devolucao_cupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucao_cupom);
                    }
                   
                    // The offset advances by the page's reported count.
                    contador += devolucaoCupomPagina.count;
                } while (contador < devolucaoCupomPagina.total);
            }
            catch (Exception ex)
            {
                // Recorded, and the store set still runs; stores must run before sales, which look
                // up store CNPJs.
                erros.Add(ex.Message);
            }
            try
            {
                // Stores page from the offset the store repository gives for this subscriber.
                var contador = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Token and offset only, as in most sets.
                    lojaPagina = clienteDados.Loja(auth.accessToken, contador).Result;
                    foreach (var item in lojaPagina.items)
                    {
                        // Stores are built by hand, with the location ids wrapped into child rows
                        // first and then every scalar field copied.
                        var loja = new Loja();

                        // locaisDaLojaId is read only when it is not null. A store whose list is
                        // null is stored without location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var lojaID in item.locaisDaLojaId)
                            {
                                // Each location id becomes its own LocaisDaLojaId row, so a store
                                // with ids 3 and 7 gets two child rows.
                                var idLoja = new LocaisDaLojaId();
                                idLoja.idLoja = lojaID;
                                loja.locaisDaLojaId.Add(idLoja);
                            }
                        // The subscriber is attached so the sales set can later find this store by
                        // its lojaId together with the subscriber.
                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;

                        // The response field atividadeEconomica goes into atividadeEconomicaEnum;
                        // the names differ, so this line is the only link between them.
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

                        // The whole store, with its location rows, is added in one call.
                        _lojaRepositorio.Adicionar(loja);
                    }
                    // The offset step uses the count reported for the store page.
                    contador += lojaPagina.count;
                } while (contador < lojaPagina.total);
            }
            catch(Exception ex)
            {
                // The message is recorded and the price set still runs.
                erros.Add(ex.Message);
            }
            try
            {
                // Prices page from the offset the price repository gives for this subscriber.
                var contador = _precoRepositorio.PegarUltimoValor(assinante);

                PrecoResponse precoPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Token and offset only.
                    precoPagina = clienteDados.ProdutoPreco(auth.accessToken, contador).Result;
                    foreach(var item in precoPagina.items)
                    {
                        // Prices are mapped whole and only the subscriber and remote id are set by
                        // hand.
                        var preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }

                    // The offset advances by the reported count until it reaches the total.
                    contador += precoPagina.count;
                } while (contador < precoPagina.total);
            }
            catch(Exception ex)
            {
                // Recorded, and the genre set below still runs.
                erros.Add(ex.Message);
            }
            try
            {
                // Genres page from the offset the genre repository gives for this subscriber.
                var contador = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Token and offset only; the page size comes from the service.
                    generoPagina = clienteDados.ProdutoGenero(auth.accessToken, contador).Result;
                    foreach(var item in generoPagina.items)
                    {
                        // Mapped, then given the remote id and the subscriber, and added with no
                        // ValidarId check.
                        var genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }


                    // The offset advances by the count reported for the genre page.
                    contador += generoPagina.count;
                } while (contador < generoPagina.total);
            }
            catch (Exception ex)
            {
                // The message is recorded and the cost set still runs.
                erros.Add(ex.Message);
            }
            try
            {
                // Costs page from the offset the cost repository gives for this subscriber.
                var contador = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Token and offset only.
                    custoPagina = clienteDados.ProdutoCusto(auth.accessToken, contador).Result;
                    foreach(var item in custoPagina.items)
                    {
                        // Each cost is mapped, stamped with its remote id and the subscriber, and
                        // added directly.
                        var custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        _custoRepositorio.Adicionar(custo);
                    }

                    // The offset grows by the reported count.
                    contador += custoPagina.count;
                } while (contador < custoPagina.total);
            }
            catch(Exception ex)
            {
                // Recorded, and the product set below still runs.
                erros.Add(ex.Message);
            }
            try
            {
                // Products page from the offset the product repository gives for this subscriber.
                var contador = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Token and offset only; no page size is sent.
                    produtoPagina = clienteDados.ProdutoProduto(auth.accessToken, contador).Result;
                    foreach (var item in produtoPagina.items)
                    {
                        // Products are copied field by field, then their child lists are turned
                        // into child rows below.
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


                        // Each application id becomes an AplicacoesIds row; a null list is
                        // skipped. The collection is AplicacoesIds with a capital A, while the
                        // characteristics collection below is lowercase.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var aplicacoes in item.aplicacoesIds)
                            {
                                var aplicacoesids = new AplicacoesIds();
                                aplicacoesids.aplicacoesIds = aplicacoes;
                                produto.AplicacoesIds.Add(aplicacoesids);
                            }
                        }
                        // Characteristic ids get the same treatment: one CaracteristicasIds row
                        // per id, nothing when the list is null.
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var caracteristicas in item.caracteristicasIds)
                            {
                                var caracteristicaids = new CaracteristicasIds();
                                caracteristicaids.caracteristicasIds = caracteristicas;
                                produto.caracteristicasIds.Add(caracteristicaids);
                            }
                        }
                        if(item.componentes != null)
                        {
                            foreach(var componente in item.componentes)
                            {
                                 // Components keep the remote id in ComponenteId and clear id to
                                 // null, not 0 as in the payment and receipt children.
                                 var componentes = _mapper.Map<Componente>(componente);
                                componentes.ComponenteId = componente.id;
                                componentes.id = null;
                                produto.Componentes.Add(componentes);
                            }
                        }
                       
                        if(item.regimesDoProduto != null)
                        {
                            foreach(var regime in item.regimesDoProduto)
                            {
                                // Regimes, tariff entries and stock rows are mapped and added with
                                // no id move, so each keeps whatever id the mapper gives.
                                var regimes = _mapper.Map<RegimeEstadualProduto>(regime);
                                produto.RegimeEstadualProduto.Add(regimes);
                            }
                        }
                       
                        if(item.pautasDoProduto != null)
                        {
                            foreach(var pauta in item.pautasDoProduto)
                            {
                                var pautas = _mapper.Map<PautaDoProduto>(pauta);
                                produto.PautaDoProduto.Add(pautas);
                            }
                        }
                        if(item.estoqueDoProduto != null)
                        {
                            foreach(var estoque in item.estoqueDoProduto)
                            {
                                var estoques = _mapper.Map<EstoqueDoProduto>(estoque);
                                produto.EstoqueDoProduto.Add(estoques);
                            }
                        }
                        if(item.itensImpostosFederais != null)
                        {
                            foreach(var impostoFederal in item.itensImpostosFederais)
                            {
                                // Federal tax items keep the remote id in ItemImpostoFederalId and
                                // have id cleared to null, like components.
                                var impostos = _mapper.Map<ItemImpostoFederal>(impostoFederal);
                                impostos.ItemImpostoFederalId = impostoFederal.id;
                                impostos.id = null;
                                produto.ItemImpostoFederal.Add(impostos);
                            }
                        }
                        // The product and every child collection built above are added in one
                        // call.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    // The offset advances by the reported count for the product page.
                    contador += produtoPagina.count;
                } while (contador < produtoPagina.total);
            }
            catch (Exception ex)
            {
                // A failure in any product page ends the product set only; sections still run.
                erros.Add(ex.Message);
            }
                // Sections, groups and subgroups share this one try block, so a failure at any
                // level ends the rest of all three levels.
                try
            {
                // Only sections start from a repository offset; groups and subgroups below always
                // start at 0.
                var contador = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    secaoPagina = clienteDados.ProdutoSecao(auth.accessToken, contador).Result;
                    foreach (var item in secaoPagina.items)
                    {
                        var secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // The remote id is converted to a string, and the section is added only
                        // when ValidarId returns true for that id and subscriber.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }
                    contador+= secaoPagina.count;
                } while (contador < secaoPagina.total);
                // All sections are loaded, this run's and earlier ones, and filtered to this
                // subscriber, so groups are requested for every stored section of the tenant.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();
                foreach(var item in secoes)
                {
                    // Group paging restarts at 0 for each section; with 2 sections holding 30 and
                    // 10 groups, pages start at 0 for each and end at 30 and 10.
                    var inicioGrupo = 0;
                    GrupoResponse retornoGrupo;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                        // The section's remote id, held as a string, tells the service which
                        // section's groups to return.
                        retornoGrupo = clienteDados.Grupo(auth.accessToken, item.idVarejoFacil, inicioGrupo).Result;
                        foreach(var gruposalvar in retornoGrupo.items)
                        {
                            var grupo = _mapper.Map<Grupo>(gruposalvar);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(gruposalvar.id);
                            // A group is added only when ValidarId returns true for its remote id,
                            // the subscriber and its section id.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }
                        // The group offset grows by the reported count until it reaches that
                        // section's total.
                        inicioGrupo+= retornoGrupo.count;
                    } while (inicioGrupo < retornoGrupo.total);
                }
                                // Groups are reloaded from the repository after all sections are
                                // done, so subgroups are requested for both newly added and
                                // earlier stored groups of this subscriber.
                                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();
                foreach(var item in grupos)
                {
                    var contadorSubGrupo = 0;
                    SubGrupoResponse retornoSubGrupo;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                        // Subgroups need both the group's remote id and its section id, the latter
                        // converted to a string for the request.
                        retornoSubGrupo = clienteDados.SubGrupo(auth.accessToken, item.idVarejoFacil, Convert.ToString(item.secaoId), contadorSubGrupo).Result;

                        foreach(var subgrupo in retornoSubGrupo.items)
                        {
                            var subGrupo = _mapper.Map<SubGrupo>(subgrupo);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(subgrupo.id);
                            // The section id takes part in ValidarId here as it does for groups.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }


                        // The subgroup offset restarts at 0 per group and grows by the reported
                        // count.
                        contadorSubGrupo += retornoSubGrupo.count;
                    } while (contadorSubGrupo < retornoSubGrupo.total);
                }
                
            }
            catch(Exception ex)
            {
                // Recorded, and the sales set, which runs last, still starts.
                erros.Add(ex.Message);
            }
            try
            {
                // Sales page from the offset the sales repository gives for this subscriber.
                var contador = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // An explicit page size of 250 is sent, so a total of 600 from offset 0 is
                    // read at offsets 0, 250 and 500 if the service fills each page.
                    vendaPagina = clienteDados.VendaCuponFiscal(auth.accessToken, contador, 250).Result;
                    foreach (var item in vendaPagina.items)
                    {
                        var venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store's CNPJ is looked up by lojaId and subscriber and converted to
                        // a number, so leading zeros vanish: "01234567000189" becomes
                        // 1234567000189. Convert.ToInt64 gives 0 for null and throws on non-digit
                        // text, which would end the sales set.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The tenant CNPJ is converted to a number in the same way. If
                        // ObterPorCNPJ found no subscriber, assinante is null and this line throws.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        // The subscriber is set a second time with the same value given a few
                        // lines earlier.
                        venda.assinante = assinante;
                        if (item.itensVenda != null)
                        {
                            foreach (var itensVenda in item.itensVenda)
                            {
                                var itemVendas = _mapper.Map<ItemVenda>(itensVenda);
                                // Each sale item keeps its remote id in ItemVendaId, records its
                                // sale's remote id in idVarejoFacilVenda, and has its local id
                                // reset to 0.
                                itemVendas.ItemVendaId = itensVenda.id;
                                itemVendas.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVendas.id = 0;
                                venda.itensVenda.Add(itemVendas);
                            }
                        }

                        // The sale and its items are added in one call.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    // The offset advances by the count reported for the sales page.
                    contador += vendaPagina.count;
                } while (contador < vendaPagina.total);
            }
            catch(Exception ex)
            {
                // The last set's message joins the list that the return below checks.
                erros.Add(ex.Message);
            }
            // OK is returned only when every set worked; otherwise 400 with the message of each
            // failure caught above.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
