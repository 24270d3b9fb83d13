/*
 * Copies one subscriber's data from a remote retail API into local repositories whenever its GET
 * endpoint is called. It builds two Refit clients from configuration keyed PARQUE_SHOP_MACEIO_AL
 * and stores or reloads the subscriber. It then runs one block per list: start at an offset from
 * the matching repository, fetch a token, fetch a page, map each item to an entity tied to that
 * subscriber, add it, and repeat until the offset reaches the reported total. Every block shares
 * the subscriber object and the error list. The order matters: subscriber first, stores before
 * sales, and sections before groups before subgroups.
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
        /// Pulls every list for one fixed subscriber and answers 200 OK when all of them worked,
        /// else 400 with the failures' messages. Each list runs in its own try block, so an
        /// exception ends only that list and the next one still starts.
        /// </summary>
        [HttpGet("api/APIVarejoFacilPARQUE_SHOP_MACEIO_AL")]
        public ActionResult APIVarejoFacilPARQUE_SHOP_MACEIO_AL()
        {
            // Client on the configured base address. In this method it is used only for token
            // requests; every data call goes through the client declared next.
            var apiVarejoFacil = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:PARQUE_SHOP_MACEIO_AL"]);
            // Same configured address with "v1" appended directly and no separator added, so the
            // configured value's own ending decides the final path. Both clients read one key, so
            // changing that key moves authentication and data calls together.
            var apiVarejoFacilv1 =
                RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:PARQUE_SHOP_MACEIO_AL"] + "v1");
            // The credentials are read once and reused for every token request below. The
            // configuration indexer gives null for a missing key, and that null is passed to the
            // auth call unchanged.
            var usuario = _configuration["VarejoFacilUsuario:PARQUE_SHOP_MACEIO_AL"];
            var senha = _configuration["VarejoFacilSenha:PARQUE_SHOP_MACEIO_AL"];
            // The subscriber call below takes no token. Each paging loop asks for a new token
            // before every page and overwrites this variable, so each page is requested with the
            // token fetched just before it.
            AuthResponse token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);

            // Set by the block below. If anything in it throws, the endpoint answers 400 and no
            // later step runs.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // .Result blocks the request thread until the call finishes. A failed call
                // surfaces as an AggregateException, which the catch below answers with 400.
                var assinanteResponse = apiVarejoFacilv1.Assinante().Result;

                assinante = _mapper.Map<Assinante>(assinanteResponse);
                // The remote id is copied into idVarejoFacil. This is the value ValidarId checks
                // next, together with the mapped subscriber.
                assinante.idVarejoFacil = assinanteResponse.id;

                // The subscriber is added only when ValidarId returns true for this id. When it
                // returns false, nothing is written here and the lookup below decides which record
                // is used.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                    _assinanteRepositorio.Adicionar(assinante);
                // The variable is replaced by the record the repository finds by CNPJ, so every
                // entity below is linked to that stored object rather than to the freshly mapped
                // one. If the lookup finds nothing, the later blocks receive a null subscriber.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                // Unlike the later blocks, this one returns at once, so no list is pulled after a
                // failure in the subscriber step and the error list is never reported.
                return BadRequest(e.Message);
            }

            try
            {
                // Every list below follows the pattern shown here. The starting offset comes from
                // the list's own repository, and count from each page advances it. Trace: the
                // repository gives 40 and the API reports a total of 95; the first call returns 50
                // items (offset 90, still below 95); the second returns 5 (offset 95), and the
                // loop ends after two calls.
                var ultimaBusca = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoPagina = null;
                // A do-while makes at least one call even when the stored offset already equals
                // the total. Any items that call returns are still added before the condition is
                // checked.
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    // The current token and offset are passed. No page size is given here, so the
                    // interface decides how many items come back.
                    devolucaoPagina = apiVarejoFacilv1.FinanceiroMotivoDevolucao(token.accessToken, ultimaBusca)
                        .Result;
                    // Items are added one at a time. If a later page or item throws, the items
                    // already passed to Adicionar are not taken back by this method.
                    foreach (var item in devolucaoPagina.items)
                    {
                        var devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // count is the number of items this page actually returned, so the offset
                    // moves by what was received rather than by a fixed page size.
                    ultimaBusca += devolucaoPagina.count;
                } while (ultimaBusca < devolucaoPagina.total);
            }
            catch (Exception e)
            {
                // Only the message is kept. This list stops at the failed page, and the next block
                // still starts from its own offset.
                erros.Add(e.Message);
            }

            try
            {
                // Financial categories resume from their own repository's offset, independent of
                // how far the return reasons got.
                var ultimaBusca = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    categoriaFinanceiraPagina = apiVarejoFacilv1.FinanceiroCategoria(token.accessToken, ultimaBusca).Result;
                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        // Mapped entity plus two fields the mapping does not provide here: the
                        // reloaded subscriber and the remote id in idVarejoFacil.
                        var Categoria = _mapper.Map<CategoriaFinanceira>(item);
                        Categoria.assinante = assinante;
                        Categoria.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(Categoria);
                    }

                    ultimaBusca += categoriaFinanceiraPagina.count;
                } while (ultimaBusca < categoriaFinanceiraPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Payments resume from the payment repository's offset and, unlike most lists,
                // pass an explicit page size of 500 as the third argument.
                var ultimaBusca = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    // With 500 per page, a total of 1,200 from offset 0 takes three calls: offsets
                    // move 0 → 500 → 1,000 → 1,200, and 1,200 is not below 1,200.
                    pagamentoPagina =
                        apiVarejoFacilv1.PDVPagamento(token.accessToken, ultimaBusca, 500).Result;
                    foreach (var item in pagamentoPagina.items)
                    {
                        // Payments are copied field by field instead of mapped, so a field added
                        // to the response is stored only once a line for it is added here.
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
                        // Each remote devolution id becomes its own DevolucaoPagamento row in the
                        // payment's list. A null list gives no rows, and the Add calls need the
                        // new Pagamento to have that collection created.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                // Only IdDevolucao is set on each row. The link to the payment
                                // comes from adding the row to the payment's collection.
                                var devolucao = new DevolucaoPagamento();
                                devolucao.IdDevolucao = idDevolucao;
                                pagamento.devolucoesDeCupomIds.Add(devolucao);
                            }
                        }

                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacaoResponse in item.finalizacoes)
                            {
                                var finalizacao = _mapper.Map<FinalizacaoPagamento>(finalizacaoResponse);
                                // The remote id moves into FinalizacaoPagamentoId and the local id
                                // is set to 0, the same rule the receipt finalizations follow
                                // below.
                                finalizacao.FinalizacaoPagamentoId = finalizacaoResponse.id;
                                finalizacao.id = 0;
                                pagamento.finalizacoes.Add(finalizacao);
                            }
                        }

                        // Payment items are added exactly as the mapper produces them. No id is
                        // moved or reset for them here, unlike the finalizations above.
                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                var itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }

                        // A single Adicionar call receives the payment with its devolution,
                        // finalization and item lists already filled.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }

                    // The advance uses the items actually received, so a short last page (for
                    // example 200 items after two full pages of 500) ends the loop at 1,200.
                    ultimaBusca += pagamentoPagina.count;
                } while (ultimaBusca < pagamentoPagina.total);
            }
            catch (Exception e)
            {
                // A payment failure is recorded and the receipts block still runs.
                erros.Add(e.Message);
            }

            try
            {
                // Receipts follow the payment pattern but pass no page size.
                var ultimaBusca = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse recebimentoPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    recebimentoPagina = apiVarejoFacilv1.PDVRecebimento(token.accessToken, ultimaBusca).Result;
                    foreach (var item in recebimentoPagina.items)
                    {
                        // Built by hand like payments. Each field of the response that should be
                        // stored needs its own line here.
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is cleared explicitly, while the remote id goes into
                        // idVarejoFacil on the next line.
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
                            foreach (var finalizacaoResponse in item.finalizacoes)
                            {
                                var finalizacao = _mapper.Map<FinalizacaoRecebimento>(finalizacaoResponse);
                                // The remote id goes into FinalizacaoRecebimentoId and the local key is set
                                // to 0, so the database generates the key for each new row.
                                finalizacao.FinalizacaoRecebimentoId = finalizacaoResponse.id;
                                finalizacao.id = 0;
                                recebimento.finalizacoes.Add(finalizacao);
                            }
                        }

                        // Receipt items follow the same rule as the finalizations just above. A
                        // null list leaves the receipt without items.
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                var itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                // The remote item id goes into ItemRecebimentoId and id becomes 0
                                // for the new row.
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        // The receipt is added together with its finalizations and items in one
                        // call.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    ultimaBusca += recebimentoPagina.count;
                } while (ultimaBusca < recebimentoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Coupon returns use the same mapped pattern as the return reasons block, with
                // their own resume offset.
                var ultimaBusca = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    devolucaoCupomPagina = apiVarejoFacilv1.PDVTrocasDevolucaoCupon(token.accessToken, ultimaBusca)
                        .Result;
                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        // The mapped coupon return gets the remote id and the reloaded subscriber
                        // before being added.
                        var devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }

                    ultimaBusca += devolucaoCupomPagina.count;
                } while (ultimaBusca < devolucaoCupomPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Stores are pulled here, before the sales block, which looks up each sale's store
                // CNPJ through _lojaRepositorio.
                var ultimaBusca = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    lojaPagina = apiVarejoFacilv1.Loja(token.accessToken, ultimaBusca).Result;
                    foreach (var item in lojaPagina.items)
                    {
                        // The location rows are filled first and the scalar fields afterwards.
                        // Both land on the same new object before Adicionar, so this order has no
                        // effect on what is stored.
                        Loja loja = new Loja();
                        // locaisDaLojaId is iterated only when present. A store without that list
                        // is stored without location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var localDaLojaId in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId locais = new LocaisDaLojaId();
                                // Each remote location id is kept in idLoja of its own
                                // LocaisDaLojaId row.
                                locais.idLoja = localDaLojaId;
                                loja.locaisDaLojaId.Add(locais);
                            }

                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The response field atividadeEconomica is stored in
                        // atividadeEconomicaEnum. The two names differ, so a rename on either side
                        // must be matched here by hand.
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
                        // One Adicionar per store, after every field and location row has been
                        // set.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    // Same advance as the blocks above; the store offset resumes from
                    // _lojaRepositorio on the next run.
                    ultimaBusca += lojaPagina.count;
                } while (ultimaBusca < lojaPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Resume offset for prices.
                var ultimaBusca = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    // Prices pass no page size, so the interface decides how many come per page.
                    precoPagina = apiVarejoFacilv1.ProdutoPreco(token.accessToken, ultimaBusca).Result;
                    foreach (var item in precoPagina.items)
                    {
                        // Mapped, then linked to the subscriber and given the remote id before
                        // being added.
                        Preco preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }

                    // Written as an explicit sum, but the same advance as += in the blocks above.
                    ultimaBusca = ultimaBusca + precoPagina.count;
                } while (ultimaBusca < precoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Genres resume from the genre repository's offset.
                var ultimaBusca = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    generoPagina = apiVarejoFacilv1.ProdutoGenero(token.accessToken, ultimaBusca).Result;
                    foreach (var item in generoPagina.items)
                    {
                        // The remote id and subscriber are set on the mapped genre, as for prices.
                        Genero genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }

                    ultimaBusca = ultimaBusca + generoPagina.count;
                } while (ultimaBusca < generoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Costs resume from the cost repository's offset.
                var ultimaBusca = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    custoPagina = apiVarejoFacilv1.ProdutoCusto(token.accessToken, ultimaBusca).Result;
                    foreach (var item in custoPagina.items)
                    {
                        // The remote id and subscriber are set on the mapped cost before
                        // Adicionar.
                        Custo custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        _custoRepositorio.Adicionar(custo);
                    }

                    ultimaBusca = ultimaBusca + custoPagina.count;
                } while (ultimaBusca < custoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Products copy scalar fields by hand, while their child lists below are mapped.
                var ultimaBusca = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    produtoPagina = apiVarejoFacilv1.ProdutoProduto(token.accessToken, ultimaBusca).Result;
                    foreach (var item in produtoPagina.items)
                    {
                        // The child lists filled further down are added to collections on this new
                        // Produto, so those collections need to exist on a new instance.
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
                        // Application and characteristic ids arrive as plain values. Each is
                        // wrapped in its own row object, as with store locations.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var itemaplicacoesIds in item.aplicacoesIds)
                            {
                                var aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = itemaplicacoesIds;
                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }
                        }

                        if (item.caracteristicasIds != null)
                        {
                            foreach (var itemcaracteristicasIds in item.caracteristicasIds)
                            {
                                var caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = itemcaracteristicasIds;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }

                        // Components are mapped, and the local key is handled on the two lines
                        // that follow.
                        if (item.componentes != null)
                        {
                            foreach (var itemComponents in item.componentes)
                            {
                                var componente = _mapper.Map<Componente>(itemComponents);
                                // The remote component id goes into ComponenteId and the local id
                                // is set to null. Here the key is cleared with null rather than
                                // set to 0 as in the sales and payment children.
                                componente.ComponenteId = itemComponents.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }
                        }

                        // Regimes, pautas and stock entries are added as mapped. No id is moved or
                        // cleared for them, and each list is skipped when null.
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var itemRegimeEstadualProdutoResponse in item.regimesDoProduto)
                            {
                                var regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(itemRegimeEstadualProdutoResponse);
                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }

                        if (item.pautasDoProduto != null)
                        {
                            foreach (var itemPautaDoProdutoResponse in item.pautasDoProduto)
                            {
                                var pautaDoProduto = _mapper.Map<PautaDoProduto>(itemPautaDoProdutoResponse);
                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }

                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var itemEstoqueDoProdutoResponse in item.estoqueDoProduto)
                            {
                                var estoqueDoProduto =
                                    _mapper.Map<EstoqueDoProduto>(itemEstoqueDoProdutoResponse);
                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var itemImposto in item.itensImpostosFederais)
                            {
                                var itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(itemImposto);
                                itemImpostoFederal.ItemImpostoFederalId = itemImposto.id;
                                // Same rule as components: the remote id is kept in
                                // ItemImpostoFederalId and the local id is null.
                                itemImpostoFederal.id = null;
                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }

                        // The product goes to the repository in one call, with all of its child
                        // lists filled.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    // The product offset resumes from _produtoRepositorio on the next run.
                    ultimaBusca = ultimaBusca + produtoPagina.count;
                } while (ultimaBusca < produtoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Sections, groups and subgroups share one try block. A failure at any level stops
                // all three and records a single message.
                var ultimaBusca = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoResponse = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    secaoResponse = apiVarejoFacilv1.ProdutoSecao(token.accessToken, ultimaBusca).Result;
                    foreach (var item in secaoResponse.items)
                    {
                        var secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // In this hierarchy the ids are stored as strings, and the section's
                        // string id is later passed back to the group call.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        // Unlike most lists, a section is added only when ValidarId returns true
                        // for its id and subscriber.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                            _secaoRepositorio.Adicionar(secao);
                    }

                    ultimaBusca += secaoResponse.count;
                } while (ultimaBusca < secaoResponse.total);

                // After paging, every section the repository returns is loaded (blocking on
                // .Result) and filtered with == against the same subscriber object. The group loop
                // therefore walks all matching sections, not only the ones added in this run.
                List<Secao> secoes = _secaoRepositorio.ObterTodos().Result
                    .Where(secao => secao.assinante == assinante).ToList();

                foreach (Secao secao in secoes)
                {
                    // Group paging starts at 0 for every section. No stored offset is used here,
                    // so every run requests all groups of every matching section.
                    var ultimo = 0;
                    GrupoResponse grupoResponse = null;
                    do
                    {
                        token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                        // The section's string id selects which groups this call returns.
                        grupoResponse = apiVarejoFacilv1.Grupo(token.accessToken, secao.idVarejoFacil, ultimo)
                            .Result;
                        foreach (var item in grupoResponse.items)
                        {
                            var grupo = _mapper.Map<Grupo>(item);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(item.id);
                            // The check takes the section id as well, so the same group id is
                            // judged separately under different sections.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                                _grupoRepositorio.Adicionar(grupo);
                        }

                        ultimo += grupoResponse.count;
                    } while (ultimo < grupoResponse.total);
                }

                // As with sections, every stored group for this subscriber is loaded only after
                // all sections have been paged.
                List<Grupo> grupoList = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante)
                    .ToList();

                foreach (Grupo grupo in grupoList)
                {
                    var ultimo = 0;
                    SubGrupoResponse subGrupoResponse = null;
                    do
                    {
                        token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                        // Subgroups need both the group's id and its section id, the latter turned
                        // into text for the call. Paging again starts at 0 for each group.
                        subGrupoResponse = apiVarejoFacilv1.SubGrupo(token.accessToken, grupo.idVarejoFacil,
                            Convert.ToString(grupo.secaoId), ultimo).Result;
                        foreach (var item in subGrupoResponse.items)
                        {
                            var subGrupo = _mapper.Map<SubGrupo>(item);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(item.id);
                            // A subgroup is added only when ValidarId returns true for its id,
                            // subscriber and section id.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante,
                                subGrupo.secaoId))
                                _subGrupoRepositorio.Adicionar(subGrupo);
                        }

                        ultimo += subGrupoResponse.count;
                    } while (ultimo < subGrupoResponse.total);
                }
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Sales resume from the sales repository's offset and pass a page size of 250.
                var ultimaBusca = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPagina = null;
                do
                {
                    token = ApiRoutes.auth(apiVarejoFacil, usuario, senha);
                    // With 250 per page, starting at 250 with a total of 600 gives two calls: the
                    // first returns 250 (offset 500), the second returns 100 (offset 600).
                    vendaPagina = apiVarejoFacilv1.VendaCuponFiscal(token.accessToken, ultimaBusca, 250).Result;
                    foreach (var item in vendaPagina.items)
                    {
                        var venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The CNPJ comes from _lojaRepositorio using the sale's store id, after
                        // the stores block has already run. If the lookup returns text,
                        // Convert.ToInt64 turns null into 0 and throws FormatException on anything
                        // that is not a plain integer, which ends the sales block.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // Uses the subscriber's CNPJ from the record reloaded at the start. If
                        // that lookup found none, assinante is null and this line throws.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;
                        if (item.itensVenda != null)
                        {
                            foreach (var itemitensVenda in item.itensVenda)
                            {
                                var itemVenda = _mapper.Map<ItemVenda>(itemitensVenda);
                                // Each sale item keeps its own remote id in ItemVendaId and its
                                // sale's remote id in idVarejoFacilVenda. Its local id is 0 for
                                // the new row.
                                itemVenda.ItemVendaId = itemitensVenda.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }

                        // The sale is added with its items in one call. Sales added before a
                        // failing one in the same run stay added.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    // Same count-based advance as the other lists; the next run resumes from the
                    // sales repository's value.
                    ultimaBusca += vendaPagina.count;
                } while (ultimaBusca < vendaPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            // Returns 200 with no body when no block recorded a message. Otherwise it returns 400
            // with the list, one message per failed block; for example, a failed price block and a
            // failed sales block give two entries.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
