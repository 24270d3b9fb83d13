/*
 * Imports one tenant's data from a remote retail API into local repositories when the GET route is
 * called, and answers with 200 or 400. Settings entries keyed MELVORIO supply the base address,
 * user and password. The subscriber record is fetched and stored first, and everything imported
 * afterwards points at that stored subscriber instance. Each section then pages through one remote
 * collection: it starts at the offset its repository's PegarUltimoValor returns for the
 * subscriber, signs in again before every page, turns each item into an entity and passes it to
 * the repository's Adicionar. Sections run in a fixed order and keep going after one fails,
 * collecting the failure messages for the final answer.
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
        /// The whole import runs inside this one request. The action returns only after every
        /// section has run, or after the subscriber step has failed.
        /// </summary>
        [HttpGet("api/APIVarejoFacilMELVORIO")]
        public ActionResult APIVarejoFacilMELVORIO()
        {
            
            // Two clients on the same host. `clienteAutenticacao` is used only for sign-in and
            // `clienteDados` for every data call, because their base paths differ.
            var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:MELVORIO"]);
            // "v1" is joined to the configured value by plain string concatenation, so the value's
            // trailing slash decides the result: a base ending in "/" gives ".../v1", while one
            // without it glues "v1" onto its last path segment.
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:MELVORIO"] + "v1");

            // Reading a missing configuration key gives null, and that null is passed on to
            // ApiRoutes.auth as is, just like a real value.
            var usuario = _configuration["VarejoFacilUsuario:MELVORIO"];
            var senha = _configuration["VarejoFacilSenha:MELVORIO"];
            // Signs in through the authentication client with the configured user and password.
            // Every section below repeats the sign-in before each page it requests.
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            // Declared outside the try so that every section after it can read the stored
            // subscriber.
            Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // `.Result` blocks until the call finishes. Any failure here, in mapping or in the
                // repository skips straight to the catch, which ends the import with a 400.
                var resultAssinante = clienteDados.Assinante().Result;
                // After mapping, the remote id is copied into idVarejoFacil, overwriting whatever
                // the mapper set there. Most sections below repeat this
                // mapped-entity-then-remote-id pattern.
                assinante = _mapper.Map<Assinante>(resultAssinante);
                assinante.idVarejoFacil = resultAssinante.id;

                // Adicionar runs only when ValidarId returns true for this remote id and instance.
                // When it returns false the insert is skipped, but the reload by CNPJ below still
                // runs.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil,assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }
                // Reloaded by CNPJ so that `assinante` is the stored instance. Every entity below
                // points its `assinante` at this instance, and the sales section also reads
                // `assinante.cnpj` from it.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                // The import ends here with a 400 carrying the exception's message. Every section
                // below instead records its failure in `erros`, so one failing section does not
                // stop the ones after it.
                return BadRequest(e.Message);
            }

            #region Devolução
            // Returns section. Like every section after it, it has its own try, so a failure here
            // leaves `erros` with one more message and the next section still starts.
            try 
            { 
                // The repository's value for this subscriber is passed straight to the remote call
                // as its starting offset, so each run picks up from there instead of from zero.
                int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoPagina = null;
                // Paging shared by every section: fetch a page at `inicio`, add its items, add the
                // page's count to `inicio`, and repeat while `inicio` is below total. For example,
                // a start of 0 with total 120 and pages of 50, 50 and 20 moves the offset to 50,
                // 100 and 120, and the loop ends after the third request. Because it is a
                // do-while, one request is always sent, even when the start is already at or past
                // total.
                do
                {
                    // A fresh sign-in before each page. Only the accessToken from its result is
                    // sent with the data call.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, inicio).Result;
                    // Items are added one at a time. If a later item or page throws, the items
                    // already passed to Adicionar in this section are not undone by this code.
                    foreach (var item in devolucaoPagina.items)
                    {
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil =item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }
                    // The offset advances by the number of items the page reports, not by a fixed
                    // size, so a short final page still lands the offset exactly on total.
                    inicio = inicio+devolucaoPagina.count;
                } while (inicio < devolucaoPagina.total);
            }
            catch (Exception e)
            {
                // Only the exception message is kept. The stack trace and the section it came from
                // are not recorded.
                erros.Add(e.Message);
            }
            #endregion


            #region Financeiro Categoria
            try
            {
                // Financial categories resume from their own repository offset, which is
                // independent of the returns section's offset.
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse categoriaFinanceiraPagina;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Only the token and offset are passed, so the page size is not chosen here.
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, inicio).Result;
                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        // The mapper fills the entity. Only the subscriber and the remote id are
                        // set by hand.
                        CategoriaFinanceira categoriafinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        categoriafinanceira.assinante = assinante;
                        categoriafinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriafinanceira);
                    }
                    // Same advance-by-count step as the returns loop.
                    inicio = inicio + categoriaFinanceiraPagina.count;
                } while (inicio < categoriaFinanceiraPagina.total);
            }
            catch (Exception e)
            {
                // A failure here is recorded, and payments below still run.
                erros.Add(e.Message);
            }
            #endregion

            #region Pagamento
            try
            {
                // Payments resume from the payment repository's offset for this subscriber.
                int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse resultadoPDVPagamento = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Here a page size of 500 is requested explicitly. The offset still grows by
                    // the count actually returned, so with total 1230 the offsets run 0, 500, 1000
                    // and then 1230, where the loop stops.
                    resultadoPDVPagamento = clienteDados.PDVPagamento(auth.accessToken, inicio,500).Result;
                    foreach (var item in resultadoPDVPagamento.items)
                    {
                        // The payment is copied field by field instead of through the mapper. Any
                        // entity field not assigned below keeps its default value.
                        Pagamento PagamentoPDV = new Pagamento();
                        PagamentoPDV.idVarejoFacil  =item.id;
                        PagamentoPDV.assinante      = assinante;
                        PagamentoPDV.autorizadorId  = item.autorizadorId;
                        PagamentoPDV.codigoImpressora = item.codigoImpressora;
                        PagamentoPDV.contadorDocumento = item.contadorDocumento;
                        PagamentoPDV.coo            = item.coo;
                        PagamentoPDV.data           = item.data;
                        PagamentoPDV.dataHoraAberturaPagamento  = item.dataHoraAberturaPagamento;
                        PagamentoPDV.dataHoraFechamentoPagamento  = item.dataHoraFechamentoPagamento;
                        PagamentoPDV.funcionarioId = item.funcionarioId;
                        PagamentoPDV.hora = item.hora;
                        PagamentoPDV.idExterno = item.idExterno;
                        PagamentoPDV.lojaId = item.lojaId;
                        PagamentoPDV.numeroCaixa = item.numeroCaixa;
                        PagamentoPDV.numeroEquipamento = item.numeroEquipamento;
                        PagamentoPDV.sequencial = item.sequencial;
                        PagamentoPDV.sequencialOperador = item.sequencialOperador;
                        PagamentoPDV.serieEquipamento = item.serieEquipamento;
                        PagamentoPDV.valor = item.valor;

                        // Each coupon-return id in the response becomes its own DevolucaoPagamento
                        // row holding only that id. A null list or an empty list adds no rows.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devolucao = new DevolucaoPagamento();
                                devolucao.IdDevolucao = idDevolucao;
                                PagamentoPDV.devolucoesDeCupomIds.Add(devolucao);
                            }
                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacaoResponse in item.finalizacoes)
                            {
                                // The mapper copies the finalization. Its remote id is then moved
                                // into FinalizacaoPagamentoId, and the local id is set to 0.
                                FinalizacaoPagamento finalizacao = _mapper.Map<FinalizacaoPagamento>(finalizacaoResponse);
                                finalizacao.FinalizacaoPagamentoId = finalizacaoResponse.id;
                                // Setting id to 0 after mapping clears whatever value the mapper
                                // copied from the response's id.
                                finalizacao.id = 0;
                                PagamentoPDV.finalizacoes.Add(finalizacao);
                            }
                        }

                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are mapped and added with no id reassignment,
                                // unlike the finalizations above.
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                PagamentoPDV.itensPagamento.Add(itemPagamento);
                            }
                        }
                        // The payment goes to the repository together with the child lists filled
                        // above: coupon returns, finalizations and items.
                        _pagamentoRepositorio.Adicionar(PagamentoPDV);
                    }
                    inicio = inicio + resultadoPDVPagamento.count;
                } while (inicio < resultadoPDVPagamento.total);
            }
            catch (Exception e)
            {
                // A payment failure is recorded, and receipts below still run.
                erros.Add(e.Message);
            }
            #endregion

            #region Recebimento
            try
            {
                // Receipts resume from the receipt repository's offset for this subscriber.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse resultadoPDVRecebimento = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // No page size is passed, so the page length depends on the count each
                    // response reports.
                    resultadoPDVRecebimento = clienteDados.PDVRecebimento(auth.accessToken, inicio).Result;
                    foreach (var item in resultadoPDVRecebimento.items)
                    {
                        // The receipt is built by hand. The remote id goes into idVarejoFacil,
                        // while RecebimentoId is set to null explicitly.
                        Recebimento recebimento = new Recebimento();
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
                       
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacaoResponse in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacao = _mapper.Map<FinalizacaoRecebimento>(finalizacaoResponse);
                                // The remote finalization id goes into `FinalizacaoRecebimentoId`, and the
                                // local `id` is reset to zero.
                                finalizacao.FinalizacaoRecebimentoId = finalizacaoResponse.id;
                                finalizacao.id = 0;
                                recebimento.finalizacoes.Add(finalizacao);
                            }
                        }


                        // Receipt items follow the same split as the finalizations: the remote id
                        // goes into ItemRecebimentoId and the local id becomes 0. A null list adds
                        // no items.
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }
                        // The receipt is added along with its finalizations and items.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    inicio = inicio + resultadoPDVRecebimento.count;
                } while (inicio < resultadoPDVRecebimento.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Devolução Cupom
            try 
            { 
                // Coupon returns resume from their own repository offset.
                int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse resultadoDevolucaoCupom = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The whole item goes through the mapper. Only the remote id and the
                    // subscriber are set by hand below.
                    resultadoDevolucaoCupom = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, inicio).Result;

                    foreach (var item in resultadoDevolucaoCupom.items)
                    {
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }
                    // Same advance-by-count step as the other sections.
                    inicio = inicio + resultadoDevolucaoCupom.count;
                } while (inicio < resultadoDevolucaoCupom.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Loja
            try 
            { 
                // Stores resume from the store repository's offset. Stores added here have gone
                // through _lojaRepositorio.Adicionar before the sales section later calls
                // PegarCNPJ on that repository.
                int inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse resultadoLoja = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    resultadoLoja = clienteDados.Loja(auth.accessToken, inicio).Result;

                    foreach (var item in resultadoLoja.items)
                    {
                        // The store entity is created first, so its location rows can be attached
                        // before the scalar fields are copied. Each location id becomes one
                        // LocaisDaLojaId row.
                        Loja loja = new Loja();
                        // `locaisDaLojaId` is iterated only when present. A store with a null list
                        // is stored without location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var localDaLojaId in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId lojaId = new LocaisDaLojaId();
                                lojaId.idLoja = localDaLojaId;
                                loja.locaisDaLojaId.Add(lojaId);
                            }
                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The response field atividadeEconomica fills the entity field
                        // atividadeEconomicaEnum. This is one of the few fields here whose names
                        // differ.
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

                        // One Adicionar call per store, after all of its fields and location rows
                        // are set.
                        _lojaRepositorio.Adicionar(loja);
                    }
                    inicio = inicio + resultadoLoja.count;
                } while (inicio < resultadoLoja.total);
            }
            catch (Exception e)
            {

                // A store failure is recorded. Sales later read store CNPJs through PegarCNPJ, so
                // they depend on whatever stores the repository holds by then.
                erros.Add(e.Message);
            }

            #endregion


            #region Preco
            try
            {
                // Prices resume from the price repository's offset for this subscriber.
                int inicio = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse resultadoPreco = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    resultadoPreco = clienteDados.ProdutoPreco(auth.accessToken, inicio).Result;

                    foreach (var item in resultadoPreco.items)
                    {
                        // The mapper builds the price. The subscriber and the remote id are
                        // assigned after it.
                        Preco preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }
                    inicio = inicio + resultadoPreco.count;
                } while (inicio < resultadoPreco.total);
            }
            catch (Exception e)
            {
                // A price failure is recorded, and genres below still run.
                erros.Add(e.Message);
            }
            #endregion

            #region Genero
            try 
            { 
                // Genres resume from the genre repository's offset for this subscriber.
                int inicio = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse resultadoGenero = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    resultadoGenero = clienteDados.ProdutoGenero(auth.accessToken, inicio).Result;

                    foreach (var item in resultadoGenero.items)
                    {
                        // The mapper builds the genre. The remote id and the subscriber are then
                        // set by hand.
                        Genero genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }
                    inicio = inicio + resultadoGenero.count;
                } while (inicio < resultadoGenero.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Custo
            try 
            { 
                // Costs resume from the cost repository's offset for this subscriber.
                int inicio = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse resultadoCusto = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    resultadoCusto = clienteDados.ProdutoCusto(auth.accessToken, inicio).Result;

                    foreach (var item in resultadoCusto.items)
                    {
                        // The mapper builds the cost. The remote id and the subscriber are set
                        // after it.
                        Custo custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        _custoRepositorio.Adicionar(custo);
                    }
                    inicio = inicio + resultadoCusto.count;
                } while (inicio < resultadoCusto.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Produtos
            try 
            { 
                // Products resume from the product repository's offset. Each product is built by
                // hand, and its child lists are added one by one.
                int inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse resultadoProduto = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    resultadoProduto = clienteDados.ProdutoProduto(auth.accessToken, inicio).Result;

                    foreach (var item in resultadoProduto.items)
                    {
                        // The scalar fields are copied one by one from the response. The child
                        // collections are added after them.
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

                        // Each application id becomes its own AplicacoesIds row. A null list adds
                        // none.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var aplicacaoId in item.aplicacoesIds)
                            {
                                AplicacoesIds aplicacoes = new AplicacoesIds();
                                aplicacoes.aplicacoesIds = aplicacaoId;
                                produto.AplicacoesIds.Add(aplicacoes);
                            }
                        }

                        // Each characteristic id becomes its own CaracteristicasIds row. A null
                        // list adds none.
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var caracteristicaId in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicas = new CaracteristicasIds();
                                caracteristicas.caracteristicasIds = caracteristicaId;
                                produto.caracteristicasIds.Add(caracteristicas);
                            }
                        }

                        // For components, the remote id moves into ComponenteId and the local id
                        // is set to null rather than 0.
                        if (item.componentes != null)
                        {
                            foreach (var componenteResponse in item.componentes)
                            {
                                Componente componente = _mapper.Map<Componente>(componenteResponse);
                                componente.ComponenteId =componenteResponse.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }
                        }
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var regimeEstadualProdutoResponse in item.regimesDoProduto)
                            {
                                // Regimes, tariff entries and stock rows are mapped and added as
                                // they come, with no id reassignment.
                                RegimeEstadualProduto regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(regimeEstadualProdutoResponse);      
                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }

                        if (item.pautasDoProduto != null)
                        {
                            foreach (var pautaDoProdutoResponse in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaDoProduto = _mapper.Map<PautaDoProduto>(pautaDoProdutoResponse);
                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }

                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var estoqueDoProdutoResponse in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueDoProdutoResponse);
                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        // For federal tax items, the remote id is kept in ItemImpostoFederalId and
                        // the local id is set to null after mapping.
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var itemImpostoFederalResponse in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal ItemImposto = _mapper.Map<ItemImpostoFederal>(itemImpostoFederalResponse);
                                ItemImposto.ItemImpostoFederalId = itemImpostoFederalResponse.id;
                                ItemImposto.id = null;
                                produto.ItemImpostoFederal.Add(ItemImposto);
                            }
                        }


                        // The product is added with every child list filled above.
                        _produtoRepositorio.Adicionar(produto);
                    }
                    inicio = inicio + resultadoProduto.count;
                } while (inicio < resultadoProduto.total);
            }
            catch (Exception e)
            {
                // A product failure is recorded, and sections below still run.
                erros.Add(e.Message);
            }
            #endregion

            #region Seção
            try 
            { 
                // Sections resume from the section repository's offset. Groups and subgroups are
                // read inside this same try, so any failure in sections, groups or subgroups skips
                // the rest of all three.
                int inicio = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse resultadoSecao = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    resultadoSecao = clienteDados.ProdutoSecao(auth.accessToken, inicio).Result;

                    foreach (var item in resultadoSecao.items)
                    {
                        // Section ids are stored as strings via Convert.ToString. Adicionar runs
                        // only when ValidarId returns true for that id and subscriber.
                        Secao secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil,secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }
                    inicio = inicio + resultadoSecao.count;
                } while (inicio < resultadoSecao.total);

            #region Grupo
                // ObterTodos().Result loads every stored section and then filters them in memory
                // to this subscriber. This includes sections added in earlier runs, not only the
                // ones added in this request.
                var ResultadoListaSecao = _secaoRepositorio.ObterTodos().Result
                                         .Where(secao => secao.assinante == assinante).ToList();
                foreach (Secao secao in ResultadoListaSecao)
                {
                    // Groups are always read from offset 0 for each section. No repository offset
                    // is used, so every run requests every group again, and ValidarId decides
                    // which ones are added.
                    int inicioGrupo = 0;
                    GrupoResponse resultadoGrupo = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The section's stored string id is passed so the remote call returns only
                        // that section's groups.
                        resultadoGrupo = clienteDados.Grupo(auth.accessToken, secao.idVarejoFacil, inicioGrupo).Result;
                        foreach (var item in resultadoGrupo.items)
                        {
                            Grupo grupo = _mapper.Map<Grupo>(item);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(item.id);
                            // This check also takes the secaoId that the mapper set from the
                            // response. Only when ValidarId returns true is the group added.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }
                        // The offset grows by the page count, as in the other loops. The repeated
                        // assignment has the same effect as a single one.
                        inicioGrupo = inicioGrupo = inicioGrupo + resultadoGrupo.count;
                    } while (inicioGrupo < resultadoGrupo.total);
                }
            #endregion

            #region SubGrupo

                // Like the sections, every stored group of this subscriber is loaded and filtered
                // in memory, including groups added earlier in this request.
                var ResultadoListaGrupo = _grupoRepositorio.ObterTodos().Result
                                         .Where(grupo => grupo.assinante == assinante).ToList();
                foreach (Grupo grupo in ResultadoListaGrupo)
                {
                    // Subgroups also start at offset 0 for every group.
                    int inicioSubGrupo = 0;
                    SubGrupoResponse resultadoSubGrupo = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The group's string id and its secaoId, converted to a string, select the
                        // subgroup list.
                        resultadoSubGrupo = clienteDados.SubGrupo(auth.accessToken, grupo.idVarejoFacil,Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;
                        foreach (var item in resultadoSubGrupo.items)
                        {
                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(item);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(item.id);
                            // Adicionar runs only when ValidarId returns true for the subgroup id,
                            // subscriber and secaoId.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }
                        inicioSubGrupo = inicioSubGrupo + resultadoSubGrupo.count;
                    } while (inicioSubGrupo < resultadoSubGrupo.total);
                }

                #endregion
            }
            catch (Exception e)
            {
                // One message covers whichever of sections, groups or subgroups threw. The
                // remaining requests of those three are skipped.
                erros.Add(e.Message);
            }
            #endregion

            #region Venda
            try 
            { 
                // Sales resume from the sale repository's offset for this subscriber.
                int inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // A page size of 250 is requested explicitly. The offset still advances by the
                    // count actually returned.
                    vendaPagina = clienteDados.VendaCuponFiscal(auth.accessToken, inicio, 250).Result;

                    foreach (var item in vendaPagina.items)
                    {
                        Venda venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store's CNPJ is looked up per sale in the store repository and
                        // converted to long. A null value converts to 0, and text that is not a
                        // whole number makes Convert.ToInt64 throw, which ends this section.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's CNPJ, read from the stored instance, gets the same
                        // conversion to long. A value that cannot be converted throws on the first
                        // sale.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in item.itensVenda)
                            {
                                // Each sale item keeps its remote id in ItemVendaId and the parent
                                // sale's remote id in idVarejoFacilVenda, and its local id is
                                // reset to 0.
                                ItemVenda itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                itemVenda.ItemVendaId = itemVendaResponse.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }


                        // The sale is added with its items.
                        _vendaRepositorio.Adicionar(venda);


                    }
                    // Same advance-by-count step as the other sections. With total 600 and full
                    // pages of 250, the offsets run 0, 250, 500 and then 600.
                    inicio = inicio + vendaPagina.count;
                } while (inicio < vendaPagina.total);
            }
            catch (Exception e)
            {
                // A sales failure is the last message that can be added before the final result is
                // chosen.
                erros.Add(e.Message);
            }

            #endregion
            // Returns 200 when every section worked; otherwise 400 with the messages of the
            // sections that failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
