/*
 * Copies data from a remote API, reached through the "NATAL_SHOPPING_RN" configuration keys, into
 * local repositories through one GET endpoint on the partial `ApiVarejoFacilController`. It builds
 * two Refit clients from one configured base address: one for authentication and one for data. It
 * loads the subscriber (`Assinante`) first, and every later record is linked to it. The feeds then
 * run one after another in a fixed order. Each feed pages through its endpoint from an offset its
 * repository supplies, asks for a new token before each page, turns each remote record into a
 * local entity and hands it to that repository's `Adicionar`. Sections feed the group requests and
 * groups feed the subgroup requests. Each sale asks the `Loja` repository for a store CNPJ, and
 * the `Loja` feed runs earlier in the same request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Refit;
using APICalsarex.Helpers;
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// The whole sync runs inside this one synchronous request. The caller gets an answer only
        /// after the subscriber and every feed below have finished or failed, so a single call can
        /// last as long as all the paging takes.
        /// </summary>
        [Route("api/APIVarejoFacilNATAL_SHOPPING_RN")]
        [HttpGet]
        public ActionResult APIVarejoFacilNATAL_SHOPPING_RN()
        {
            // The authentication client uses the configured base address as it stands. It is only
            // passed to `ApiRoutes.auth`, never called directly here.
            var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:NATAL_SHOPPING_RN"]);

            // The data client's address is the same setting with "v1" appended by plain string
            // concatenation. Whatever separator the setting ends with is kept as is, so the
            // setting decides whether "v1" becomes a new path segment.
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:NATAL_SHOPPING_RN"] + "v1");


            // The user name and password are read once and reused for every authentication call in
            // this method.
            var usuario = _configuration["VarejoFacilUsuario:NATAL_SHOPPING_RN"];
            var senha = _configuration["VarejoFacilSenha:NATAL_SHOPPING_RN"];
            // `Assinante()` below takes no token argument, so this first result is not used by
            // that call. `auth` is overwritten before each page request in the feeds.
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            #region Assinante (FUNCIONADO)
            // This stays null until the block below succeeds. Every feed after this region links
            // its records to this variable, so the region must run first.
            Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            // The subscriber step is the only one whose failure aborts the whole endpoint. The
            // later feeds need `assinante`, so they are not tried without it.
            try
            {
                // `.Result` blocks the request thread until the call finishes. A failed call
                // surfaces as an `AggregateException`, which the catch below answers with 400.
                var assinante_response = clienteDados.Assinante().Result;

                // AutoMapper builds the local entity from the response. The remote id is then
                // copied into `idVarejoFacil` by hand on the next line.
                assinante = _mapper.Map<Assinante>(assinante_response);

                assinante.idVarejoFacil = assinante_response.id;

                // `Adicionar` runs only when `ValidarId` returns true for this remote id and
                // entity. When it returns false, nothing is added and the code goes on to the
                // lookup below.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }



                // The subscriber is re-read by CNPJ whether or not it was just added. All later
                // feeds therefore link to the instance the repository returns, not to the mapped
                // object built above.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                // A failure here ends the endpoint with a 400 carrying the exception's message. No
                // feed below runs.
                return BadRequest(e.Message);
            }
            #endregion

            #region Motivo Devolucao (FUNCIONADO)
            // Each feed below has its own try block. An exception stops only that feed's remaining
            // pages, and the next feed still runs.
            try
            {
                // The first offset comes from the repository for this subscriber, so a later run
                // can resume instead of starting at zero. For example, a value of 120 makes the
                // first request ask for records starting at offset 120.
                int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);

                // The response type is written with its full namespace here and in every feed
                // below.
                APICalsarex.Contratos.V1.VarejoFacilResponses.DevolucaoResponse devolucaoPagina;

                // A do-while always requests at least one page, even when the stored offset
                // already equals or exceeds the remote total. After that page, the condition ends
                // the loop.
                do
                {
                    // A new token is requested before every page. Each page call uses the token
                    // obtained just before it.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // `.Result` blocks until the page arrives. A failed request surfaces as an
                    // exception that the catch of this feed records.
                    devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, inicio).Result;

                    // If a page's `items` is null, the foreach throws and the feed ends through
                    // its catch.
                    foreach (var registro in devolucaoPagina.items)
                    {
                        var devolucao = _mapper.Map<Devolucao>(registro);
                        // The remote id is kept in `idVarejoFacil` after mapping, the same way as
                        // for the subscriber.
                        devolucao.idVarejoFacil = registro.id;

                        devolucao.assinante = assinante;

                        // Each record is passed to the repository on its own. Records handed over
                        // before a later failure in this feed have already reached `Adicionar`.
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // The offset grows by the number of records the server returned, not by a
                    // fixed page size. Example: start 0, pages of 100, total 250 gives requests at
                    // 0, 100 and 200; then 300 ≥ 250 ends the loop.
                    inicio = inicio + devolucaoPagina.count;

                } while (inicio < devolucaoPagina.total);
            }
            catch (Exception e)
            {
                // Only the message is kept. The stack trace and inner exceptions of an
                // `AggregateException` from `.Result` are not added to `erros`.
                erros.Add(e.Message);
            }
            #endregion

            #region Financeiro Categoria (FUNCIONADO)
            // Financial categories follow the same pattern: the offset comes from the category
            // repository, a new token is fetched per page, and each record is mapped and linked to
            // the subscriber.
            try
            {
                // This offset belongs to the category repository. It does not depend on how far
                // the previous feed got.
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.FinanceiroCategoriaResponse categoriaFinanceiraPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, inicio).Result;

                    foreach (var registro in categoriaFinanceiraPagina.items)
                    {
                        // Mapped with AutoMapper. The subscriber and the remote id are then set by
                        // hand, because the mapping does not supply them.
                        var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(registro);
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = registro.id;

                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    // Same offset rule as above: the offset advances by the returned `count` until
                    // it reaches `total`.
                    inicio = inicio + categoriaFinanceiraPagina.count;

                } while (inicio < categoriaFinanceiraPagina.total);
            }
            catch (Exception e)
            {
                // A failure here does not stop the payments feed that follows.
                erros.Add(e.Message);
            }
            #endregion

            #region Pagamento (FUNCIONADO)
            try
            {
                // Payments resume from the offset stored for this subscriber in the payment
                // repository.
                int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.PDVPagamentoResponse pagamentoPagina;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The third argument is the page size. The offset below still grows by
                    // `pagamentoPagina.count`, whatever the server returns.
                    pagamentoPagina = clienteDados.PDVPagamento(auth.accessToken, inicio, 500).Result;
                    // Payments are not built with AutoMapper as a whole. Each scalar field is
                    // copied by hand, and only the nested lists below use the mapper.
                    foreach (var registro in pagamentoPagina.items)
                    {
                        // A new entity is created per remote record. Its child collections get
                        // filled below.
                        var pagamento = new Pagamento();
                        // The remote id is stored in `idVarejoFacil`, as in the other feeds.
                        pagamento.idVarejoFacil = registro.id;
                        pagamento.assinante = assinante;
                        pagamento.autorizadorId = registro.autorizadorId;
                        pagamento.codigoImpressora = registro.codigoImpressora;
                        pagamento.contadorDocumento = registro.contadorDocumento;
                        pagamento.coo = registro.coo;
                        pagamento.data = registro.data;
                        pagamento.dataHoraAberturaPagamento = registro.dataHoraAberturaPagamento;
                        pagamento.dataHoraFechamentoPagamento = registro.dataHoraFechamentoPagamento;
                        pagamento.funcionarioId = registro.funcionarioId;
                        pagamento.hora = registro.hora;
                        pagamento.idExterno = registro.idExterno;
                        pagamento.lojaId = registro.lojaId;
                        pagamento.numeroCaixa = registro.numeroCaixa;
                        pagamento.numeroEquipamento = registro.numeroEquipamento;
                        pagamento.sequencial = registro.sequencial;
                        pagamento.sequencialOperador = registro.sequencialOperador;
                        pagamento.serieEquipamento = registro.serieEquipamento;
                        pagamento.valor = registro.valor;

                        // The three child lists are each checked for null, so a payment without
                        // one of them is still added with that collection left as it is.
                        if (registro.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolucaoCupomId in registro.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();

                                // Each returned-coupon id becomes its own `DevolucaoPagamento` row
                                // holding only that id.
                                devolucaoPagamento.IdDevolucao = devolucaoCupomId;

                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }

                        if (registro.finalizacoes != null)
                        {
                            foreach (var finalizacao in registro.finalizacoes)
                            {
                                var finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacao);

                                // The remote id of the finalization is moved into
                                // `FinalizacaoPagamentoId`. `id` is then set to 0, so the remote
                                // value is not left in the entity's own `id` field.
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacao.id;

                                finalizacaoPagamento.id = 0;

                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }

                        if (registro.itensPagamento != null)
                        {
                            foreach (var item in registro.itensPagamento)
                            {
                                // Payment items are mapped with no id handling, unlike
                                // finalizations. Whatever the mapping puts into the item's fields
                                // is kept as is.
                                var itemPagamento = _mapper.Map<ItemPagamento>(item);

                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }

                        // The payment and all its child rows are passed in one `Adicionar` call.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }

                    // With the page size of 500 asked above, a full page moves the offset by 500.
                    // A shorter page moves it by its own `count`.
                    inicio = inicio + pagamentoPagina.count;
                } while (inicio < pagamentoPagina.total);
            }
            catch (Exception e)
            {
                // The payments feed failing leaves the receipts feed below unaffected.
                erros.Add(e.Message);
            }
            #endregion

            #region Recebimento (FUNCIONADO)
            try
            {
                // Receipts resume from the offset stored in the receipt repository for this
                // subscriber.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.PDVRecebimentoResponse recebimentoPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    recebimentoPagina = clienteDados.PDVRecebimento(auth.accessToken, inicio).Result;
                    foreach (var registro in recebimentoPagina.items)
                    {
                        // Like payments, receipts are copied field by field. Only their child
                        // lists use the mapper.
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // `RecebimentoId` is set to null explicitly, while the remote id goes into
                        // `idVarejoFacil` on the next line.
                        recebimento.RecebimentoId = null;
                        recebimento.idVarejoFacil = registro.id;
                        recebimento.idExterno = registro.idExterno;
                        recebimento.sequencial = registro.sequencial;
                        recebimento.numeroCaixa = registro.numeroCaixa;
                        recebimento.data = registro.data;
                        recebimento.lojaId = registro.lojaId;
                        recebimento.dataHoraAberturaRecebimento = registro.dataHoraAberturaRecebimento;
                        recebimento.dataHoraFechamentoRecebimento = registro.dataHoraFechamentoRecebimento;
                        recebimento.funcionarioId = registro.funcionarioId;
                        recebimento.autorizadorId = registro.autorizadorId;
                        recebimento.codigoImpressora = registro.codigoImpressora;
                        recebimento.contadorDocumento = registro.contadorDocumento;
                        recebimento.coo = registro.coo;
                        recebimento.numeroEquipamento = registro.numeroEquipamento;
                        recebimento.sequencialOperador = registro.sequencialOperador;
                        recebimento.serieEquipamento = registro.serieEquipamento;
                        recebimento.valor = registro.valor;

                        // A null finalizations list leaves the receipt without finalization rows,
                        // and it is still added.
                        if (registro.finalizacoes != null)
                        {
                            foreach (var finalizacaoResponse in registro.finalizacoes)
                            {
                                var finalizacao = _mapper.Map<FinalizacaoRecebimento>(finalizacaoResponse);

                                // The remote id lands in `FinalizacaoRecebimentoId` here. The Pagamento feed
                                // uses `FinalizacaoPagamentoId` for the same purpose.
                                finalizacao.FinalizacaoRecebimentoId = finalizacaoResponse.id;

                                finalizacao.id = 0;

                                recebimento.finalizacoes.Add(finalizacao);
                            }
                        }

                        // Receipt items, unlike payment items, keep their remote id in
                        // `ItemRecebimentoId`, and `id` is reset to 0.
                        if (registro.itensRecebimento != null)
                        {
                            foreach (var item in registro.itensRecebimento)
                            {
                                var itemRecebimento = _mapper.Map<ItemRecebimento>(item);

                                itemRecebimento.ItemRecebimentoId = item.id;

                                itemRecebimento.id = 0;

                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        // The receipt with its finalizations and items is handed over in one call.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    // Same rule: the offset advances by the returned `count` until it reaches
                    // `total`.
                    inicio = inicio + recebimentoPagina.count;

                } while (inicio < recebimentoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Devolução Cupom (FUNCIONADO)
            try
            {
                // Coupon returns resume from the offset in their own repository.
                int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.DevolucaoCupomResponse devolucaoCupomPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, inicio).Result;

                    foreach (var registro in devolucaoCupomPagina.items)
                    {
                        // The whole record is mapped with AutoMapper, then the remote id and
                        // subscriber are set by hand.
                        var devolucaoCupom = _mapper.Map<DevolucaoCupom>(registro);

                        devolucaoCupom.idVarejoFacil = registro.id;

                        devolucaoCupom.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }

                    // Paging continues while the offset is below the remote `total`.
                    inicio = inicio + devolucaoCupomPagina.count;
                } while (inicio < devolucaoCupomPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Loja (FUNCIONADO)
            try
            {
                // Stores resume from the offset stored in the store repository. The Venda feed
                // later queries this repository for store CNPJs.
                int inicio = _lojaRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.LojaResponse lojaPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    lojaPagina = clienteDados.Loja(auth.accessToken, inicio).Result;

                    foreach (var item in lojaPagina.items)
                    {
                        // Stores are built by hand. Each location id is added first, then the
                        // scalar fields are copied.
                        var loja = new Loja();


                        // Like the other child lists, `locaisDaLojaId` is checked for null, so a
                        // store without it is saved with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var idLocal in item.locaisDaLojaId)
                            {
                                var locaisDaLojaId = new LocaisDaLojaId();

                                // Each location id from the response becomes one `LocaisDaLojaId`
                                // row, stored in its `idLoja` field.
                                locaisDaLojaId.idLoja = idLocal;

                                loja.locaisDaLojaId.Add(locaisDaLojaId);
                            }

                        // All remaining fields are copied one by one. Note that the source
                        // property name differs from the local one on one line.
                        loja.assinante = assinante;
                        // The remote store id goes into `idVarejoFacil`, like the other feeds'
                        // remote ids.
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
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

                        // The store and its location rows are added in one call.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    // The offset advances by the number of stores returned.
                    inicio = inicio + lojaPagina.count;
                } while (inicio < lojaPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Preco (FUNCIONADO)
            try
            {
                // Prices resume from the price repository's offset for this subscriber.
                int inicio = _precoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.PrecoResponse precoPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    precoPagina = clienteDados.ProdutoPreco(auth.accessToken, inicio).Result;

                    foreach (var registro in precoPagina.items)
                    {
                        // Mapped whole, then linked to the subscriber and given its remote id.
                        var preco = _mapper.Map<Preco>(registro);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = registro.id;

                        _precoRepositorio.Adicionar(preco);
                    }

                    // Paging stops once the offset reaches the remote `total`.
                    inicio = inicio + precoPagina.count;

                } while (inicio < precoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Genero(FUNCIONADO)
            try
            {
                // Product genres resume from their repository's offset.
                int inicio = _generoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.GeneroResponse generoPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoPagina = clienteDados.ProdutoGenero(auth.accessToken, inicio).Result;

                    foreach (var registro in generoPagina.items)
                    {
                        // Same mapping steps as prices: map the record, then set the remote id and
                        // the subscriber.
                        var genero = _mapper.Map<Genero>(registro);
                        genero.idVarejoFacil = registro.id;
                        genero.assinante = assinante;

                        _generoRepositorio.Adicionar(genero);
                    }

                    inicio = inicio + generoPagina.count;
                } while (inicio < generoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Custo (FUNCIONADO)
            try
            {
                // Costs resume from the cost repository's offset.
                int inicio = _custoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.CustoResponse custoPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoPagina = clienteDados.ProdutoCusto(auth.accessToken, inicio).Result;

                    foreach (var registro in custoPagina.items)
                    {
                        // Same mapping steps as prices and genres.
                        var custo = _mapper.Map<Custo>(registro);
                        custo.idVarejoFacil = registro.id;
                        custo.assinante = assinante;

                        _custoRepositorio.Adicionar(custo);
                    }

                    inicio = inicio + custoPagina.count;
                } while (inicio < custoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Produto(FUNCIONADO)
            try
            {
                // Products resume from the product repository's offset. Each product is built by
                // hand with several child lists.
                int inicio = _produtoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.ProdutoResponse produtoPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoPagina = clienteDados.ProdutoProduto(auth.accessToken, inicio).Result;

                    foreach (var registro in produtoPagina.items)
                    {
                        // Scalar fields are copied one by one. The child lists after them use
                        // either plain id wrappers or AutoMapper.
                        var produto = new Produto();

                        produto.assinante = assinante;
                        produto.idVarejoFacil = registro.id;
                        produto.altura = registro.altura;
                        produto.ativoNoEcommerce = registro.ativoNoEcommerce;
                        produto.atualizaFamilia = registro.atualizaFamilia;
                        produto.baixaNaVendaComposto = registro.baixaNaVendaComposto;
                        produto.cest = registro.cest;
                        produto.codigoANP = registro.codigoANP;
                        produto.codigoInterno = registro.codigoInterno;
                        produto.comissaoCapitacao = registro.comissaoCapitacao;
                        produto.comissaoProducao = registro.comissaoProducao;
                        produto.comissaoVenda = registro.comissaoVenda;
                        produto.compoeTotalDaNota = registro.compoeTotalDaNota;
                        produto.composicao = registro.composicao;
                        produto.comprimento = registro.comprimento;
                        produto.controlaEstoque = registro.controlaEstoque;
                        produto.controlaNumeroSerie = registro.controlaNumeroSerie;
                        produto.controlaValidade = registro.controlaValidade;
                        produto.custoMedio = registro.custoMedio;
                        produto.dataAlteracao = registro.dataAlteracao;
                        produto.dataInclusao = registro.dataInclusao;
                        produto.dataSaida = registro.dataSaida;
                        produto.descontoMaximo1 = registro.descontoMaximo1;
                        produto.descontoMaximo2 = registro.descontoMaximo2;
                        produto.descontoMaximo3 = registro.descontoMaximo3;
                        produto.descricao = registro.descricao;
                        produto.descricaoReduzida = registro.descricaoReduzida;
                        produto.descricaoVariavel = registro.descricaoVariavel;
                        produto.diasDeSeguranca = registro.diasDeSeguranca;
                        produto.endereco = registro.endereco;
                        produto.enviaBalanca = registro.enviaBalanca;
                        produto.fatorBonificacao = registro.fatorBonificacao;
                        produto.fatorRendimentoCusto = registro.fatorRendimentoCusto;
                        produto.fatorRendimentoUnidade = registro.fatorRendimentoUnidade;
                        produto.finalidadeProduto = registro.finalidadeProduto;
                        produto.foraDeLinha = registro.foraDeLinha;
                        produto.fornecedorId = registro.fornecedorId;
                        produto.frenteLoja = registro.frenteLoja;
                        produto.funcionarioId = registro.funcionarioId;
                        produto.generoId = registro.generoId;
                        produto.grupoId = registro.grupoId;
                        produto.identificadorDeOrigem = registro.identificadorDeOrigem;
                        produto.idExterno = registro.idExterno;
                        produto.imagem = registro.imagem;
                        produto.incentivoZonaFranca = registro.incentivoZonaFranca;
                        produto.incidenciaIPI = registro.incidenciaIPI;
                        produto.indiceAT = registro.indiceAT;
                        produto.ipi = registro.ipi;
                        produto.itensEmbalagem = registro.itensEmbalagem;
                        produto.itensEmbalagemTransferencia = registro.itensEmbalagemTransferencia;
                        produto.itensEmbalagemVenda = registro.itensEmbalagemVenda;
                        produto.largura = registro.largura;
                        produto.localDeImpressaoId = registro.localDeImpressaoId;
                        produto.marcaId = registro.marcaId;
                        produto.medidaReferencial = registro.medidaReferencial;
                        produto.mix = registro.mix;
                        produto.modelo = registro.modelo;
                        produto.naturezaDeImpostoFederalId = registro.naturezaDeImpostoFederalId;
                        produto.naturezaId = registro.naturezaId;
                        produto.nomeclaturaMercosulExcecaoId = registro.nomeclaturaMercosulExcecaoId;
                        produto.nomeclaturaMercosulId = registro.nomeclaturaMercosulId;
                        produto.pagaComissao = registro.pagaComissao;
                        produto.percentualPerda = registro.percentualPerda;
                        produto.permiteDesconto = registro.permiteDesconto;
                        produto.pesoBruto = registro.pesoBruto;
                        produto.pesoLiquido = registro.pesoLiquido;
                        produto.pesoVariavel = registro.pesoVariavel;
                        produto.precoVariavel = registro.precoVariavel;
                        produto.producao = registro.producao;
                        produto.produtoDestinoId = registro.produtoDestinoId;
                        produto.qtdMaximaVenda = registro.qtdMaximaVenda;
                        produto.quantidadeComposto = registro.quantidadeComposto;
                        produto.quantidadeEtiqueta = registro.quantidadeEtiqueta;
                        produto.secaoId = registro.secaoId;
                        produto.situacaoFiscalId = registro.situacaoFiscalId;
                        produto.situacaoFiscalSaidaId = registro.situacaoFiscalSaidaId;
                        produto.subgrupoId = registro.subgrupoId;
                        produto.tabelaA = registro.tabelaA;
                        produto.textoDaReceita = registro.textoDaReceita;
                        produto.tipoAgregacao = registro.tipoAgregacao;
                        produto.tipoBonificacao = registro.tipoBonificacao;
                        produto.tipoFatorKit = registro.tipoFatorKit;
                        produto.tipoIPI = registro.tipoIPI;
                        produto.tributacaoId = registro.tributacaoId;
                        produto.unidadeDeCompra = registro.unidadeDeCompra;
                        produto.unidadeDeReferencia = registro.unidadeDeReferencia;
                        produto.unidadeDeTransferencia = registro.unidadeDeTransferencia;
                        produto.unidadeDeVenda = registro.unidadeDeVenda;
                        produto.validade = registro.validade;
                        produto.validadeMinima = registro.validadeMinima;
                        produto.valorAgregacao = registro.valorAgregacao;
                        produto.associacao = registro.associacao;

                        // Application ids and characteristic ids are lists of plain values. Each
                        // one is wrapped in its own entity holding just that value.
                        if (registro.aplicacoesIds != null)
                        {
                            foreach (var aplicacao in registro.aplicacoesIds)
                            {
                                var aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = aplicacao;

                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }
                        }

                        if (registro.caracteristicasIds != null)
                        {
                            foreach (var caracteristica in registro.caracteristicasIds)
                            {
                                var caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = caracteristica;

                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }

                        if (registro.componentes != null)
                        {
                            foreach (var componente in registro.componentes)
                            {
                                // Components keep their remote id in `ComponenteId`. `id` is then
                                // set to null here, where other child entities use 0.
                                var componenteProduto = _mapper.Map<Componente>(componente);

                                componenteProduto.ComponenteId = componente.id;

                                componenteProduto.id = null;

                                produto.Componentes.Add(componenteProduto);
                            }
                        }

                        if (registro.regimesDoProduto != null)
                        {
                            foreach (var regime in registro.regimesDoProduto)
                            {
                                // Regimes, tax schedules and stock rows are mapped with no id
                                // handling. Whatever the mapping produces is kept.
                                var regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(regime);

                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }

                        if (registro.pautasDoProduto != null)
                        {
                            foreach (var pauta in registro.pautasDoProduto)
                            {
                                var pautaDoProduto = _mapper.Map<PautaDoProduto>(pauta);

                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }

                        if (registro.estoqueDoProduto != null)
                        {
                            foreach (var estoque in registro.estoqueDoProduto)
                            {
                                var estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoque);

                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        if (registro.itensImpostosFederais != null)
                        {
                            foreach (var impostoFederal in registro.itensImpostosFederais)
                            {
                                var itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(impostoFederal);

                                // Federal tax items keep the remote id in `ItemImpostoFederalId`,
                                // and `id` is cleared to null, like components.
                                itemImpostoFederal.ItemImpostoFederalId = impostoFederal.id;

                                itemImpostoFederal.id = null;

                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }


                        // The product and all its child rows go to the repository in one call.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    // The offset advances by the number of products returned on this page.
                    inicio = inicio + produtoPagina.count;

                } while (inicio < produtoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Seção, Grupo e SubGrupo (FUNCIONADO)
            try
            {
                // Sections page from the stored offset. Groups and subgroups below always start at
                // 0 for each parent.
                int inicio = _secaoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.SecaoResponse secaoPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoPagina = clienteDados.ProdutoSecao(auth.accessToken, inicio).Result;

                    foreach (var registro in secaoPagina.items)
                    {
                        // The mapped section is linked to the subscriber and given its remote id.
                        var secao = _mapper.Map<Secao>(registro);

                        secao.assinante = assinante;

                        // The remote id is stored as a string. The group request below passes it
                        // back in that form.
                        secao.idVarejoFacil = Convert.ToString(registro.id);
                        
                        // A section is added only when `ValidarId` returns true for its id and
                        // subscriber.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }

                    inicio = inicio + secaoPagina.count;

                } while (inicio < secaoPagina.total);


                // All sections are loaded with `ObterTodos` and filtered in memory to this
                // subscriber. Groups are therefore requested for every stored section of the
                // subscriber, not only for those added in this run.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();

                foreach (var secao in secoes)
                {
                    // The group offset starts at 0 for each section and does not come from a
                    // repository.
                    int inicioGrupo = 0;

                    APICalsarex.Contratos.V1.VarejoFacilResponses.GrupoResponse grupoPagina;

                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The section's remote id chooses which groups are requested.
                        grupoPagina = clienteDados.Grupo(auth.accessToken, secao.idVarejoFacil, inicioGrupo).Result;

                        foreach (var registro in grupoPagina.items)
                        {
                            var grupo = _mapper.Map<Grupo>(registro);

                            grupo.assinante = assinante;

                            grupo.idVarejoFacil = Convert.ToString(registro.id);
                            
                            // The group check also takes `secaoId`, which comes from the mapped
                            // record, not from the loop's `secao`.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }

                        // The offset advances by the number of groups returned until it reaches
                        // that section's `total`.
                        inicioGrupo = inicioGrupo + grupoPagina.count;

                    } while (inicioGrupo < grupoPagina.total);
                }

                // Stored groups are loaded and filtered to this subscriber the same way as
                // sections. Subgroups are requested for each of them.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();

                foreach (var grupo in grupos)
                {
                    int inicioSubGrupo = 0;

                    APICalsarex.Contratos.V1.VarejoFacilResponses.SubGrupoResponse subGrupoPagina;

                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // A subgroup request needs both the group's remote id and its `secaoId`
                        // converted to a string.
                        subGrupoPagina = clienteDados.SubGrupo(auth.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;

                        foreach (var registro in subGrupoPagina.items)
                        {
                            var subGrupo = _mapper.Map<SubGrupo>(registro);

                            subGrupo.assinante = assinante;

                            subGrupo.idVarejoFacil = Convert.ToString(registro.id);

                            // Like groups, a subgroup is added only when `ValidarId` returns true
                            // for its id, subscriber and `secaoId`.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }

                        // The subgroup offset is local to this group and restarts at 0 for the
                        // next one.
                        inicioSubGrupo = inicioSubGrupo + subGrupoPagina.count;

                    } while (inicioSubGrupo < subGrupoPagina.total);
                }
            }
            catch (Exception e)
            {
                // One try covers sections, groups and subgroups together, so a failure at any of
                // these levels skips the rest of all three.
                erros.Add(e.Message);
            }
            #endregion

            #region Venda (FUNCIONADO)

            try
            {
                // Sales resume from the sales repository's offset and are requested in pages of
                // 250.
                int inicio = _vendaRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.VendaResponse vendaPagina;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    vendaPagina = clienteDados.VendaCuponFiscal(auth.accessToken, inicio, 250).Result;

                    foreach (var registro in vendaPagina.items)
                    {
                        var venda = new Venda();

                        venda.assinante = assinante;
                        // Each sale is built by hand with its remote id, dates, totals and cancel
                        // flag.
                        venda.idVarejoFacil = registro.id;
                        venda.data = registro.data;
                        venda.lojaId = registro.lojaId;
                        // For each sale, the store repository is asked for the CNPJ of `lojaId`
                        // under this subscriber, and the result is converted to a 64-bit number.
                        // If that conversion throws, the Venda feed ends with that message.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(registro.lojaId, assinante));
                        venda.valor = registro.valor;
                        venda.acrescimo = registro.acrescimo;
                        venda.desconto = registro.desconto;
                        venda.qtdUnidadesCanceladas = registro.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = registro.valorItensCancelados;
                        venda.dataVenda = registro.dataVenda;
                        venda.hora = registro.hora;
                        venda.cancelada = registro.cancelada;
                        // The subscriber's CNPJ is parsed the same way. If `ObterPorCNPJ` found
                        // nothing and `assinante` is null, this line throws on the first sale.
                        venda.assinanteCNPJ =  Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (registro.itensVenda != null)
                        {
                            foreach (var item in registro.itensVenda)
                            {
                                // Each item is mapped, keeps its remote id in `ItemVendaId` and
                                // gets `id` reset to 0.
                                var itemVenda = _mapper.Map<ItemVenda>(item);

                                itemVenda.ItemVendaId = item.id;

                                // The item also carries its sale's remote id in
                                // `idVarejoFacilVenda`.
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;

                                itemVenda.id = 0;

                                venda.itensVenda.Add(itemVenda);
                            }

                        }

                        // The sale and its items are added together.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    // The offset advances by the returned `count` until it reaches `total`.
                    inicio = inicio + vendaPagina.count;
                } while (inicio < vendaPagina.total);
            }
            catch (Exception e)
            {
                // The Venda feed is the last one, so its message is the last entry that `erros`
                // can receive.
                erros.Add(e.Message);
            }
            #endregion


            // Once every feed has been tried, the endpoint returns 200 if none of them threw, or
            // else 400 with the messages of those that did.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
