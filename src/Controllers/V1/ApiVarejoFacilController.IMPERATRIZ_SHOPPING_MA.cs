/*
 * Pulls the records of the subscriber configured under the IMPERATRIZ_SHOPPING_MA keys from a
 * remote HTTP service through two Refit clients and saves them through one repository per entity.
 * The subscriber is fetched and stored first; every later record is tied to the entity the
 * repository returns for it. Each resource is then read page by page: the offset starts at the
 * value the resource's repository reports, a fresh access token is requested before each page, and
 * the offset grows by the page's count until it reaches the page's total. Each remote item becomes
 * a domain entity that keeps its remote id in idVarejoFacil. Order matters: stores are saved
 * before sales, because each sale reads its store's CNPJ from the store repository. Sections are
 * saved before their groups and subgroups are walked.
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
        /// Every import runs in one request, in a fixed order: subscriber first, then each resource
        /// in its own try block. An exception in one block ends only that resource's import for
        /// this call; the next block still runs. The response is 200 OK when no block failed, else
        /// 400 with the failures' messages.
        /// </summary>
        [HttpGet("api/APIVarejoFacilIMPERATRIZ_SHOPPING_MA")]
        public ActionResult APIVarejoFacilIMPERATRIZ_SHOPPING_MA()
        {
            // The authentication client uses the configured base URL as it is. Data calls go
            // through a second client whose base URL has "v1" added. ApiRoutes.auth is only ever
            // given this first client, together with the credentials read below.
            IAPIVarejoFacil clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:IMPERATRIZ_SHOPPING_MA"]);

            // The suffix is joined by plain string concatenation, so the configured base URL must
            // already end in a separator for the result to read as base URL plus v1.
            IAPIVarejoFacil clienteDados =
                RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:IMPERATRIZ_SHOPPING_MA"] + "v1");

            // The user and password come from keys with the same subscriber suffix as the URL.
            // They are read once and reused for every token request in the method, including those
            // inside the group and subgroup loops.
            var usuario = _configuration["VarejoFacilUsuario:IMPERATRIZ_SHOPPING_MA"];
            var senha = _configuration["VarejoFacilSenha:IMPERATRIZ_SHOPPING_MA"];
            // This first token is replaced before every page below. The subscriber request after
            // it sends no token at all.
            AuthResponse auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            // If fetching or saving the subscriber throws, this stays null and the endpoint
            // answers 400 before any later block runs.
            Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // The call blocks on .Result, so a failed request or a failed deserialization is
                // thrown here and leads straight to the early 400 below. No other block runs in
                // that case.
                AssinanteResponse jsonAssinante = clienteDados.Assinante().Result;
                assinante = _mapper.Map<Assinante>(jsonAssinante);
                assinante.idVarejoFacil = jsonAssinante.id;
                // The mapped subscriber is inserted only when ValidarId returns true for its
                // remote id. When it returns false, nothing is inserted, and the lookup by CNPJ
                // below still supplies the entity.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // The subscriber is reloaded by CNPJ so every later record points at the
                // repository's instance and not at the freshly mapped object. The section, group
                // and subgroup filters further down compare against this same reference.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }

            try
            {
                // The import resumes from the offset the repository reports for this subscriber.
                var skip = _devolucaoRepositorio.PegarUltimoValor(assinante);

                // The page variable is declared outside the loop because the while condition reads
                // the total of the last page fetched.
                DevolucaoResponse devolucaoPagina = null;

                // Because this is a do-while, one page is always requested, even when the saved
                // offset already equals the total. Example: skip starts at 0 and the pages hold
                // 100, 100 and 40 items of a total of 240. Skip then goes 100, 200, 240, and the
                // loop stops after three requests.
                do
                {
                    // A new token is fetched before every page of every resource, so no request
                    // reuses the token from an earlier page or block.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Only the token and the offset are passed here. The page size is whatever the
                    // client method uses when no size is given, unlike payments and sales further
                    // down.
                    devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, skip).Result;

                    // Every item on the page gets its own Adicionar call. Only the subscriber,
                    // sections, groups and subgroups go through a ValidarId check before insert.
                    foreach (itemDevolucao item in devolucaoPagina.items)
                    {
                        // The mapper builds the entity first. The remote id and the stored
                        // subscriber are assigned afterwards, so these two fields hold those
                        // values whatever the mapping produced for them.
                        var devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;

                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // The offset grows by the count the service reports, not by a fixed size, so a
                    // short last page still lands exactly on the total and ends the loop.
                    skip += devolucaoPagina.count;
                } while (skip < devolucaoPagina.total);
            }
            catch (Exception e)
            {
                // Only the message is kept. Control moves on to financial categories, and the
                // subscriber loaded above stays available to every later block.
                erros.Add(e.Message);
            }

            try
            {
                // Financial categories read their starting offset from their own repository. Each
                // resource reads its offset from its own repository, independent of the other
                // resources.
                var skip = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);

                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, skip).Result;

                    foreach (itemFinanceiro item in categoriaFinanceiraPagina.items)
                    {
                        var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        // The subscriber link and the remote id are set after mapping, the same
                        // way as for return reasons.
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = item.id;

                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    // The offset again advances by the page's reported count. The loop ends as
                    // soon as it is no longer below that page's total.
                    skip += categoriaFinanceiraPagina.count;
                } while (skip < categoriaFinanceiraPagina.total);
            }
            catch (Exception e)
            {
                // A category failure is recorded, and payments still run next.
                erros.Add(e.Message);
            }

            try
            {
                // Payments resume from the offset their repository reports for this subscriber.
                var skip = _pagamentoRepositorio.PegarUltimoValor(assinante);

                PDVPagamentoResponse pagamentoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Payments ask for pages of 500 items. Skip still grows by the count actually
                    // returned, so a page smaller than 500 does not jump past any items.
                    pagamentoPagina = clienteDados.PDVPagamento(auth.accessToken, skip, 500).Result;

                    foreach (PagamentoItemResponse item in pagamentoPagina.items)
                    {
                        // Payments are built by hand, not by the mapper. Scalar fields are copied
                        // one to one, and then the three child lists are filled, each only when
                        // the service sent a non-null list.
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

                        // Each coupon-return id arrives as a bare int and is wrapped in its own
                        // DevolucaoPagamento row. A null list adds no rows.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (int id in item.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = id;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }

                        // A null finalization list is skipped, and the payment is saved without
                        // finalization rows.
                        if (item.finalizacoes != null)
                        {
                            foreach (var FinalizacaoItem in item.finalizacoes)
                            {
                                var finalizacaoPagamento =
                                    _mapper.Map<FinalizacaoPagamento>(FinalizacaoItem);
                                // The remote finalization id is kept in FinalizacaoPagamentoId,
                                // and the entity's own id is then forced to 0. Whatever key the
                                // mapper produced does not stay on the new row.
                                finalizacaoPagamento.FinalizacaoPagamentoId = FinalizacaoItem.id;
                                finalizacaoPagamento.id = 0;
                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }

                        // Payment items are mapped and added as they come, with no id moved or
                        // reset, unlike the finalizations above.
                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                var itemPagamento =
                                    _mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }


                        // One Adicionar call saves the payment together with the three child lists
                        // built above.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }

                    skip += pagamentoPagina.count;
                } while (skip < pagamentoPagina.total);
            }
            catch (Exception e)
            {
                // A payment failure is recorded, and receipts still run next.
                erros.Add(e.Message);
            }

            try
            {
                // Receipts resume from their own repository's offset.
                var skip = _recebimentoRepositorio.PegarUltimoValor(assinante);

                PDVRecebimentoResponse recebimentoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // No page size is passed for receipts, so the client method's own behaviour
                    // without a size applies.
                    recebimentoPagina = clienteDados.PDVRecebimento(auth.accessToken, skip).Result;

                    foreach (RecebimentoItem item in recebimentoPagina.items)
                    {
                        // Receipts are filled field by field like payments. Only finalizations and
                        // receipt items are attached as children.
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is explicitly null, while the service's id goes into
                        // idVarejoFacil.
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
                            foreach (var FinalizacaoItem in item.finalizacoes)
                            {
                                var finalizacaoRecebimento =
                                    _mapper.Map<FinalizacaoRecebimento>(FinalizacaoItem);
                                // Like payments, the receipt finalization keeps the remote id in
                                // FinalizacaoRecebimentoId before resetting its own key to 0.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = FinalizacaoItem.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }

                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                var itemRecebimento =
                                    _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                // Receipt items follow the same rule as receipt finalizations: the
                                // remote id goes into ItemRecebimentoId, and id becomes 0.
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        // The receipt and its two child lists are saved in one Adicionar call.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    skip += recebimentoPagina.count;
                } while (skip < recebimentoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Coupon returns resume from the offset their repository reports for this
                // subscriber.
                var skip = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);

                DevolucaoCupomResponse devolucaoCupomPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The page comes from PDVTrocasDevolucaoCupon with the current token and
                    // offset, and with no page size argument.
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, skip).Result;

                    foreach (itemDevolucaoCupom item in devolucaoCupomPagina.items)
                    {
                        // The entity is mapped from the item. The remote id and the subscriber are
                        // then set explicitly.
                        var devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }

                    // The offset advances by the page's count, as in the other loops.
                    skip += devolucaoCupomPagina.count;
                } while (skip < devolucaoCupomPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            try
            {
                // Stores must be imported before sales, because each sale looks up its store's
                // CNPJ in this repository.
                var skip = _lojaRepositorio.PegarUltimoValor(assinante);

                LojaResponse lojaPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Store pages are requested with only a token and an offset.
                    lojaPagina = clienteDados.Loja(auth.accessToken, skip).Result;

                    foreach (ItemLoja item in lojaPagina.items)
                    {
                        // Stores are built by hand. The location id list is filled first, and the
                        // other fields are copied one to one after it.
                        var loja = new Loja();
                        // The store's location id list is read only after a null check. If the
                        // service returns null here, the store is imported with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var idLoja in item.locaisDaLojaId)
                            {
                                var locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = idLoja;
                                loja.locaisDaLojaId.Add(locaisDaLojaId);
                            }

                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The service's atividadeEconomica is the only field here that lands under
                        // a different name, atividadeEconomicaEnum.
                        loja.atividadeEconomicaEnum = item.atividadeEconomica;
                        loja.ativo = item.ativo;
                        loja.bairro = item.bairro;
                        loja.categoriaFinanceiraDeAcrescimosEmComprasId =
                            item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        loja.categoriaFinanceiraDeAcrescimosEmVendasId =
                            item.categoriaFinanceiraDeAcrescimosEmVendasId;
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

                        // Each store is saved with its location rows in one Adicionar call.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    // The loop stops once the offset reaches the total reported by the last store
                    // page.
                    skip += lojaPagina.count;
                } while (skip < lojaPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Prices resume from their own repository's offset.
                var skip = _precoRepositorio.PegarUltimoValor(assinante);

                PrecoResponse precoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    precoPagina = clienteDados.ProdutoPreco(auth.accessToken, skip).Result;

                    foreach (itemPreco item in precoPagina.items)
                    {
                        // Prices are mapped whole, and then the subscriber and the remote id are
                        // set on the result.
                        var preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;

                        _precoRepositorio.Adicionar(preco);
                    }

                    // Prices use the same count-based offset step as the other resources.
                    skip += precoPagina.count;
                } while (skip < precoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Genres resume from the offset their repository reports for this subscriber.
                var skip = _generoRepositorio.PegarUltimoValor(assinante);

                GeneroResponse generoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoPagina = clienteDados.ProdutoGenero(auth.accessToken, skip).Result;

                    foreach (itemGenero item in generoPagina.items)
                    {
                        // The genre is mapped, and then the remote id and the subscriber are set
                        // on it.
                        var genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;

                        _generoRepositorio.Adicionar(genero);
                    }

                    skip += generoPagina.count;
                } while (skip < generoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Costs resume from their own repository's offset.
                var skip = _custoRepositorio.PegarUltimoValor(assinante);

                CustoResponse custoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoPagina = clienteDados.ProdutoCusto(auth.accessToken, skip).Result;

                    foreach (itemCusto item in custoPagina.items)
                    {
                        // The cost is mapped, and then the remote id and the subscriber are set on
                        // it.
                        var custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;

                        _custoRepositorio.Adicionar(custo);
                    }

                    skip += custoPagina.count;
                } while (skip < custoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Products resume from the offset their repository reports for this subscriber.
                var skip = _produtoRepositorio.PegarUltimoValor(assinante);

                ProdutoResponse produtoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoPagina = clienteDados.ProdutoProduto(auth.accessToken, skip).Result;

                    foreach (itemProduto item in produtoPagina.items)
                    {
                        // Products are built by hand: scalar fields are copied one to one, and
                        // then seven child lists are filled, each only when the service sent a
                        // non-null list for it.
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

                        // Application ids arrive as bare values. Each one is wrapped in its own
                        // AplicacoesIds row.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var aplicacao in item.aplicacoesIds)
                            {
                                var produtoAplicacao = new AplicacoesIds();
                                produtoAplicacao.aplicacoesIds = aplicacao;
                                produto.AplicacoesIds.Add(produtoAplicacao);
                            }
                        }

                        // Characteristic ids are wrapped in CaracteristicasIds rows the same way.
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var caracteristica in item.caracteristicasIds)
                            {
                                var produtoCaracteristica = new CaracteristicasIds();
                                produtoCaracteristica.caracteristicasIds = caracteristica;
                                produto.caracteristicasIds.Add(produtoCaracteristica);
                            }
                        }

                        // Components are mapped. The remote id is kept in ComponenteId, and the
                        // nullable id is cleared, so the mapped key is not kept on the new row.
                        if (item.componentes != null)
                        {
                            foreach (var componente in item.componentes)
                            {
                                var produtoComponente =
                                    _mapper.Map<Componente>(componente);
                                produtoComponente.ComponenteId = componente.id;
                                produtoComponente.id = null;
                                produto.Componentes.Add(produtoComponente);
                            }
                        }

                        // regimesDoProduto, pautasDoProduto and estoqueDoProduto entries are
                        // mapped and added with no id moved or cleared.
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var _regimesDoProduto in item.regimesDoProduto)
                            {
                                var produtoRegimeProduto =
                                    _mapper.Map<RegimeEstadualProduto>(
                                        _regimesDoProduto);
                                produto.RegimeEstadualProduto.Add(produtoRegimeProduto);
                            }
                        }

                        if (item.pautasDoProduto != null)
                        {
                            foreach (var _pautasDoProduto in item.pautasDoProduto)
                            {
                                var produtoPautaProduto =
                                    _mapper.Map<PautaDoProduto>(
                                        _pautasDoProduto);
                                produto.PautaDoProduto.Add(produtoPautaProduto);
                            }
                        }

                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var _estoqueDoProduto in item.estoqueDoProduto)
                            {
                                var produtoEstoque =
                                    _mapper.Map<EstoqueDoProduto>(
                                        _estoqueDoProduto);
                                produto.EstoqueDoProduto.Add(produtoEstoque);
                            }
                        }

                        // Federal tax items follow the component rule: the remote id goes into
                        // ItemImpostoFederalId, and the entity id is set to null.
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var _itensImpostosFederais in item.itensImpostosFederais)
                            {
                                var produtoImpostoFederal =
                                    _mapper.Map<ItemImpostoFederal>(
                                        _itensImpostosFederais);
                                produtoImpostoFederal.ItemImpostoFederalId = _itensImpostosFederais.id;
                                produtoImpostoFederal.id = null;
                                produto.ItemImpostoFederal.Add(produtoImpostoFederal);
                            }
                        }


                        // The product and all seven child lists are saved in one Adicionar call.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    // The offset advances by the count of the product page just processed.
                    skip += produtoPagina.count;
                } while (skip < produtoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Sections, groups and subgroups share this one try block, so an exception at any
                // level ends the rest of the hierarchy for this call. Only sections start from a
                // saved offset.
                var skip = _secaoRepositorio.PegarUltimoValor(assinante);

                SecaoResponse secaoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoPagina = clienteDados.ProdutoSecao(auth.accessToken, skip).Result;

                    foreach (ItemSecao item in secaoPagina.items)
                    {
                        var secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // The remote id is stored as a string. That same string is sent back to
                        // the service below to list this section's groups.
                        secao.idVarejoFacil = Convert.ToString(item.id);

                        // A section is added only when ValidarId returns true for its id and
                        // subscriber. A section for which it returns false is not inserted.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }

                    skip += secaoPagina.count;
                } while (skip < secaoPagina.total);

                // After paging, every stored section is read back and filtered to this subscriber.
                // Groups are therefore fetched for all of the subscriber's stored sections,
                // including any saved by earlier calls.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();

                foreach (var secao in secoes)
                {
                    // Group paging always starts at 0. Nothing saves an offset at this level, so
                    // every call lists every group of every stored section again.
                    int inicioGrupo = 0;

                    GrupoResponse grupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Each section costs at least one request. With three sections whose
                        // groups fit on one page each, this line runs three times, each time after
                        // its own token request.
                        grupoPagina = clienteDados.Grupo(auth.accessToken, secao.idVarejoFacil, inicioGrupo).Result;

                        foreach (ItemGrupo item in grupoPagina.items)
                        {
                            var grupo = _mapper.Map<Grupo>(item);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(item.id);

                            // A group is inserted only when ValidarId returns true for its remote
                            // id, the subscriber and the mapped secaoId.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }

                        inicioGrupo += grupoPagina.count;
                    } while (inicioGrupo < grupoPagina.total);
                }

                // Stored groups are read back and filtered to this subscriber, again covering
                // groups saved by earlier calls.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();

                foreach (var grupo in grupos)
                {
                    // Subgroup paging restarts at 0 for each group, like group paging does for
                    // each section.
                    int skipSubGrupo = 0;

                    SubGrupoResponse subGrupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Subgroups are listed per group by passing the group's remote id and its
                        // secaoId converted to a string.
                        subGrupoPagina = clienteDados.SubGrupo(auth.accessToken, grupo.idVarejoFacil,
                            Convert.ToString(grupo.secaoId), skipSubGrupo).Result;

                        foreach (ItemSubGrupo itemSubGrupo in subGrupoPagina.items)
                        {
                            var subgrupo = _mapper.Map<SubGrupo>(itemSubGrupo);
                            subgrupo.assinante = assinante;
                            subgrupo.idVarejoFacil = Convert.ToString(
                                itemSubGrupo.id);

                            // Subgroups use the same check as groups: remote id, subscriber and
                            // secaoId go to ValidarId before Adicionar.
                            if (_subGrupoRepositorio.ValidarId(subgrupo.idVarejoFacil, subgrupo.assinante,
                                subgrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subgrupo);
                            }
                        }

                        // The subgroup offset advances by the page count until it reaches the
                        // total for this group.
                        skipSubGrupo += subGrupoPagina.count;
                    } while (skipSubGrupo < subGrupoPagina.total);
                }
            }
            catch (Exception e)
            {
                // A failure anywhere in the section tree is recorded once, and sales still run
                // next.
                erros.Add(e.Message);
            }

            try
            {
                // Sales resume from the offset their repository reports for this subscriber.
                var skip = _vendaRepositorio.PegarUltimoValor(assinante);

                VendaResponse vendaPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Sales ask for pages of 250 items. The offset still advances by the count
                    // actually returned.
                    vendaPagina = clienteDados.VendaCuponFiscal(auth.accessToken, skip, 250).Result;

                    foreach (VendaItem item in vendaPagina.items)
                    {
                        var venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store's CNPJ is read from the store repository by the sale's lojaId
                        // and this subscriber, then converted to a long. If that conversion
                        // throws, the sales import ends there, and its message joins the errors.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's CNPJ is converted to a long for each sale in the same
                        // way.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        // Sale items are linked to their sale twice: through the itensVenda
                        // collection, and through idVarejoFacilVenda, which holds the sale's
                        // remote id.
                        if (item.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in item.itensVenda)
                            {
                                var itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                // The remote item id goes into ItemVendaId, and id is reset to 0,
                                // as with payment finalizations and receipt items.
                                itemVenda.ItemVendaId = itemVendaResponse.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;

                                venda.itensVenda.Add(itemVenda);
                            }
                        }

                        // Each sale is saved together with its items.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    // The sales loop ends once the offset reaches the total reported by the last
                    // page.
                    skip += vendaPagina.count;
                } while (skip < vendaPagina.total);
            }
            catch (Exception e)
            {
                // A sales failure is the last error that can be recorded before the final response
                // is chosen.
                erros.Add(e.Message);
            }

            // The response is 200 when every resource worked, else 400 with the error message of
            // each one that failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
