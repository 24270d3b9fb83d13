/*
 * Copies one subscriber's data from a remote retail API into local repositories through a single
 * GET endpoint. It first fetches and stores the subscriber, then runs a series of independent
 * sections, one for each kind of record (returns, financial data, payments, receipts, stores,
 * products, the section/group/subgroup tree, sales and others). Each section pages through its
 * endpoint by offset and total and links every record it stores to that subscriber. Most sections
 * start from the offset their repository reports for the subscriber, while groups and subgroups
 * start at zero and use ValidarId to decide which records to add. Order matters: groups are
 * requested for stored sections, subgroups for stored groups, and sales read store CNPJs through
 * the store repository filled by the earlier store section. Section failures are collected and
 * reported together in the response.
 */
using System;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;
using Refit;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController: Controller
    {
        /// <summary>
        /// Runs fully synchronously. Every remote call is read through .Result, so the request
        /// thread is held until every page of every section has been fetched and passed to its
        /// repository.
        /// </summary>
        [HttpGet(template: "api/APIVarejoFacilOFF_OUTLET_CE")]
        public ActionResult APIVarejoFacilOFF_OUTLET_CE()
        {
            // Token requests go to the configured host exactly as it is written.
            IAPIVarejoFacil clienteAutenticacao = RestService.For<IAPIVarejoFacil>(hostUrl: _configuration["VarejoFacil:OFF_OUTLET_CE"]);
            // Data requests use the same host with "v1" appended by plain string concatenation.
            // The configured value therefore needs a trailing slash for v1 to become its own path
            // segment: "base/" gives "base/v1", but "base" gives "basev1".
            IAPIVarejoFacil clienteDados = RestService.For<IAPIVarejoFacil>(hostUrl: _configuration["VarejoFacil:OFF_OUTLET_CE"] + "v1");
            // The user name and password are read once here and reused for every token request
            // below.
            var usuario = _configuration["VarejoFacilUsuario:OFF_OUTLET_CE"];
            var senha = _configuration["VarejoFacilSenha:OFF_OUTLET_CE"];
            // This token is obtained before any data call. Each paging loop below requests a fresh
            // token before each page and overwrites this variable.
            APICalsarex.Contratos.V1.VarejoFacilResponses.AuthResponse auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
            // Stays null until the subscriber block assigns it. Every later section attaches this
            // instance to the records it stores and passes it to PegarUltimoValor and ValidarId.
            Assinante assinanteSalva = null;

            // Every section has its own try block, so an exception ends only the section it
            // happens in and the next section still runs; a subscriber failure answers 400.
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // This is the only data call made without a token. Reading .Result blocks the
                // thread and wraps any failure in an AggregateException, so the message caught
                // below is the wrapper's message.
                var responseAssinante = clienteDados.Assinante().Result; 

                // The mapper builds the entity, and the remote id is then copied into
                // idVarejoFacil explicitly.
                assinanteSalva = _mapper.Map<Assinante>(responseAssinante);
                assinanteSalva.idVarejoFacil = responseAssinante.id;

                // The subscriber is added only when ValidarId returns true for this remote id.
                // Otherwise nothing is written here, and the reload below picks up the stored row.
                if(_assinanteRepositorio.ValidarId(assinanteSalva.idVarejoFacil, assinanteSalva)){
                    _assinanteRepositorio.Adicionar(assinanteSalva);
                }
                // The subscriber is reloaded by CNPJ so every later record points at the stored
                // entity, whether it was just added or already existed. If this block throws, the
                // endpoint answers 400 and no later section runs.
                assinanteSalva = _assinanteRepositorio.ObterPorCNPJ(assinanteSalva.cnpj);
            }
            catch(Exception e){
                // Only this section returns immediately, because every later section needs the
                // stored subscriber.
                return BadRequest(e.Message);
            }

            try
            {
                // The starting offset comes from the repository for this subscriber, so a new run
                // asks for pages after the records already counted instead of from zero.
                int contadorOffSetDevolucao = this._devolucaoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.DevolucaoResponse devolucaoPagina = null;

                // Each section pages the same way: request the page at the offset, store every
                // item, advance by the reported count, and repeat while the offset is below total.
                // For example, with stored offset 0, pages of 100 and a total of 250, requests go
                // out at 0, 100 and 200, and the loop stops at 300. The do-while always makes at
                // least one request, even when the offset already equals total.
                do{
                        // A new token is requested before every page rather than reused across
                        // pages.
                        auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // No page size is passed here, so the endpoint's default applies. Payments
                        // and sales pass explicit sizes.
                        devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, contadorOffSetDevolucao).Result;

                        // No ValidarId check runs for these items, so only the starting offset
                        // keeps already stored records from being requested and added again.
                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemDevolucao item in devolucaoPagina.items)
                        {
                            Devolucao devolucao = _mapper.Map<Devolucao>(item);

                            // The remote id is kept separately in idVarejoFacil next to the local
                            // record.
                            devolucao.idVarejoFacil = item.id;
                            devolucao.assinante = assinanteSalva;

                            _devolucaoRepositorio.Adicionar(devolucao);
                        }
                    
                    // The offset grows by the count the page reports, not by a fixed page size, so
                    // a short last page still ends the loop once the offset reaches total.
                    contadorOffSetDevolucao += devolucaoPagina.count;
                }
                while (contadorOffSetDevolucao < devolucaoPagina.total);
            }
            catch(Exception e){
                // Only the message is kept. The remaining pages of this section are skipped, and
                // the next section still runs.
                erros.Add(e.Message);
            }

            try
            {
                // Financial categories use the same resume-and-page pattern, with their own
                // repository offset and endpoint.
                int contadorOffSetFinanceiroCategoria = this._categoriaFinanceiraRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;

                do{
                        auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, contadorOffSetFinanceiroCategoria).Result;

                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemFinanceiro item in categoriaFinanceiraPagina.items)
                        {
                            CategoriaFinanceira categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                            categoriaFinanceira.assinante = assinanteSalva;
                            categoriaFinanceira.idVarejoFacil = item.id;

                            _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                        }
                    
                    contadorOffSetFinanceiroCategoria += categoriaFinanceiraPagina.count;
                }
                while (contadorOffSetFinanceiroCategoria < categoriaFinanceiraPagina.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            try{
                // Payments resume from the offset the payment repository reports for this
                // subscriber.
                int contadorOffSetPagamento = this._pagamentoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.PDVPagamentoResponse pagamentoPagina = null;

                do{
                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Payments are requested 500 at a time. Starting at 1000 with a total of 1700,
                    // the pages report counts of 500 and 200, the offset goes 1000, 1500, 1700,
                    // and the loop ends after two requests.
                    pagamentoPagina = clienteDados.PDVPagamento(auth.accessToken, contadorOffSetPagamento, 500).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.PagamentoItemResponse item in pagamentoPagina.items)
                    {
                        // Payments are copied field by field instead of through the mapper. The
                        // child lists filled below must already exist on a new Pagamento, because
                        // Add is called on them directly.
                        Pagamento pagamento = new Pagamento();

                        pagamento.idVarejoFacil = item.id;
                        pagamento.assinante = assinanteSalva;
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

                        // Each plain integer id becomes its own DevolucaoPagamento row under the
                        // payment. A null list adds no rows.
                        if(item.devolucoesDeCupomIds != null)
                            foreach(int idDevolucao in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();

                                devolucaoPagamento.IdDevolucao = idDevolucao;

                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }

                        if(item.finalizacoes != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.FinalizacaoPagamentoResponse finalizacao in item.finalizacoes)
                            {
                                // Each finalization is mapped by the mapper and then gets its ids
                                // adjusted before it is attached.
                                FinalizacaoPagamento finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacao);

                                // The remote id is kept in FinalizacaoPagamentoId and the local id
                                // is cleared to 0, so the id copied by the mapper is not kept as
                                // this row's own key.
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacao.id;
                                finalizacaoPagamento.id = 0;

                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }

                        if(item.itensPagamento != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.ItemPagamentoResponse itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are attached exactly as the mapper produces them,
                                // with no id moved or reset.
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);

                                pagamento.itensPagamento.Add(itemPagamento);
                            }

                        // The payment is added with all its child rows already attached, in one
                        // Adicionar call.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
    
                    contadorOffSetPagamento += pagamentoPagina.count;
                }
                while(contadorOffSetPagamento < pagamentoPagina.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Receipts resume from the receipt repository's offset and use the endpoint's
                // default page size.
                int inicio = this._recebimentoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.PDVRecebimentoResponse respostaRecebimento = null;

                do
                {
                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    respostaRecebimento = clienteDados.PDVRecebimento(auth.accessToken, inicio).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.RecebimentoItem item in respostaRecebimento.items)
                    {
                        // Like payments, receipts are copied field by field, and their child lists
                        // must exist on a new Recebimento.
                        Recebimento recebimento = new Recebimento();
                        
                        recebimento.assinante = assinanteSalva;
                        // RecebimentoId is set to null explicitly before the remote id is stored
                        // in idVarejoFacil.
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
                            foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.FinalizacaoRecebimentoResponse finalizacao in item.finalizacoes)
                            {
                                // Each finalization is mapped first; its ids are adjusted after
                                // this line.
                                FinalizacaoRecebimento finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(finalizacao);

                                // The remote id goes into FinalizacaoRecebimentoId and the local key is
                                // reset to 0, so the row is inserted as new.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = finalizacao.id;
                                finalizacaoRecebimento.id = 0;

                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }

                        if(item.itensRecebimento != null)
                            foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemRecebimentoResponse itemRecebimentoResponse in item.itensRecebimento)
                            {
                                // Receipt items follow the same rule as finalizations: the remote
                                // id moves to ItemRecebimentoId and the local id is set to 0.
                                ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);

                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;

                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }

                        // One Adicionar call stores the receipt with its finalizations and items
                        // attached.
                        _recebimentoRepositorio.Adicionar(recebimento);

                    }

                    inicio += respostaRecebimento.count;
                } while (inicio < respostaRecebimento.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            try
            {
                // Coupon returns follow the mapped-item paging pattern, with their own offset and
                // endpoint.
                int contadorOffSetDevolucaoCupom = this._devolucaoCupomRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.DevolucaoCupomResponse devolucaoCupomPagina = null;

                do{
                        auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, contadorOffSetDevolucaoCupom).Result;

                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemDevolucaoCupom item in devolucaoCupomPagina.items)
                        {
                            DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);

                            devolucaoCupom.idVarejoFacil = item.id;
                            devolucaoCupom.assinante = assinanteSalva;

                            _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                        }
                    
                    contadorOffSetDevolucaoCupom += devolucaoCupomPagina.count;
                }
                while (contadorOffSetDevolucaoCupom < devolucaoCupomPagina.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            try
            {
                // Stores resume from the store repository's offset for this subscriber.
                int inicio = this._lojaRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.LojaResponse respostaLoja = null;

                do
                {
                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    respostaLoja = clienteDados.Loja(auth.accessToken, inicio).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemLoja item in respostaLoja.items)
                    {
                        // Stores are built by hand, and their location list is filled before the
                        // scalar fields are copied.
                        Loja loja = new Loja();

                        // This loop reads locaisDaLojaId only when it is not null, so a store
                        // without that list is stored with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (int idLocal in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId local = new LocaisDaLojaId();

                                // Each integer from locaisDaLojaId is stored in the idLoja field
                                // of a new LocaisDaLojaId row.
                                local.idLoja = idLocal;

                                loja.locaisDaLojaId.Add(local);
                            }
                        
                        loja.assinante = assinanteSalva;

                        // Every field after this one is copied one to one from the response.
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // This is the one field whose name differs: atividadeEconomica from the
                        // response goes into atividadeEconomicaEnum.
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


                        // The sales section reads stored stores through PegarCNPJ, so the stores
                        // added here must be stored before sales run.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    inicio = inicio + respostaLoja.count;
                } while (inicio < respostaLoja.total);
            }
            catch (Exception e ){
                erros.Add(e.Message);
            }

            try
            {
                // Prices, and then genres and costs, use the mapped-item paging pattern with their
                // own repository offsets.
                int inicio = this._precoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.PrecoResponse respostaPreco = null;

                do{
                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    respostaPreco = clienteDados.ProdutoPreco(auth.accessToken, inicio).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemPreco item in respostaPreco.items)
                    {
                        // The mapper copies the price fields, and the subscriber and remote id are
                        // set afterwards.
                        Preco preco = _mapper.Map<Preco>(item);

                        preco.assinante = assinanteSalva;
                        preco.idVarejoFacil = item.id;

                        _precoRepositorio.Adicionar(preco);
                    }

                    inicio = inicio + respostaPreco.count;

                } while (inicio < respostaPreco.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            try{
                // Genres resume from the genre repository's offset.
                int inicio = this._generoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.GeneroResponse respostaGenero  = null;

                do
                {
                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    respostaGenero = clienteDados.ProdutoGenero(auth.accessToken, inicio).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemGenero item in respostaGenero.items)
                    {
                        Genero genero = _mapper.Map<Genero>(item);

                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinanteSalva;

                        _generoRepositorio.Adicionar(genero);
                    }

                    inicio = inicio + respostaGenero.count;
                } while (inicio < respostaGenero.total);

            }
            catch (Exception e){
                erros.Add(e.Message);
            }

            try{                
                // Costs resume from the cost repository's offset.
                int inicio = this._custoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.CustoResponse respostaCusto = null;

                do
                {
                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    respostaCusto = clienteDados.ProdutoCusto(auth.accessToken, inicio).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemCusto item in respostaCusto.items)
                    {
                        Custo custo = _mapper.Map<Custo>(item);

                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinanteSalva;

                        _custoRepositorio.Adicionar(custo);
                    }

                    inicio = inicio + respostaCusto.count;
                } while (inicio < respostaCusto.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            try
            {
                // Products resume from the product repository's offset and are built field by
                // field.
                int inicio = this._produtoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.ProdutoResponse respostaProduto = null;

                do{

                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    respostaProduto = clienteDados.ProdutoProduto(auth.accessToken, inicio).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemProduto item in respostaProduto.items)
                    {
                        // The product's child lists are filled below with Add, so a new Produto
                        // must already hold them.
                        Produto produto = new Produto();

                        produto.assinante = assinanteSalva;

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

                        // Application ids and characteristic ids arrive as plain integers, and
                        // each is wrapped in its own row.
                        if(item.aplicacoesIds != null)
                            foreach(int aplicacaoId in item.aplicacoesIds)
                            {
                                AplicacoesIds aplicacoesIds = new AplicacoesIds();

                                aplicacoesIds.aplicacoesIds = aplicacaoId;

                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }

                        if(item.caracteristicasIds != null)
                            foreach(int caracteristicaId in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds = new CaracteristicasIds();

                                caracteristicasIds.caracteristicasIds = caracteristicaId;

                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }

                        // Components are mapped, then get the same id treatment as federal tax
                        // items further below.
                        if(item.componentes != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.ComponenteProdutoResponse componenteResponse in item.componentes)
                            {
                                Componente componente = _mapper.Map<Componente>(componenteResponse);

                                // The remote id goes to ComponenteId. The local id is set to null
                                // here, not 0, because this key takes null.
                                componente.ComponenteId = componenteResponse.id;
                                componente.id = null;

                                produto.Componentes.Add(componente);
                            }
                    
                        if(item.regimesDoProduto != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.RegimeEstadualProdutoResponse regimeResponse in item.regimesDoProduto)
                            {
                                // Regimes, pautas and stock rows are attached exactly as the
                                // mapper produces them, with no id changes.
                                RegimeEstadualProduto regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(regimeResponse);

                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }

                        if(item.pautasDoProduto != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.PautaDoProdutoResponse pautaResponse in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaDoProduto = _mapper.Map<PautaDoProduto>(pautaResponse);

                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                    
                        if(item.estoqueDoProduto != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.EstoqueDoProdutoResponse estoqueResponse in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueResponse);

                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }

                        if(item.itensImpostosFederais != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.ItemImpostoFederalResponse impostoResponse in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(impostoResponse);

                                // The remote id is kept in ItemImpostoFederalId and the local id
                                // is cleared to null.
                                itemImpostoFederal.ItemImpostoFederalId = impostoResponse.id;
                                itemImpostoFederal.id = null;

                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }

                        // One Adicionar call per product stores it with all its collected child
                        // rows.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    inicio = inicio + respostaProduto.count;
                }while (inicio < respostaProduto.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            try
            { 
                // Sections resume from the repository offset, but unlike most sections each one is
                // added only when ValidarId returns true.
                int inicio = this._secaoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.SecaoResponse respostaSecao = null;

                do{
                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    respostaSecao = clienteDados.ProdutoSecao(auth.accessToken, inicio).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemSecao item in respostaSecao.items)
                    {
                        Secao secao = _mapper.Map<Secao>(item);
                        
                        
                        secao.assinante = assinanteSalva;
                        // The remote id is stored as text because the group request and ValidarId
                        // take it as a string.
                        secao.idVarejoFacil = Convert.ToString(item.id);

                        if(_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante)){
                            _secaoRepositorio.Adicionar(secao);
                        }                     
                    }
                    
                        inicio = inicio + respostaSecao.count;
                }while (inicio < respostaSecao.total);


                // All stored sections of this subscriber are reloaded, including those from
                // earlier runs, so groups are requested for every known section and not only for
                // the new ones.
                List<Secao> secoes = _secaoRepositorio.ObterTodos().Result.Where(secaoSalva => secaoSalva.assinante == assinanteSalva).ToList();
                
                foreach (Secao secao in secoes)
                {
                    // The group offset restarts at 0 for every section on every run, so all groups
                    // are requested again, and ValidarId decides which ones get added.
                    int inicioGrupo = 0;
                    APICalsarex.Contratos.V1.VarejoFacilResponses.GrupoResponse respostaGrupo = null;

                    do{
                        auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Groups are requested per section, using that section's stored string id.
                        respostaGrupo = clienteDados.Grupo(auth.accessToken, secao.idVarejoFacil, inicioGrupo).Result;

                        
                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemGrupo item in respostaGrupo.items)
                        {
                            Grupo grupo = _mapper.Map<Grupo>(item);
                            
                            grupo.assinante = assinanteSalva;
                            grupo.idVarejoFacil = Convert.ToString(item.id);

                            // The group check also receives secaoId, so the same remote group id
                            // can be judged separately under different sections.
                            if(_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId)){
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }

                        
                            inicioGrupo = inicioGrupo + respostaGrupo.count;
                        }while (inicioGrupo < respostaGrupo.total);
                }
                
                // Groups are reloaded from storage after the section loop, so subgroups are
                // requested for every stored group of the subscriber.
                List<Grupo> grupos = _grupoRepositorio.ObterTodos().Result.Where(grupoSalvo => grupoSalvo.assinante == assinanteSalva).ToList();

                foreach (Grupo grupo in grupos)
                {
                    // Like groups, subgroups restart at offset 0 for each group.
                    int inicioSubGrupo = 0;
                    APICalsarex.Contratos.V1.VarejoFacilResponses.SubGrupoResponse respostaSubGrupo = null;

                    do{
                        auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                        // The subgroup request needs both the group's remote id and its section
                        // id, which is converted from secaoId to text.
                        respostaSubGrupo = clienteDados.SubGrupo(auth.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;

                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemSubGrupo item in respostaSubGrupo.items)
                        {
                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(item);

                            subGrupo.assinante = assinanteSalva;
                            subGrupo.idVarejoFacil = Convert.ToString(item.id);

                            // A subgroup is added only when ValidarId returns true for its id,
                            // subscriber and section.
                            if(_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId)){
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }

                        inicioSubGrupo = inicioSubGrupo + respostaSubGrupo.count;
                    }while(inicioSubGrupo < respostaSubGrupo.total);
                }
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Sales resume from the sale repository's offset for this subscriber.
                int inicio = this._vendaRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.VendaResponse respostaVenda = null;

                do{
                    auth = Helpers.ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Sales are requested 250 at a time.
                    respostaVenda = clienteDados.VendaCuponFiscal(auth.accessToken, inicio, 250).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.VendaItem item in respostaVenda.items)
                    {
                        Venda venda = new Venda();

                        venda.assinante = assinanteSalva;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store's CNPJ is looked up by lojaId for this subscriber. A null
                        // result converts to 0, while text that is not a plain integer makes
                        // Convert.ToInt64 throw, which ends the sales section.
                        venda.lojaCNPJ = Convert.ToInt64(this._lojaRepositorio.PegarCNPJ(item.lojaId, assinanteSalva));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // This reads the subscriber's CNPJ and throws when assinanteSalva is null,
                        // so a subscriber that ObterPorCNPJ did not find stops every sale.
                        venda.assinanteCNPJ = Convert.ToInt64(assinanteSalva.cnpj);
                        venda.assinante = assinanteSalva;

                        if(item.itensVenda != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.ItemVendaResponse itemVendaResponse in item.itensVenda)
                            {
                                ItemVenda itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);

                                // Each sale item keeps its remote id in ItemVendaId and the parent
                                // sale's remote id in idVarejoFacilVenda. Its local id is reset to
                                // 0.
                                itemVenda.ItemVendaId = itemVendaResponse.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;

                                venda.itensVenda.Add(itemVenda);
                            }
                        

                        // The sale is added together with its items in one Adicionar call.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    inicio = inicio + respostaVenda.count;
                } while (inicio < respostaVenda.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            // Ok is returned only when no section failed; otherwise 400 with the messages of the
            // exceptions caught above.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
