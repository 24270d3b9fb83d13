/*
 * Exposes a GET endpoint that pulls one configured store's records from a paged remote API and
 * saves them through repositories. It builds two Refit clients on the same configured base address
 * and resolves the subscriber record first. It then runs a fixed sequence of sections: return
 * reasons, financial categories, payments, receipts, coupon returns, stores, prices, genres,
 * costs, products, sections with their groups and subgroups, and sales, each tagging its records
 * with that subscriber. Each top-level section starts at the offset its repository's
 * PegarUltimoValor gives and requests a fresh token before every page. A subscriber failure ends
 * the request at once, while a failure in any later section stops only that section and lets the
 * next one run.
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
          //  API para consumir APIS do VarejoFácil
            [HttpGet("api/APIVarejoFacilSHOPPING_PARALELA")]
            public ActionResult APIVarejoFacilSHOPPING_PARALELA()
            {
                // RestService.For builds a typed HTTP client for IAPIVarejoFacil at the configured
                // base address. This client is only handed to ApiRoutes.auth to obtain tokens and
                // is never used for data requests.
                var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_PARALELA"]);
                // "v1" is joined by plain string concatenation, so the configured base must end
                // with a slash for it to form its own path segment. A base ending in "api/" gives
                // "api/v1", while one ending in "api" would give "apiv1". Every data request below
                // goes through this client.
                var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_PARALELA"] + "v1");
                // The user name here and the password on the next line are read once and reused
                // for every token request made during this call.
                var usuario = _configuration["VarejoFacilUsuario:SHOPPING_PARALELA"];
                var senha = _configuration["VarejoFacilSenha:SHOPPING_PARALELA"];
                // This call sits outside every try block, so an exception thrown here leaves the
                // action unhandled instead of producing a BadRequest. Each paging loop below
                // assigns auth again before using it.
                var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

               
                // Stays null until the subscriber step succeeds. Every later section reads it,
                // which is why a failure in that step returns at once instead of being added to
                // erros.
                Assinante assinante = null;
                // The message of each step below that fails; the answer reports them.
                var erros = new List<string>();

                #region Assinante 
                try
                {
                    // The subscriber endpoint is called without a token. Result blocks until the
                    // call completes, and a failed call surfaces as an AggregateException, which
                    // the catch below turns into the response.
                    var assinanteResponse = clienteDados.Assinante().Result;
                    assinante = _mapper.Map<Assinante>(assinanteResponse);
                    // The remote id is copied by hand after mapping, so idVarejoFacil holds it
                    // whatever the mapper does with that field. ValidarId on the next line reads
                    // it.
                    assinante.idVarejoFacil = assinanteResponse.id;
                    // Adicionar runs only when ValidarId returns true for this id and record.
                    // Otherwise nothing is added, and the stored record is still looked up by CNPJ
                    // below.
                    if(_assinanteRepositorio.ValidarId(assinante.idVarejoFacil,assinante))   
                    _assinanteRepositorio.Adicionar(assinante);

                    // Replaces the mapped object with the repository's record for the same CNPJ.
                    // Every record added later therefore references this stored subscriber, not
                    // the object built from the response.
                    assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
                }catch(Exception ex)
                {
                    // Ends the request with a 400 carrying only this message. No later section
                    // runs, because all of them read assinante.
                    return BadRequest(ex.Message);
                }
                #endregion

                #region Devolucao
                try
                {
                    // The repository's PegarUltimoValor for this subscriber becomes the first
                    // offset, so rows before it are not requested again.
                    int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                    DevolucaoResponse devolucaoPagina = null;
            
                    // A do-while always requests at least one page, and its condition uses the
                    // total reported by the latest page. Example: offset 0 with pages reporting
                    // count 500, 500 and 200 and total 1200 visits offsets 0, 500 and 1000; the
                    // offset then reaches 1200, which is not below 1200, so the loop ends.
                    do
                    {
                        
                        // A new token is requested for every page. If that request throws, the
                        // section ends the same way a failed page request would.
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Only the token and the current offset are sent; unlike the payment and
                        // sales calls, no third argument is passed.
                        devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, inicio).Result;

                        // If a page's items is null, the loop throws here, ending this section and
                        // recording the message.
                        foreach (var item in devolucaoPagina.items)
                        {
                            Devolucao devolucao = _mapper.Map<Devolucao>(item);
                            devolucao.idVarejoFacil = item.id;                      
                            devolucao.assinante = assinante;
                            // There is no ValidarId check here, so which rows get added depends
                            // only on the starting offset taken from the repository.
                            _devolucaoRepositorio.Adicionar(devolucao);
                        }
                        // The offset advances by the count the page reports rather than a fixed
                        // step, so a short final page still brings it level with the total.
                        inicio = inicio + devolucaoPagina.count;

                    } while (inicio < devolucaoPagina.total);

                }
                catch(Exception ex)
                {
                    // The method records the message and moves on to the next section. Records
                    // already passed to Adicionar before the failure are not undone by this code.
                    erros.Add(ex.Message);
                }
                
            #endregion

            #region CategoriaFinanceira
            try
            {
                // Follows the same resume-and-page pattern as the return-reason section, with the
                // offset taken from the category repository for this subscriber.
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;

                do
                {

                    // A fresh token is requested before each page, as in every loop here.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, inicio).Result;

                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        CategoriaFinanceira categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);                       
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = item.id;

                            // Each mapped category is added unconditionally once its subscriber
                            // and remote id are set.
                            _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                        

                    }
                    // Adding the page's count keeps the offset aligned with rows actually
                    // returned, even on a short last page.
                    inicio = inicio + categoriaFinanceiraPagina.count;

                } while (inicio < categoriaFinanceiraPagina.total);

                
            }
            catch (Exception ex)
            {
                // A failure ends only the category section; the payment section still runs.
                erros.Add(ex.Message);
            }
            #endregion

            #region Pagamento
            try
            {
                // Payments resume from their own repository offset, independent of the sections
                // before them.
                int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Passes 500 as a third argument. The offset still advances by each page's
                    // reported count, so the loop's end does not depend on that number.
                    pagamentoPagina = clienteDados.PDVPagamento(auth.accessToken, inicio,500).Result;

                    foreach (var item in pagamentoPagina.items)
                    {
                        // The payment is built field by field instead of through the mapper. A
                        // field added to both types must be copied here by hand or it stays at its
                        // default.
                        Pagamento pagamento = new Pagamento();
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

                        // The remote list of coupon-return ids may be null. When present, each id
                        // gets its own DevolucaoPagamento row.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolucaoCupomId in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = devolucaoCupomId;
                                // The code never assigns devolucoesDeCupomIds, so this Add depends
                                // on Pagamento creating that collection itself. The same holds for
                                // finalizacoes and itensPagamento below.
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacao in item.finalizacoes)
                            {
                                FinalizacaoPagamento finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacao);
                                // The remote id moves to FinalizacaoPagamentoId and id is then set
                                // to 0, so the value the mapper copied from the response does not
                                // stay as the row's own id.
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacao.id;
                                finalizacaoPagamento.id = 0;
                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }
                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are added just as the mapper returns them, with no
                                // id moved or reset.
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);                             
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
                        // The payment goes to a single Adicionar call together with all three
                        // child collections it built.
                        _pagamentoRepositorio.Adicionar(pagamento);

                    }
                    inicio = inicio + pagamentoPagina.count;

                } while (inicio < pagamentoPagina.total);

             
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region Recebimento
            try
            {
                // Receipts resume from the receipt repository's offset for this subscriber.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse recebimentoResponse = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // As with most endpoints here, only the token and offset are passed.
                    recebimentoResponse = clienteDados.PDVRecebimento(auth.accessToken, inicio).Result;

                    foreach (var item in recebimentoResponse.items)
                    {
                        // The receipt is assembled by hand like payments, so new fields need a
                        // matching line here.
                        Recebimento recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is explicitly left null, while the remote id goes to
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
                            foreach (var finalizacao in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(finalizacao);
                                // As with payment finalizations, the remote id is kept in
                                // FinalizacaoRecebimentoId and id is zeroed on the next line.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = finalizacao.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                // Receipt items get the same treatment: the remote id is kept in
                                // ItemRecebimentoId and id is set to 0.
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;                               
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }
                        // The receipt is added together with its finalizations and items in one
                        // call.
                        _recebimentoRepositorio.Adicionar(recebimento);

                    }
                    inicio = inicio + recebimentoResponse.count;

                } while (inicio < recebimentoResponse.total);


            }
            catch (Exception ex)
            {
                // A failure here leaves payments and all earlier sections as they were and moves
                // on to coupon returns.
                erros.Add(ex.Message);
            }

            #endregion

            #region DevolucaoCupon
            try
            {
                // Coupon returns resume from their own repository offset.
                int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The page endpoint gets the token and offset only.
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, inicio).Result;

                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;
                 
                            // Each coupon return is added unconditionally once its subscriber and
                            // remote id are set.
                            _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);

                    }
                    inicio = inicio + devolucaoCupomPagina.count;

                } while (inicio < devolucaoCupomPagina.total);

               
            }
            catch (Exception ex)
            {
                // A failure here skips the rest of coupon returns only.
                erros.Add(ex.Message);
            }

            #endregion

            #region Loja
            try
            {
                // Stores resume from the store repository's offset. This section runs before
                // sales, which look up a store's CNPJ through the same repository.
                int inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    lojaPagina = clienteDados.Loja(auth.accessToken, inicio).Result;

                    foreach (var item in lojaPagina.items)
                    {
                        // The store is created empty and filled by hand, starting with its list of
                        // location ids.
                        Loja loja = new Loja();
                        // locaisDaLojaId may be null. Each id it contains is wrapped in a
                        // LocaisDaLojaId whose idLoja holds that value.
                        if (item.locaisDaLojaId != null)
                            foreach (var itemlocal in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId localdaloja = new LocaisDaLojaId();
                                localdaloja.idLoja = itemlocal;
                                loja.locaisDaLojaId.Add(localdaloja);
                            }
                        
                        
                                 
                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The one renamed copy in this block: the response's atividadeEconomica
                        // goes into atividadeEconomicaEnum.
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

                        // The store is added unconditionally after every field is copied.
                        _lojaRepositorio.Adicionar(loja);


                    }
                    inicio = inicio + lojaPagina.count;

                } while (inicio < lojaPagina.total);


            }
            catch (Exception ex)
            {
                // A failure here also means stores from the failed page onward were never added,
                // so the CNPJ lookups in the sales section cannot find them.
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoPreco
            try
            {
                // Prices resume from the price repository's offset for this subscriber.
                int inicio = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The page endpoint gets the token and offset only.
                    precoPagina = clienteDados.ProdutoPreco(auth.accessToken, inicio).Result;

                    foreach (var item in precoPagina.items)
                    {
                        Preco preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                      
                            // Each mapped price is added once its subscriber and remote id are
                            // set.
                            _precoRepositorio.Adicionar(preco);

                    }
                    inicio = inicio + precoPagina.count;

                } while (inicio < precoPagina.total);

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoGenero
            try
            {
                // Genres resume from the genre repository's offset.
                int inicio = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoPagina = clienteDados.ProdutoGenero(auth.accessToken, inicio).Result;

                    foreach (var item in generoPagina.items)
                    {
                        Genero genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;
                        // Each genre is added unconditionally after its remote id and subscriber
                        // are set.
                        _generoRepositorio.Adicionar(genero);

                    }
                    inicio = inicio + generoPagina.count;

                } while (inicio < generoPagina.total);

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoCusto
            try
            {
                // Costs resume from the cost repository's offset.
                int inicio = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoPagina = clienteDados.ProdutoCusto(auth.accessToken, inicio).Result;

                    foreach (var item in custoPagina.items)
                    {
                        Custo custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        // Each cost is added unconditionally once tagged with the remote id and
                        // subscriber.
                        _custoRepositorio.Adicionar(custo);

                    }
                    inicio = inicio + custoPagina.count;

                } while (inicio < custoPagina.total);

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoProduto
            try
            {
                // Products resume from the product repository's offset.
                int inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoPagina = clienteDados.ProdutoProduto(auth.accessToken, inicio).Result;

                    foreach (var itemproduto in produtoPagina.items)
                    {
                        // The product's scalar fields are copied by hand; its lists are converted
                        // in the regions below.
                        Produto produto = new Produto();
                        produto.assinante = assinante;
                        produto.idVarejoFacil = itemproduto.id;
                        produto.altura = itemproduto.altura;
                        produto.ativoNoEcommerce = itemproduto.ativoNoEcommerce;
                        produto.atualizaFamilia = itemproduto.atualizaFamilia;
                        produto.baixaNaVendaComposto = itemproduto.baixaNaVendaComposto;
                        produto.cest = itemproduto.cest;
                        produto.codigoANP = itemproduto.codigoANP;
                        produto.codigoInterno = itemproduto.codigoInterno;
                        produto.comissaoCapitacao = itemproduto.comissaoCapitacao;
                        produto.comissaoProducao = itemproduto.comissaoProducao;
                        produto.comissaoVenda = itemproduto.comissaoVenda;
                        produto.compoeTotalDaNota = itemproduto.compoeTotalDaNota;
                        produto.composicao = itemproduto.composicao;
                        produto.comprimento = itemproduto.comprimento;
                        produto.controlaEstoque = itemproduto.controlaEstoque;
                        produto.controlaNumeroSerie = itemproduto.controlaNumeroSerie;
                        produto.controlaValidade = itemproduto.controlaValidade;
                        produto.custoMedio = itemproduto.custoMedio;
                        produto.dataAlteracao = itemproduto.dataAlteracao;
                        produto.dataInclusao = itemproduto.dataInclusao;
                        produto.dataSaida = itemproduto.dataSaida;
                        produto.descontoMaximo1 = itemproduto.descontoMaximo1;
                        produto.descontoMaximo2 = itemproduto.descontoMaximo2;
                        produto.descontoMaximo3 = itemproduto.descontoMaximo3;
                        produto.descricao = itemproduto.descricao;
                        produto.descricaoReduzida = itemproduto.descricaoReduzida;
                        produto.descricaoVariavel = itemproduto.descricaoVariavel;
                        produto.diasDeSeguranca = itemproduto.diasDeSeguranca;
                        produto.endereco = itemproduto.endereco;
                        produto.enviaBalanca = itemproduto.enviaBalanca;
                        produto.fatorBonificacao = itemproduto.fatorBonificacao;
                        produto.fatorRendimentoCusto = itemproduto.fatorRendimentoCusto;
                        produto.fatorRendimentoUnidade = itemproduto.fatorRendimentoUnidade;
                        produto.finalidadeProduto = itemproduto.finalidadeProduto;
                        produto.foraDeLinha = itemproduto.foraDeLinha;
                        produto.fornecedorId = itemproduto.fornecedorId;
                        produto.frenteLoja = itemproduto.frenteLoja;
                        produto.funcionarioId = itemproduto.funcionarioId;
                        produto.generoId = itemproduto.generoId;
                        produto.grupoId = itemproduto.grupoId;
                        produto.identificadorDeOrigem = itemproduto.identificadorDeOrigem;
                        produto.idExterno = itemproduto.idExterno;
                        produto.imagem = itemproduto.imagem;
                        produto.incentivoZonaFranca = itemproduto.incentivoZonaFranca;
                        produto.incidenciaIPI = itemproduto.incidenciaIPI;
                        produto.indiceAT = itemproduto.indiceAT;
                        produto.ipi = itemproduto.ipi;
                        produto.itensEmbalagem = itemproduto.itensEmbalagem;
                        produto.itensEmbalagemTransferencia = itemproduto.itensEmbalagemTransferencia;
                        produto.itensEmbalagemVenda = itemproduto.itensEmbalagemVenda;
                        produto.largura = itemproduto.largura;
                        produto.localDeImpressaoId = itemproduto.localDeImpressaoId;
                        produto.marcaId = itemproduto.marcaId;
                        produto.medidaReferencial = itemproduto.medidaReferencial;
                        produto.mix = itemproduto.mix;
                        produto.modelo = itemproduto.modelo;
                        produto.naturezaDeImpostoFederalId = itemproduto.naturezaDeImpostoFederalId;
                        produto.naturezaId = itemproduto.naturezaId;
                        produto.nomeclaturaMercosulExcecaoId = itemproduto.nomeclaturaMercosulExcecaoId;
                        produto.nomeclaturaMercosulId = itemproduto.nomeclaturaMercosulId;
                        produto.pagaComissao = itemproduto.pagaComissao;
                        produto.percentualPerda = itemproduto.percentualPerda;
                        produto.permiteDesconto = itemproduto.permiteDesconto;
                        produto.pesoBruto = itemproduto.pesoBruto;
                        produto.pesoLiquido = itemproduto.pesoLiquido;
                        produto.pesoVariavel = itemproduto.pesoVariavel;
                        produto.precoVariavel = itemproduto.precoVariavel;
                        produto.producao = itemproduto.producao;
                        produto.produtoDestinoId = itemproduto.produtoDestinoId;
                        produto.qtdMaximaVenda = itemproduto.qtdMaximaVenda;
                        produto.quantidadeComposto = itemproduto.quantidadeComposto;
                        produto.quantidadeEtiqueta = itemproduto.quantidadeEtiqueta;
                        produto.secaoId = itemproduto.secaoId;
                        produto.situacaoFiscalId = itemproduto.situacaoFiscalId;
                        produto.situacaoFiscalSaidaId = itemproduto.situacaoFiscalSaidaId;
                        produto.subgrupoId = itemproduto.subgrupoId;
                        produto.tabelaA = itemproduto.tabelaA;
                        produto.textoDaReceita = itemproduto.textoDaReceita;
                        produto.tipoAgregacao = itemproduto.tipoAgregacao;
                        produto.tipoBonificacao = itemproduto.tipoBonificacao;
                        produto.tipoFatorKit = itemproduto.tipoFatorKit;
                        produto.tipoIPI = itemproduto.tipoIPI;
                        produto.tributacaoId = itemproduto.tributacaoId;
                        produto.unidadeDeCompra = itemproduto.unidadeDeCompra;
                        produto.unidadeDeReferencia = itemproduto.unidadeDeReferencia;
                        produto.unidadeDeTransferencia = itemproduto.unidadeDeTransferencia;
                        produto.unidadeDeVenda = itemproduto.unidadeDeVenda;
                        produto.validade = itemproduto.validade;
                        produto.validadeMinima = itemproduto.validadeMinima;
                        produto.valorAgregacao = itemproduto.valorAgregacao;
                        produto.associacao = itemproduto.associacao;

                        //infos anexo
                        #region AplicacoesIds
                        if (itemproduto.aplicacoesIds != null)
                        {
                            // Each application id is wrapped in its own AplicacoesIds row, and a
                            // null list adds nothing.
                            foreach (var aplicacaoId in itemproduto.aplicacoesIds)
                            {
                                AplicacoesIds aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = aplicacaoId;
                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }
                        }
                        #endregion
                        #region CaracteristicasIds
                        if (itemproduto.caracteristicasIds != null)
                        {
                            // Characteristic ids are wrapped one per CaracteristicasIds row, in
                            // the same way as application ids.
                            foreach (var caracteristicaId in itemproduto.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = caracteristicaId;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }
                        #endregion
                        #region Componentes
                        if (itemproduto.componentes != null)
                        {
                            foreach (var componenteProduto in itemproduto.componentes)
                            {
                                Componente componente = _mapper.Map<Componente>(componenteProduto);
                                // The remote id moves to ComponenteId and id is set to null rather
                                // than 0, so this entity's id is a nullable type.
                                componente.ComponenteId = componenteProduto.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }
                        }
                        #endregion
                        #region RegimeDoproduto
                        if (itemproduto.regimesDoProduto != null)
                        {
                            foreach (var regimeDoProduto in itemproduto.regimesDoProduto)
                            {
                                // Regimes, the tariffs below and the stock entries are added just
                                // as the mapper returns them, with no id moved or reset.
                                RegimeEstadualProduto regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(regimeDoProduto);                                
                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }
                        #endregion
                        #region PautasDoProduto
                        if (itemproduto.pautasDoProduto != null)
                        {
                            foreach (var pautaResponse in itemproduto.pautasDoProduto)
                            {
                                PautaDoProduto pautaDoProduto = _mapper.Map<PautaDoProduto>(pautaResponse);
                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }
                        #endregion
                        #region EstoqueDoProduto
                        if (itemproduto.estoqueDoProduto != null)
                        {
                            foreach (var estoqueResponse in itemproduto.estoqueDoProduto)
                            {
                                EstoqueDoProduto estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueResponse);                              
                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }
                        #endregion
                        #region ItensImpostosFederais
                        if (itemproduto.itensImpostosFederais != null)
                        {
                            foreach (var impostoFederal in itemproduto.itensImpostosFederais)
                            {
                                ItemImpostoFederal itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(impostoFederal);
                                // As with components, the remote id is kept in
                                // ItemImpostoFederalId and id is set to null.
                                itemImpostoFederal.ItemImpostoFederalId = impostoFederal.id;
                                itemImpostoFederal.id = null;
                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }
                        #endregion

                      
                            // The product is added with all its child lists in one call, and
                            // without a ValidarId check.
                            _produtoRepositorio.Adicionar(produto);


                    }
                    inicio = inicio + produtoPagina.count;

                } while (inicio < produtoPagina.total);
                

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoSecao
            try
            {
                // Sections resume from the section repository's offset, but the group and subgroup
                // passes below start from zero.
                int inicio = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoPagina = clienteDados.ProdutoSecao(auth.accessToken, inicio).Result;

                    foreach (var item in secaoPagina.items)
                    {
                        Secao secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // The numeric remote id is stored as a string. ValidarId and the group
                        // request both receive this string form.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        // A section is added only when ValidarId returns true for this id and
                        // subscriber.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }
                    inicio = inicio + secaoPagina.count;

                } while (inicio < secaoPagina.total);

                // Every stored section whose assinante equals this subscriber drives the group
                // requests, including sections saved by earlier calls, not only those added above.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();



                foreach(var item in secoes)
                {
                    // Group paging restarts at 0 for every section, so each section's groups are
                    // requested in full on every call. Whether a group is added is left to
                    // ValidarId.
                    int inicioGrupo = 0;
                    GrupoResponse grupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Groups are requested per section, using the section's string remote id.
                        grupoPagina = clienteDados.Grupo(auth.accessToken, item.idVarejoFacil, inicioGrupo).Result;

                        foreach (var itemGrupo in grupoPagina.items)
                        {
                            Grupo grupo = _mapper.Map<Grupo>(itemGrupo);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);
                            // Unlike the section check, ValidarId for groups also receives
                            // secaoId.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }
                        inicioGrupo = inicioGrupo + grupoPagina.count;

                    } while (inicioGrupo < grupoPagina.total);
                }
                
                // The groups are reloaded only after every section has been walked, so subgroups
                // are requested for all stored groups of this subscriber.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();


                foreach(var itemgrupo in grupos)
                {
                    int inicioSubGrupo = 0;
                    SubGrupoResponse subGrupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // A subgroup request needs both the group's remote id and its section id,
                        // which is converted to a string for the call.
                        subGrupoPagina = clienteDados.SubGrupo(auth.accessToken, itemgrupo.idVarejoFacil, Convert.ToString(itemgrupo.secaoId), inicioSubGrupo).Result;

                        foreach (var itemSubGrupo in subGrupoPagina.items)
                        {
                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(itemSubGrupo);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);
                            // A subgroup is added only when ValidarId returns true for its id,
                            // subscriber and secaoId.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante,subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }
                        inicioSubGrupo = inicioSubGrupo + subGrupoPagina.count;

                    } while (inicioSubGrupo < subGrupoPagina.total);
                }

            }
            catch (Exception ex)
            {
                // Any failure among sections, groups or subgroups ends this entire region,
                // skipping whatever remained in all three.
                erros.Add(ex.Message);
            }

            #endregion

            #region venda

            try
            {
                // Sales resume from the sales repository's offset for this subscriber.
                int inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPagina = null;

                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Passes 250 as a third argument. As with payments, the loop still advances by
                    // the count each page reports.
                    vendaPagina = clienteDados.VendaCuponFiscal(auth.accessToken, inicio,250).Result;

                    foreach(var item in vendaPagina.items)
                    {
                        Venda venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // Convert.ToInt64 turns a null result into 0. A value that cannot be
                        // parsed as a whole number throws FormatException, which ends the sales
                        // section.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId,assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's CNPJ goes through the same conversion, so the same
                        // null-and-format rules apply.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;
                        // itensVenda may be null, in which case the sale is added without items.
                        if(item.itensVenda!= null)
                        {
                          foreach(var itemVendaResponse in item.itensVenda)
                        {
                            ItemVenda itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                            // The remote item id is kept in ItemVendaId and id is reset to 0 two
                            // lines down, following the pattern used for receipt items.
                            itemVenda.ItemVendaId = itemVendaResponse.id;
                            // Each item also carries its parent sale's remote id, so the two can
                            // be matched by that value.
                            itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                            itemVenda.id = 0;
                            venda.itensVenda.Add(itemVenda);
                        }
                        }
                        

                        // The sale is added together with its items, and without a ValidarId
                        // check.
                        _vendaRepositorio.Adicionar(venda);
                    }
                    // Adding the page's count moves to the next page, as in the other sections.
                    inicio = inicio + vendaPagina.count;

                } while (inicio < vendaPagina.total);

                
            }
            catch (Exception ex)
            {
                // A sales failure is recorded like any other; it is the last section run.
                erros.Add(ex.Message);
            }
            #endregion
            // With no failures the response is an empty 200. Otherwise it is a 400 whose body is
            // the list of collected messages, in the order the sections ran.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
            }
        
    }
}
