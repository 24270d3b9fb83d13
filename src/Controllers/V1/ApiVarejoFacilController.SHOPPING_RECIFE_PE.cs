/*
 * Copies data from a remote VarejoFacil API into local repositories for the configuration entry
 * SHOPPING_RECIFE_PE, through one synchronous GET action. The subscriber is fetched and stored
 * first, then reloaded by CNPJ, and that instance is attached to every row written later. Each
 * later section takes a starting offset from its repository and pages through one remote list,
 * authenticating again before every page and passing each mapped item to Adicionar. Each section
 * has its own try, so a failing section records its message and the next one still runs. Sales
 * come last because they read store CNPJs stored by the store section.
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
        /// The action takes no input and blocks on every remote call with .Result. When a call
        /// fails, the exception raised is an AggregateException, so the messages collected below
        /// are those of the wrapper.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSHOPPING_RECIFE_PE")]
        public ActionResult APIVarejoFacilSHOPPING_RECIFE_PE()
        {
            // Two clients share one configured base address: authentication goes to the base
            // itself, data calls to the base with "v1" appended. The suffix is joined by plain
            // concatenation, so the configured value needs its own trailing separator for the path
            // to come out as intended.
            var autenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RECIFE_PE"]);
            var API_VarejoFacil = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RECIFE_PE"] + "v1");

            // User and password come from configuration sections keyed by the same store name as
            // the base address, so all three entries must be present for this store.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_RECIFE_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_RECIFE_PE"];
            // This first token is taken outside any try, so a failed login here is not turned into
            // a 400 by this method. The subscriber call below takes no token, and each paged
            // section gets a fresh one.
            var token = ApiRoutes.auth(autenticacao, usuario, senha);

            #region Assinante
            // Stays null until the subscriber block completes; every later section uses whatever
            // ObterPorCNPJ returned.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try 
            {
                // The subscriber is read as a single response with no offset, unlike every later
                // section, which pages.
                var assinanteResponse = API_VarejoFacil.Assinante().Result;

                // The mapper builds the local entity, and the remote id is then copied by hand
                // into idVarejoFacil, the field that ValidarId and the reload below rely on.
                assinante = _mapper.Map<Assinante>(assinanteResponse);

                assinante.idVarejoFacil = assinanteResponse.id;

                // Adicionar runs only when ValidarId returns true for the remote id and the mapped
                // entity. When it returns false, the mapped instance is discarded and only the
                // stored row is used from here on.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // The subscriber is reloaded by CNPJ so every later section links its rows to the
                // stored instance rather than the freshly mapped one. If anything in this block
                // throws, the endpoint answers 400 and no later section runs.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch(Exception e)
            {
                // Only this section aborts the whole request, and it returns a single message
                // rather than the list used by the later sections.
                return BadRequest(e.Message);
            }
            #endregion

            #region Devolucao
            // Each paged section follows the same loop. Example: a stored offset of 120, pages of
            // 50 and a total of 200 fetch offsets 120 and 170. After the second page the offset is
            // 200, which is not below 200, so the loop stops. Being a do-while, it always makes at
            // least one request, even when the stored offset already equals the total.
            try
            {
                // PegarUltimoValor supplies the offset to resume from, so items counted as stored
                // by the repository are not requested again.
                var inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                var devolucaoPagina = new DevolucaoResponse();
                do
                {
                    // Login is repeated before every page, so a token from an earlier page is
                    // never reused. The cost is one authentication request per page.
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    devolucaoPagina = API_VarejoFacil.FinanceiroMotivoDevolucao(token.accessToken, inicio).Result;

                    // If a page came back with a null items list, this foreach would throw, and
                    // the section would end through its catch.
                    foreach (var item in devolucaoPagina.items)
                    {
                        var devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // The offset advances by the number of items the page reports, not by a fixed
                    // page size. The loop condition compares it with the total reported by the
                    // latest page.
                    inicio = inicio + devolucaoPagina.count;
                } while (inicio < devolucaoPagina.total);
            }
            catch(Exception e)
            {
                // Nothing here undoes the Adicionar calls made before the failure. The message is
                // kept and the next section starts with the same subscriber.
                erros.Add(e.Message);
            }
            #endregion

            #region FinanceiroCategoria
            try
            {
                // Financial categories use the same resume-and-page loop, with their own
                // repository offset.
                var inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                var categoriaFinanceiraPagina = new FinanceiroCategoriaResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    categoriaFinanceiraPagina = API_VarejoFacil.FinanceiroCategoria(token.accessToken, inicio).Result;

                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    inicio = inicio + categoriaFinanceiraPagina.count;
                } while (inicio < categoriaFinanceiraPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Pagamento

            try
            {
                // Payments resume from their own stored offset and are built by hand instead of
                // through the mapper, because each one carries three child lists.
                var inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                var pagamentoPagina = new PDVPagamentoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    // This call passes 500 as an extra argument after the offset. The sales call
                    // passes 250 in the same position, and the other list calls pass none.
                    pagamentoPagina = API_VarejoFacil.PDVPagamento(token.accessToken, inicio, 500).Result;
                    var pagamento = new Pagamento();

                    foreach (var item in pagamentoPagina.items)
                    {
                        // A new Pagamento is created for each item, so child lists never carry
                        // over between payments. The fields are copied one by one from the
                        // response.
                        pagamento = new Pagamento();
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

                        // Each coupon-return id is wrapped in its own DevolucaoPagamento row. The
                        // Add calls need the lists to exist on a newly created Pagamento.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = idDevolucao;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }

                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacaoResponse in item.finalizacoes)
                            {
                                // The mapped finalization keeps the remote id in
                                // FinalizacaoPagamentoId, and its own id is set to 0, as the
                                // receipt finalizations are below.
                                var finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacaoResponse);
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacaoResponse.id;
                                finalizacaoPagamento.id = 0;
                                pagamento.finalizacoes.Add(finalizacaoPagamento);

                            }
                        }

                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are added exactly as the mapper produced them; no
                                // id field is reassigned here.
                                var itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }

                        // One Adicionar call per payment, with its return, finalization and item
                        // children already attached.
                        _pagamentoRepositorio.Adicionar(pagamento);

                    }

                    inicio = inicio + pagamentoPagina.count;
                } while (inicio < pagamentoPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Recebimento
            try
            {
                // Receipts follow the payment pattern: a resumed offset, manual field copying and
                // child lists built per item.
                var inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                var recebimentoPagina = new PDVRecebimentoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    recebimentoPagina = API_VarejoFacil.PDVRecebimento(token.accessToken, inicio).Result;

                    foreach (var item in recebimentoPagina.items)
                    {
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is cleared explicitly, and the remote id goes to
                        // idVarejoFacil instead.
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
                                var finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(finalizacaoResponse);
                                // The remote finalization id is stored as FinalizacaoRecebimentoId and id is
                                // reset to 0 so the database generates the key.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = finalizacaoResponse.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }

                        // Receipt items get the same treatment as the finalizations: the remote id
                        // goes to ItemRecebimentoId and id is reset to 0.
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                var itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        // The receipt is stored together with its finalizations and items.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    inicio = inicio + recebimentoPagina.count;
                } while (inicio < recebimentoPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region DevolucaoCupom
            try
            {
                // Coupon returns use the mapper and the standard resume-and-page loop, tagging
                // each row with the remote id and the subscriber.
                var inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                var devolucaoCupomPagina = new DevolucaoCupomResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    devolucaoCupomPagina = API_VarejoFacil.PDVTrocasDevolucaoCupon(token.accessToken, inicio).Result;

                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        var devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }

                    inicio = inicio + devolucaoCupomPagina.count;
                } while (inicio < devolucaoCupomPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);

            }
            #endregion

            #region Loja
            try
            {
                // Stores are built by hand. Their CNPJs are read back later by the sales section,
                // so this section has to run before it.
                var inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                var lojaPagina = new LojaResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    lojaPagina = API_VarejoFacil.Loja(token.accessToken, inicio).Result;

                    foreach (var item in lojaPagina.items)
                    {
                        // A fresh Loja per item, so the location list starts empty for each store.
                        var loja = new Loja();
                        // Like the other child lists, locaisDaLojaId is null-checked, so a store
                        // without it is stored with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var localDaLojaId in item.locaisDaLojaId)
                            {
                                var locaisDaLojaId = new LocaisDaLojaId();
                                // Each location id becomes one LocaisDaLojaId row whose idLoja
                                // holds the location id itself.
                                locaisDaLojaId.idLoja = localDaLojaId;
                                loja.locaisDaLojaId.Add(locaisDaLojaId);
                            }

                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The only field copied under a different name: the response's
                        // atividadeEconomica becomes atividadeEconomicaEnum.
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

                        // The store is added with its location rows and every copied field set.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    inicio = inicio + lojaPagina.count;
                } while (inicio < lojaPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Preco
            try
            {
                // Prices go through the mapper and the standard loop; only the subscriber and the
                // remote id are set by hand.
                var inicio = _precoRepositorio.PegarUltimoValor(assinante);
                var precoPagina = new PrecoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    precoPagina = API_VarejoFacil.ProdutoPreco(token.accessToken, inicio).Result;

                    foreach (var item in precoPagina.items)
                    {
                        var preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }

                    inicio = inicio + precoPagina.count;
                } while (inicio < precoPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Genero
            try
            {
                // Product genres use the same mapped pattern as prices.
                var inicio = _generoRepositorio.PegarUltimoValor(assinante);
                var generoPagina = new GeneroResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    generoPagina = API_VarejoFacil.ProdutoGenero(token.accessToken, inicio).Result;

                    foreach (var item in generoPagina.items)
                    {
                        var genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }

                    inicio = inicio + generoPagina.count;
                } while (inicio < generoPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Custo
            try
            {
                // Costs use the same mapped pattern as prices.
                var inicio = _custoRepositorio.PegarUltimoValor(assinante);
                var custoPagina = new CustoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    custoPagina = API_VarejoFacil.ProdutoCusto(token.accessToken, inicio).Result;

                    foreach (var item in custoPagina.items)
                    {
                        var custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        _custoRepositorio.Adicionar(custo);
                    }

                    inicio = inicio + custoPagina.count;
                } while (inicio < custoPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Produto
            try
            {
                // Products are built by hand, with seven optional child collections attached
                // before the single Adicionar call.
                var inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                var produtoPagina = new ProdutoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    produtoPagina = API_VarejoFacil.ProdutoProduto(token.accessToken, inicio).Result;

                    foreach (var item in produtoPagina.items)
                    {
                        // Around ninety scalar fields are copied directly, so a field added to the
                        // response type needs its own assignment here too.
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

                        // Each application id becomes its own AplicacoesIds row, and each
                        // characteristic id below becomes a CaracteristicasIds row.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var aplicacaoId in item.aplicacoesIds)
                            {
                                var aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = aplicacaoId;
                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }
                        }

                        if (item.caracteristicasIds != null)
                        {
                            foreach (var caracteristicaId in item.caracteristicasIds)
                            {
                                var caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = caracteristicaId;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }

                        if (item.componentes != null)
                        {
                            foreach (var componenteResponse in item.componentes)
                            {
                                var componentes = _mapper.Map<Componente>(componenteResponse);
                                componentes.ComponenteId = componenteResponse.id;
                                // The remote component id is kept in ComponenteId, and id is set
                                // to null. Federal tax items below do the same with
                                // ItemImpostoFederalId.
                                componentes.id = null;
                                produto.Componentes.Add(componentes);
                            }
                        }

                        // State regimes, pautas and stock entries are added exactly as mapped,
                        // with no id fields reassigned.
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var regimeEstadualProdutoResponse in item.regimesDoProduto)
                            {
                                var regimesDoProduto = _mapper.Map<RegimeEstadualProduto>(regimeEstadualProdutoResponse);
                                produto.RegimeEstadualProduto.Add(regimesDoProduto);
                            }
                        }

                        if (item.pautasDoProduto != null)
                        {
                            foreach (var pautaDoProdutoResponse in item.pautasDoProduto)
                            {
                                var pautasDoProduto = _mapper.Map<PautaDoProduto>(pautaDoProdutoResponse);
                                produto.PautaDoProduto.Add(pautasDoProduto);
                            }
                        }

                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var estoqueDoProdutoResponse in item.estoqueDoProduto)
                            {
                                var estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueDoProdutoResponse);

                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var itemImpostoFederalResponse in item.itensImpostosFederais)
                            {
                                var itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(itemImpostoFederalResponse);
                                itemImpostoFederal.ItemImpostoFederalId = itemImpostoFederalResponse.id;
                                itemImpostoFederal.id = null;
                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }

                        // The product is stored with all of its non-null child collections.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    inicio = inicio + produtoPagina.count;
                } while (inicio < produtoPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Secao
            try
            {
                // Sections resume from a stored offset like the others. After them, every stored
                // section and group is walked again to read groups and subgroups.
                var SecaoIndex = _secaoRepositorio.PegarUltimoValor(assinante);
                var secaoResponse = new SecaoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    secaoResponse = API_VarejoFacil.ProdutoSecao(token.accessToken, SecaoIndex).Result;
                    
                    foreach (var item in secaoResponse.items)
                    {
                        var secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // The remote id is stored as a string here, and it is passed back as a
                        // string when groups are requested.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        // Adicionar runs only when ValidarId accepts the id for this subscriber,
                        // so a section the repository already holds is skipped.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }

                    SecaoIndex = SecaoIndex + secaoResponse.count;

                } while (SecaoIndex < secaoResponse.total);

                // The sections come from the repository rather than from the pages just read.
                // Sections stored by earlier runs are queried for groups as well.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();
                foreach (var secao in secoes)
                {
                    // Groups always start at offset 0 for every section, so each run re-reads all
                    // groups and relies on ValidarId to skip those already stored.
                    var GrupoIndex = 0;
                    var grupoPagina = new GrupoResponse();

                    do
                    {
                        token = ApiRoutes.auth(autenticacao, usuario, senha);
                        // Groups are requested per section, using the section's remote id.
                        grupoPagina = API_VarejoFacil.Grupo(token.accessToken, secao.idVarejoFacil, GrupoIndex).Result;

                        foreach (var item in grupoPagina.items)
                        {
                            var grupo = _mapper.Map<Grupo>(item);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(item.id);
                            // The duplicate check also takes secaoId, which comes from the mapped
                            // item, so the same group id can be stored under different sections.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }

                        GrupoIndex = GrupoIndex + grupoPagina.count;

                    } while (GrupoIndex < grupoPagina.total);
                }

                // Subgroups are read for every stored group of this subscriber, not only for
                // groups added in this run.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();
                foreach (var grupo in grupos)
                {
                    // Subgroups also restart at 0 for every group, and duplicates are filtered
                    // through ValidarId.
                    var SubGrupoIndex = 0;
                    var subGrupoResponse = new SubGrupoResponse();

                    do
                    {
                        token = ApiRoutes.auth(autenticacao, usuario, senha);
                        // The subgroup request needs both the group's remote id and its section
                        // id, the latter converted to a string.
                        subGrupoResponse = API_VarejoFacil.SubGrupo(token.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), SubGrupoIndex).Result;
                        
                        foreach (var item in subGrupoResponse.items)
                        {
                            var subGrupo = _mapper.Map<SubGrupo>(item);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(item.id);

                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }
                        SubGrupoIndex = SubGrupoIndex + subGrupoResponse.count;
                    } while (SubGrupoIndex < subGrupoResponse.total);
                }
            }
            catch(Exception e)
            {
                // Sections, groups and subgroups share this single catch, so a failure at any
                // level stops the rest of the hierarchy and records one message.
                erros.Add(e.Message);
            }
            #endregion

            #region Venda
            try
            {
                // Sales are the last section and are built by hand so the store and subscriber
                // CNPJs can be added to each one.
                var inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                var vendaPagina = new VendaResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    // Sales pass 250 as the extra argument after the offset.
                    vendaPagina = API_VarejoFacil.VendaCuponFiscal(token.accessToken, inicio, 250).Result;
                    var venda = new Venda();

                    foreach (var item in vendaPagina.items)
                    {
                        venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // Looks up the store CNPJ saved by the store section. A null result
                        // converts to 0, and text that is not a plain integer makes
                        // Convert.ToInt64 throw, which ends the section.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // If ObterPorCNPJ found no subscriber, assinante is null here and this line
                        // throws for the first sale.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in item.itensVenda)
                            {
                                var itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                // Each sale item keeps its remote id in ItemVendaId and the parent
                                // sale's remote id in idVarejoFacilVenda. Its id is reset to 0.
                                itemVenda.ItemVendaId = itemVendaResponse.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }

                        // The sale is stored with its items already attached.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    inicio = inicio + vendaPagina.count;
                } while (inicio < vendaPagina.total);
            }
            catch(Exception e)
            {
                // The sale error is added last, so the messages in the list follow the order in
                // which the sections ran.
                erros.Add(e.Message);
            }
            #endregion
            // Ok is returned only when every section worked; otherwise 400 with the messages of
            // the exceptions the sections caught.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }

    }
}
