using System;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;
using Refit;
using AutoMapper;
using APICalsarex.Repositorio;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilRequests;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Dominio.Contratos;
using System.Net.Http;
using System.Net.Http.Headers;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController: Controller
    {
        [HttpGet(template: "api/APIVarejoFacilOFF_OUTLET_CE")]
        public ActionResult APIVarejoFacilOFF_OUTLET_CE()
        {
            // The data client's base includes the version segment and the auth client's does not,
            // so each route is resolved against a different root.
            IAPIVarejoFacil varejoFacilUrl = RestService.For<IAPIVarejoFacil>(hostUrl: _configuration["VarejoFacil:OFF_OUTLET_CE"]);
            IAPIVarejoFacil varejoFacilUrlApi = RestService.For<IAPIVarejoFacil>(hostUrl: _configuration["VarejoFacil:OFF_OUTLET_CE"] + "v1");
            // This token is replaced before every page request below; each later call takes a new
            // token right before it is used.
            var usuario = _configuration["VarejoFacilUsuario:OFF_OUTLET_CE"];
            var senha = _configuration["VarejoFacilSenha:OFF_OUTLET_CE"];
            APICalsarex.Contratos.V1.VarejoFacilResponses.AuthResponse auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
            APICalsarex.Dominio.Entidades.VarejoFacil.Assinante assinanteSalva = null;

            // Every section has its own try block, so an exception ends only the section it
            // happens in and the next section still runs; a subscriber failure answers 400.
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // .Result blocks this request thread until the call finishes. A failed call
                // surfaces here as an exception and skips the subscriber block.
                var responseAssinante = varejoFacilUrlApi.Assinante().Result; 

                assinanteSalva = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Assinante>(responseAssinante);
                assinanteSalva.idVarejoFacil = responseAssinante.id;

                // The subscriber is added only when ValidarId accepts its remote id, so repeated
                // runs do not create a second copy.
                if(_assinanteRepositorio.ValidarId(assinanteSalva.idVarejoFacil, assinanteSalva)){
                    _assinanteRepositorio.Adicionar(assinanteSalva);
                }
                // The subscriber is reloaded by CNPJ so every later record points at the stored
                // entity, whether it was just added or already existed. If this block throws, the
                // endpoint answers 400 and no later section runs.
                assinanteSalva = _assinanteRepositorio.ObterPorCNPJ(assinanteSalva.cnpj);
            }
            catch(Exception e){
                return BadRequest(e.Message);
            }

            // This pagination pattern repeats in every section below. The offset starts at
            // PegarUltimoValor for this subscriber, grows by the count of each page, and stops
            // once it reaches total. For example, a start of 0 with pages of 500 and a total of
            // 1200 gives offsets 0, 500 and 1000, which is three requests. The loop needs count to
            // be positive while the offset is below total, or it asks for the same offset again.
            try
            {
                int contadorOffSetDevolucao = this._devolucaoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.DevolucaoResponse responseAssinatura = null;

                // A do-while always sends at least one request, even when the stored offset
                // already equals total. That request returns the remaining page, which may be
                // empty.
                do{
                        // A new token is taken for every page, so a long paging run never reuses
                        // an old one.
                        auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                        responseAssinatura = varejoFacilUrlApi.FinanceiroMotivoDevolucao(auth.accessToken, contadorOffSetDevolucao).Result;

                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemDevolucao i in responseAssinatura.items)
                        {
                            APICalsarex.Dominio.Entidades.VarejoFacil.Devolucao item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Devolucao>(i);

                            // The remote id is stored apart from the mapped fields, so the local
                            // key and the remote key stay separate.
                            item.idVarejoFacil = i.id;
                            item.assinante = assinanteSalva;

                            _devolucaoRepositorio.Adicionar(item);
                        }
                    
                    // The count reported by the server drives the offset, not items.Count, so both
                    // must agree for paging to stay aligned.
                    contadorOffSetDevolucao += responseAssinatura.count;
                }
                while (contadorOffSetDevolucao < responseAssinatura.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            try
            {
                int contadorOffSetFinanceiroCategoria = this._categoriaFinanceiraRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.FinanceiroCategoriaResponse responseAssinatura = null;

                do{
                        auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                        responseAssinatura = varejoFacilUrlApi.FinanceiroCategoria(auth.accessToken, contadorOffSetFinanceiroCategoria).Result;

                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemFinanceiro i in responseAssinatura.items)
                        {
                            APICalsarex.Dominio.Entidades.VarejoFacil.CategoriaFinanceira item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.CategoriaFinanceira>(i);
                            item.assinante = assinanteSalva;
                            item.idVarejoFacil = i.id;

                            _categoriaFinanceiraRepositorio.Adicionar(item);
                        }
                    
                    contadorOffSetFinanceiroCategoria += responseAssinatura.count;
                }
                while (contadorOffSetFinanceiroCategoria < responseAssinatura.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            // Payments are mapped field by field. Their nested lists are rebuilt as new local
            // child rows.
            try{
                int contadorOffSetPagamento = this._pagamentoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.PDVPagamentoResponse responseAssinatura = null;

                do{
                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    // Payments ask for pages of 500. Most other sections use the client's default
                    // page size.
                    responseAssinatura = varejoFacilUrlApi.PDVPagamento(auth.accessToken, contadorOffSetPagamento, 500).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.PagamentoItemResponse i in responseAssinatura.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Pagamento item = new Dominio.Entidades.VarejoFacil.Pagamento();

                        item.idVarejoFacil = i.id;
                        item.assinante = assinanteSalva;
                        item.autorizadorId = i.autorizadorId;
                        item.codigoImpressora = i.codigoImpressora;
                        item.contadorDocumento = i.contadorDocumento;
                        item.coo = i.coo;
                        item.data = i.data;
                        item.dataHoraAberturaPagamento = i.dataHoraAberturaPagamento;
                        item.dataHoraFechamentoPagamento = i.dataHoraFechamentoPagamento;
                        item.funcionarioId = i.funcionarioId;
                        item.hora = i.hora;
                        item.idExterno = i.idExterno;
                        item.lojaId = i.lojaId;
                        item.numeroCaixa = i.numeroCaixa;
                        item.numeroEquipamento = i.numeroEquipamento;
                        item.sequencial = i.sequencial;
                        item.sequencialOperador = i.sequencialOperador;
                        item.serieEquipamento = i.serieEquipamento;
                        item.valor = i.valor;

                        // Each nested list may be null in the response, and each one is checked
                        // before it is read.
                        if(i.devolucoesDeCupomIds != null)
                            foreach(int x in i.devolucoesDeCupomIds)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();

                                devolucaoPagamento.IdDevolucao = x;

                                item.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }

                        if(i.finalizacoes != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.FinalizacaoPagamentoResponse x in i.finalizacoes)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.FinalizacaoPagamento finalizacaoPagamento = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.FinalizacaoPagamento>(x);

                                // The remote id is kept in FinalizacaoPagamentoId and id is reset
                                // to 0, so Entity Framework treats the row as new and generates
                                // the key. A remote id left in the key could collide with existing
                                // rows.
                                finalizacaoPagamento.FinalizacaoPagamentoId = x.id;
                                finalizacaoPagamento.id = 0;

                                item.finalizacoes.Add(finalizacaoPagamento);
                            }

                        if(i.itensPagamento != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.ItemPagamentoResponse x in i.itensPagamento)
                            {
                                // These items are mapped without resetting id, so any key they
                                // carry comes from the mapping.
                                APICalsarex.Dominio.Entidades.VarejoFacil.ItemPagamento itemPagamento = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemPagamento>(x);

                                item.itensPagamento.Add(itemPagamento);
                            }

                        _pagamentoRepositorio.Adicionar(item);
                    }
    
                    contadorOffSetPagamento += responseAssinatura.count;
                }
                while(contadorOffSetPagamento < responseAssinatura.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            // Receipts follow the payment pattern. RecebimentoId is set to null here.
            try
            {
                int limite = this._recebimentoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.PDVRecebimentoResponse respostaRecebimento = null;

                do
                {
                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    respostaRecebimento = varejoFacilUrlApi.PDVRecebimento(auth.accessToken, limite).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.RecebimentoItem i in respostaRecebimento.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Recebimento item = new Dominio.Entidades.VarejoFacil.Recebimento();
                        
                        item.assinante = assinanteSalva;
                        item.RecebimentoId = null;
                        item.idVarejoFacil = i.id;
                        item.idExterno = i.idExterno;
                        item.sequencial = i.sequencial;
                        item.numeroCaixa = i.numeroCaixa;
                        item.data = i.data;
                        item.lojaId = i.lojaId;
                        item.dataHoraAberturaRecebimento = i.dataHoraAberturaRecebimento;
                        item.dataHoraFechamentoRecebimento = i.dataHoraFechamentoRecebimento;
                        item.funcionarioId = i.funcionarioId;
                        item.autorizadorId = i.autorizadorId;
                        item.codigoImpressora = i.codigoImpressora;
                        item.contadorDocumento = i.contadorDocumento;
                        item.coo = i.coo;
                        item.numeroEquipamento = i.numeroEquipamento;
                        item.sequencialOperador = i.sequencialOperador;
                        item.serieEquipamento = i.serieEquipamento;
                        item.valor = i.valor;

                        if(i.finalizacoes != null)
                            foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.FinalizacaoRecebimentoResponse x in i.finalizacoes)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.FinalizacaoRecebimento finalizacaoRecebimento = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.FinalizacaoRecebimento>(x);

                                // The remote id goes into FinalizacaoRecebimentoId and the local key is
                                // reset to 0, so the row is inserted as new.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = x.id;
                                finalizacaoRecebimento.id = 0;

                                item.finalizacoes.Add(finalizacaoRecebimento);
                            }

                        if(i.itensRecebimento != null)
                            foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemRecebimentoResponse x in i.itensRecebimento)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.ItemRecebimento itemRecebimento = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemRecebimento>(x);

                                // The remote id is kept in ItemRecebimentoId and id is reset to 0,
                                // so the row is inserted as new.
                                itemRecebimento.ItemRecebimentoId = x.id;
                                itemRecebimento.id = 0;

                                item.itensRecebimento.Add(itemRecebimento);
                            }

                        _recebimentoRepositorio.Adicionar(item);

                    }

                    limite += respostaRecebimento.count;
                } while (limite < respostaRecebimento.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            try
            {
                int contadorOffSetDevolucaoCupom = this._devolucaoCupomRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.DevolucaoCupomResponse responseAssinatura = null;

                do{
                        auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                        responseAssinatura = varejoFacilUrlApi.PDVTrocasDevolucaoCupon(auth.accessToken, contadorOffSetDevolucaoCupom).Result;

                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemDevolucaoCupom i in responseAssinatura.items)
                        {
                            APICalsarex.Dominio.Entidades.VarejoFacil.DevolucaoCupom item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.DevolucaoCupom>(i);

                            item.idVarejoFacil = i.id;
                            item.assinante = assinanteSalva;

                            _devolucaoCupomRepositorio.Adicionar(item);
                        }
                    
                    contadorOffSetDevolucaoCupom += responseAssinatura.count;
                }
                while (contadorOffSetDevolucaoCupom < responseAssinatura.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            // Stores must be saved before the sales section, because each sale looks up its
            // store's CNPJ from the local store rows.
            try
            {
                int limite = this._lojaRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.LojaResponse respostaLoja = null;

                do
                {
                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    respostaLoja = varejoFacilUrlApi.Loja(auth.accessToken, limite).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemLoja i in respostaLoja.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Loja item = new Dominio.Entidades.VarejoFacil.Loja();

                        // This loop reads locaisDaLojaId only when it is not null, so a store
                        // without that list is stored with no location rows.
                        if (i.locaisDaLojaId != null)
                            foreach (int x in i.locaisDaLojaId)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.LocaisDaLojaId local = new Dominio.Entidades.VarejoFacil.LocaisDaLojaId();

                                local.idLoja = x;

                                item.locaisDaLojaId.Add(local);
                            }
                        
                        // Every store field is copied explicitly. A field added to ItemLoja is not
                        // stored until a matching line is added here.
                        item.assinante = assinanteSalva;

                        item.idVarejoFacil = i.id;
                        item.agenteValidacao = i.agenteValidacao;
                        item.aliquotaTotal = i.aliquotaTotal;
                        item.atividadeEconomicaEnum = i.atividadeEconomica;
                        item.ativo = i.ativo;
                        item.bairro = i.bairro;
                        item.categoriaFinanceiraDeAcrescimosEmComprasId = i.categoriaFinanceiraDeAcrescimosEmComprasId;
                        item.categoriaFinanceiraDeAcrescimosEmVendasId = i.categoriaFinanceiraDeAcrescimosEmVendasId;
                        item.categoriaFinanceiraDeDescontosConcedidosId = i.categoriaFinanceiraDeDescontosConcedidosId;
                        item.categoriaFinanceiraDeEstornosDePagamentoId = i.categoriaFinanceiraDeEstornosDePagamentoId;
                        item.categoriaFinanceiraDeEstornosDeRecebimentoId = i.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        item.categoriaFinanceiraDeJurosPagosId = i.categoriaFinanceiraDeJurosPagosId;
                        item.categoriaFinanceiraDeJurosRecebidosId = i.categoriaFinanceiraDeJurosRecebidosId;
                        item.categoriaFinanceiraDeMultasPagasId = i.categoriaFinanceiraDeMultasPagasId;
                        item.categoriaFinanceiraDeMultasRecebidasId = i.categoriaFinanceiraDeMultasRecebidasId;
                        item.categoriaFinanceiraDePagamentosId = i.categoriaFinanceiraDePagamentosId;
                        item.categoriaFinanceiraDeQuebraId = i.categoriaFinanceiraDeQuebraId;
                        item.categoriaFinanceiraDeRecebimentosId = i.categoriaFinanceiraDeRecebimentosId;
                        item.categoriaFinanceiraDeSobraId = i.categoriaFinanceiraDeSobraId;
                        item.cei = i.cei;
                        item.cep = i.cep;
                        item.chaveDoServer = i.chaveDoServer;
                        item.codigoIbge = i.codigoIbge;
                        item.codigoPais = i.codigoPais;
                        item.codReceitaCOFINS = i.codReceitaCOFINS;
                        item.codReceitaICMS = i.codReceitaICMS;
                        item.codReceitaICMSST = i.codReceitaICMSST;
                        item.codReceitaPIS = i.codReceitaPIS;
                        item.codRecolherICMSST = i.codRecolherICMSST;
                        item.cofins = i.cofins;
                        item.complemento = i.complemento;
                        item.comunicadorDeMensagensInstantaneas = i.comunicadorDeMensagensInstantaneas;
                        item.conciliadora = i.conciliadora;
                        item.contaDeEmailId = i.contaDeEmailId;
                        item.controlaCartao = i.controlaCartao;
                        item.controlaValidade = i.controlaValidade;
                        item.cpp = i.cpp;
                        item.crt = i.crt;
                        item.csll = i.csll;
                        item.descricaoMunicipio = i.descricaoMunicipio;
                        item.ecommerce = i.ecommerce;
                        item.email = i.email;
                        item.entradaDeNotaPorAtendimentoDePedido = i.entradaDeNotaPorAtendimentoDePedido;
                        item.entradaDeNotaPorConferenciaDeMercadoria = i.entradaDeNotaPorConferenciaDeMercadoria;
                        item.entradaDeNotaPorRecepcao = i.entradaDeNotaPorRecepcao;
                        item.especializacaoSimplesNacional = i.especializacaoSimplesNacional;
                        item.faixaFinal = i.faixaFinal;
                        item.faixaInicial = i.faixaInicial;
                        item.fantasia = i.fantasia;
                        item.faturamedoInicial = i.faturamedoInicial;
                        item.fax = i.fax;
                        item.hashMd5DoSysPDV = i.hashMd5DoSysPDV;
                        item.holdingId = i.holdingId;
                        item.homePage = i.homePage;
                        item.icms = i.icms;
                        item.idExterno = i.idExterno;
                        item.inscricaoMunicipal = i.inscricaoMunicipal;
                        item.integracaoRmsAtiva = i.integracaoRmsAtiva;
                        item.ip = i.ip;
                        item.ipi = i.ipi;
                        item.irpj = i.irpj;
                        item.iss = i.iss;
                        item.logradouro = i.logradouro;
                        item.matriz = i.matriz;
                        item.meses = i.meses;
                        item.metroQuadrado = i.metroQuadrado;
                        item.mix = i.mix;
                        item.nome = i.nome;
                        item.numero = i.numero;
                        item.numeroDeIdentificacao = i.numeroDeIdentificacao;
                        item.numeroDoDocumento = i.numeroDoDocumento;
                        item.orgaoExpedidor = i.orgaoExpedidor;
                        item.perfilFiscal = i.perfilFiscal;
                        item.pis = i.pis;
                        item.pontoReferencia = i.pontoReferencia;
                        item.porta = i.porta;
                        item.precoAplicado = i.precoAplicado;
                        item.ramoAtuacaoId = i.ramoAtuacaoId;
                        item.redeSocial = i.redeSocial;
                        item.regimeEstadual = i.regimeEstadual;
                        item.regimeEstadualTributarioId = i.regimeEstadualTributarioId;
                        item.regimeFederal = i.regimeFederal;
                        item.regimeMunicipal = i.regimeMunicipal;
                        item.sigla = i.sigla;
                        item.suframa = i.suframa;
                        item.telefone1 = i.telefone1;
                        item.telefone2 = i.telefone2;
                        item.tipo = i.tipo;
                        item.tipoContribuinte = i.tipoContribuinte;
                        item.tokenBRWS = i.tokenBRWS;
                        item.tokenNetpoints = i.tokenNetpoints;
                        item.twitter = i.twitter;
                        item.uf = i.uf;
                        item.validarIcms = i.validarIcms;
                        item.validarPisCofins = i.validarPisCofins;
                        item.versaoDoPDV = i.versaoDoPDV;
                        item.versaoDoServer = i.versaoDoServer;
                        item.versaoNFe = i.versaoNFe;


                        _lojaRepositorio.Adicionar(item);
                    }

                    limite = limite + respostaLoja.count;
                } while (limite < respostaLoja.total);
            }
            catch (Exception e ){
                erros.Add(e.Message);
            }

            try
            {
                int limite = this._precoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.PrecoResponse respostaPreco = null;

                do{
                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    // Prices, product kinds and costs are mapped with AutoMapper and are linked
                    // only to the subscriber and the remote id.
                    respostaPreco = varejoFacilUrlApi.ProdutoPreco(auth.accessToken, limite).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemPreco i in respostaPreco.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Preco item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Preco>(i);

                        item.assinante = assinanteSalva;
                        item.idVarejoFacil = i.id;

                        _precoRepositorio.Adicionar(item);
                    }

                    limite = limite + respostaPreco.count;

                } while (limite < respostaPreco.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            try{
                int limite = this._generoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.GeneroResponse respostaGenero  = null;

                do
                {
                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    respostaGenero = varejoFacilUrlApi.ProdutoGenero(auth.accessToken, limite).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemGenero i in respostaGenero.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Genero item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Genero>(i);

                        item.idVarejoFacil = i.id;
                        item.assinante = assinanteSalva;

                        _generoRepositorio.Adicionar(item);
                    }

                    limite = limite + respostaGenero.count;
                } while (limite < respostaGenero.total);

            }
            catch (Exception e){
                erros.Add(e.Message);
            }

            try{                
                int limite = this._custoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.CustoResponse respostaCusto = null;

                do
                {
                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    respostaCusto = varejoFacilUrlApi.ProdutoCusto(auth.accessToken, limite).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemCusto i in respostaCusto.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Custo item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Custo>(i);

                        item.idVarejoFacil = i.id;
                        item.assinante = assinanteSalva;

                        _custoRepositorio.Adicionar(item);
                    }

                    limite = limite + respostaCusto.count;
                } while (limite < respostaCusto.total);
            }
            catch(Exception e){
                erros.Add(e.Message);
            }

            try
            {
                // Products are copied field by field. Their id lists and nested collections become
                // local child rows.
                int limite = this._produtoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.ProdutoResponse respostaProduto = null;

                do{

                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    respostaProduto = varejoFacilUrlApi.ProdutoProduto(auth.accessToken, limite).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.itemProduto i in respostaProduto.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Produto item = new Dominio.Entidades.VarejoFacil.Produto();

                        item.assinante = assinanteSalva;

                        item.idVarejoFacil = i.id;
                        item.altura = i.altura;
                        item.ativoNoEcommerce = i.ativoNoEcommerce;
                        item.atualizaFamilia = i.atualizaFamilia;
                        item.baixaNaVendaComposto = i.baixaNaVendaComposto;
                        item.cest = i.cest;
                        item.codigoANP = i.codigoANP;
                        item.codigoInterno = i.codigoInterno;
                        item.comissaoCapitacao = i.comissaoCapitacao;
                        item.comissaoProducao = i.comissaoProducao;
                        item.comissaoVenda = i.comissaoVenda;
                        item.compoeTotalDaNota = i.compoeTotalDaNota;
                        item.composicao = i.composicao;
                        item.comprimento = i.comprimento;
                        item.controlaEstoque = i.controlaEstoque;
                        item.controlaNumeroSerie = i.controlaNumeroSerie;
                        item.controlaValidade = i.controlaValidade;
                        item.custoMedio = i.custoMedio;
                        item.dataAlteracao = i.dataAlteracao;
                        item.dataInclusao = i.dataInclusao;
                        item.dataSaida = i.dataSaida;
                        item.descontoMaximo1 = i.descontoMaximo1;
                        item.descontoMaximo2 = i.descontoMaximo2;
                        item.descontoMaximo3 = i.descontoMaximo3;
                        item.descricao = i.descricao;
                        item.descricaoReduzida = i.descricaoReduzida;
                        item.descricaoVariavel = i.descricaoVariavel;
                        item.diasDeSeguranca = i.diasDeSeguranca;
                        item.endereco = i.endereco;
                        item.enviaBalanca = i.enviaBalanca;
                        item.fatorBonificacao = i.fatorBonificacao;
                        item.fatorRendimentoCusto = i.fatorRendimentoCusto;
                        item.fatorRendimentoUnidade = i.fatorRendimentoUnidade;
                        item.finalidadeProduto = i.finalidadeProduto;
                        item.foraDeLinha = i.foraDeLinha;
                        item.fornecedorId = i.fornecedorId;
                        item.frenteLoja = i.frenteLoja;
                        item.funcionarioId = i.funcionarioId;
                        item.generoId = i.generoId;
                        item.grupoId = i.grupoId;
                        item.identificadorDeOrigem = i.identificadorDeOrigem;
                        item.idExterno = i.idExterno;
                        item.imagem = i.imagem;
                        item.incentivoZonaFranca = i.incentivoZonaFranca;
                        item.incidenciaIPI = i.incidenciaIPI;
                        item.indiceAT = i.indiceAT;
                        item.ipi = i.ipi;
                        item.itensEmbalagem = i.itensEmbalagem;
                        item.itensEmbalagemTransferencia = i.itensEmbalagemTransferencia;
                        item.itensEmbalagemVenda = i.itensEmbalagemVenda;
                        item.largura = i.largura;
                        item.localDeImpressaoId = i.localDeImpressaoId;
                        item.marcaId = i.marcaId;
                        item.medidaReferencial = i.medidaReferencial;
                        item.mix = i.mix;
                        item.modelo = i.modelo;
                        item.naturezaDeImpostoFederalId = i.naturezaDeImpostoFederalId;
                        item.naturezaId = i.naturezaId;
                        item.nomeclaturaMercosulExcecaoId = i.nomeclaturaMercosulExcecaoId;
                        item.nomeclaturaMercosulId = i.nomeclaturaMercosulId;
                        item.pagaComissao = i.pagaComissao;
                        item.percentualPerda = i.percentualPerda;
                        item.permiteDesconto = i.permiteDesconto;
                        item.pesoBruto = i.pesoBruto;
                        item.pesoLiquido = i.pesoLiquido;
                        item.pesoVariavel = i.pesoVariavel;
                        item.precoVariavel = i.precoVariavel;
                        item.producao = i.producao;
                        item.produtoDestinoId = i.produtoDestinoId;
                        item.qtdMaximaVenda = i.qtdMaximaVenda;
                        item.quantidadeComposto = i.quantidadeComposto;
                        item.quantidadeEtiqueta = i.quantidadeEtiqueta;
                        item.secaoId = i.secaoId;
                        item.situacaoFiscalId = i.situacaoFiscalId;
                        item.situacaoFiscalSaidaId = i.situacaoFiscalSaidaId;
                        item.subgrupoId = i.subgrupoId;
                        item.tabelaA = i.tabelaA;
                        item.textoDaReceita = i.textoDaReceita;
                        item.tipoAgregacao = i.tipoAgregacao;
                        item.tipoBonificacao = i.tipoBonificacao;
                        item.tipoFatorKit = i.tipoFatorKit;
                        item.tipoIPI = i.tipoIPI;
                        item.tributacaoId = i.tributacaoId;
                        item.unidadeDeCompra = i.unidadeDeCompra;
                        item.unidadeDeReferencia = i.unidadeDeReferencia;
                        item.unidadeDeTransferencia = i.unidadeDeTransferencia;
                        item.unidadeDeVenda = i.unidadeDeVenda;
                        item.validade = i.validade;
                        item.validadeMinima = i.validadeMinima;
                        item.valorAgregacao = i.valorAgregacao;
                        item.associacao = i.associacao;

                        // Plain id lists are wrapped in one entity per id, so each id is stored as
                        // its own row.
                        if(i.aplicacoesIds != null)
                            foreach(int x in i.aplicacoesIds)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.AplicacoesIds aplicacoesIds = new AplicacoesIds();

                                aplicacoesIds.aplicacoesIds = x;

                                item.AplicacoesIds.Add(aplicacoesIds);
                            }

                        if(i.caracteristicasIds != null)
                            foreach(int x in i.caracteristicasIds)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.CaracteristicasIds caracteristicasIds = new CaracteristicasIds();

                                caracteristicasIds.caracteristicasIds = x;

                                item.caracteristicasIds.Add(caracteristicasIds);
                            }

                        if(i.componentes != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.ComponenteProdutoResponse x in i.componentes)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.Componente componente = _mapper.Map<Componente>(x);

                                // The remote id goes into ComponenteId and the nullable local key
                                // is set to null, so Entity Framework generates the key on insert.
                                componente.ComponenteId = x.id;
                                componente.id = null;

                                item.Componentes.Add(componente);
                            }
                    
                        if(i.regimesDoProduto != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.RegimeEstadualProdutoResponse x in i.regimesDoProduto)
                            {
                                // Regimes, pautas and stock rows are mapped without touching their
                                // keys.
                                APICalsarex.Dominio.Entidades.VarejoFacil.RegimeEstadualProduto regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(x);

                                item.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }

                        if(i.pautasDoProduto != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.PautaDoProdutoResponse x in i.pautasDoProduto)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.PautaDoProduto pautaDoProduto = _mapper.Map<PautaDoProduto>(x);

                                item.PautaDoProduto.Add(pautaDoProduto);
                            }
                    
                        if(i.estoqueDoProduto != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.EstoqueDoProdutoResponse x in i.estoqueDoProduto)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.EstoqueDoProduto estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(x);

                                item.EstoqueDoProduto.Add(estoqueDoProduto);
                            }

                        if(i.itensImpostosFederais != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.ItemImpostoFederalResponse x in i.itensImpostosFederais)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.ItemImpostoFederal itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(x);

                                // The remote id moves to ItemImpostoFederalId and the local key is
                                // cleared, so the row is inserted as new.
                                itemImpostoFederal.ItemImpostoFederalId = x.id;
                                itemImpostoFederal.id = null;

                                item.ItemImpostoFederal.Add(itemImpostoFederal);
                            }

                        _produtoRepositorio.Adicionar(item);
                    }

                    limite = limite + respostaProduto.count;
                }while (limite < respostaProduto.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            // Sections, groups and subgroups share one try block because each level needs the
            // level above it to be saved first. An exception at any level skips all the levels
            // after it.
            try
            { 
                int limite = this._secaoRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.SecaoResponse respostaSecao = null;

                do{
                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    respostaSecao = varejoFacilUrlApi.ProdutoSecao(auth.accessToken, limite).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemSecao i in respostaSecao.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Secao item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Secao>(i);
                        
                        
                        item.assinante = assinanteSalva;
                        // Section ids are stored as strings because the group request takes the
                        // section id in that form.
                        item.idVarejoFacil = Convert.ToString(i.id);

                        // A section is added only when ValidarId accepts its id for this
                        // subscriber. This check is what prevents duplicates, since groups and
                        // subgroups always start their paging at offset 0.
                        if(_secaoRepositorio.ValidarId(item.idVarejoFacil, item.assinante)){
                            _secaoRepositorio.Adicionar(item);
                        }                     
                    }
                    
                        limite = limite + respostaSecao.count;
                }while (limite < respostaSecao.total);


                // Every stored section of this subscriber is reloaded, including sections from
                // earlier runs, so groups are pulled again under all of them. The filter runs in
                // memory after ObterTodos loads every section.
                List<Secao> secaoVIM = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinanteSalva).ToList();
                
                foreach (APICalsarex.Dominio.Entidades.VarejoFacil.Secao i in secaoVIM)
                {
                    // The group offset starts at 0 for each section and is not resumed from
                    // storage, so every run pages through each section's groups in full.
                    int limiteGrupo = 0;
                    APICalsarex.Contratos.V1.VarejoFacilResponses.GrupoResponse respostaGrupo = null;

                    do{
                        auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                        respostaGrupo = varejoFacilUrlApi.Grupo(auth.accessToken, i.idVarejoFacil, limiteGrupo).Result;

                        
                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemGrupo k in respostaGrupo.items)
                        {
                            APICalsarex.Dominio.Entidades.VarejoFacil.Grupo item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Grupo>(k);
                            
                            item.assinante = assinanteSalva;
                            item.idVarejoFacil = Convert.ToString(k.id);

                            // A group is deduplicated by its remote id, the subscriber and
                            // secaoId, so the same group id under two sections is stored twice.
                            if(_grupoRepositorio.ValidarId(item.idVarejoFacil, item.assinante, item.secaoId)){
                                _grupoRepositorio.Adicionar(item);
                            }
                        }

                        
                            limiteGrupo = limiteGrupo + respostaGrupo.count;
                        }while (limiteGrupo < respostaGrupo.total);
                }
                
                // Groups are reloaded after all group pages are saved, so subgroups are requested
                // for both new groups and older ones.
                List<Grupo> grupoVIM = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinanteSalva).ToList();

                foreach (APICalsarex.Dominio.Entidades.VarejoFacil.Grupo i in grupoVIM)
                {
                    int limiteSubGrupo = 0;
                    APICalsarex.Contratos.V1.VarejoFacilResponses.SubGrupoResponse respostaSubGrupo = null;

                    do{
                        auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);

                        // A subgroup request needs both the group id and its section id. secaoId
                        // is converted to a string for the route.
                        respostaSubGrupo = varejoFacilUrlApi.SubGrupo(auth.accessToken, i.idVarejoFacil, Convert.ToString(i.secaoId), limiteSubGrupo).Result;

                        foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.ItemSubGrupo y in respostaSubGrupo.items)
                        {
                            APICalsarex.Dominio.Entidades.VarejoFacil.SubGrupo item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.SubGrupo>(y);

                            item.assinante = assinanteSalva;
                            item.idVarejoFacil = Convert.ToString(y.id);

                            // Subgroups are deduplicated by remote id, subscriber and secaoId, the
                            // same key shape used for groups.
                            if(_subGrupoRepositorio.ValidarId(item.idVarejoFacil, item.assinante, item.secaoId)){
                                _subGrupoRepositorio.Adicionar(item);
                            }
                        }

                        limiteSubGrupo = limiteSubGrupo + respostaSubGrupo.count;
                    }while(limiteSubGrupo < respostaSubGrupo.total);
                }
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
                // Sales come last because each sale needs the store rows saved earlier to fill
                // lojaCNPJ.
                int limite = this._vendaRepositorio.PegarUltimoValor(assinanteSalva);
                APICalsarex.Contratos.V1.VarejoFacilResponses.VendaResponse respostaVenda = null;

                do{
                    auth = Helpers.ApiRoutes.auth(varejoFacilUrl, usuario, senha);
                    // Sales ask for pages of 250.
                    respostaVenda = varejoFacilUrlApi.VendaCuponFiscal(auth.accessToken, limite, 250).Result;

                    foreach (APICalsarex.Contratos.V1.VarejoFacilResponses.VendaItem i in respostaVenda.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Venda item = new Dominio.Entidades.VarejoFacil.Venda();

                        item.assinante = assinanteSalva;
                        item.idVarejoFacil = i.id;
                        item.data = i.data;
                        item.lojaId = i.lojaId;
                        // The stored CNPJ must hold digits only. Convert.ToInt64 turns a null
                        // string into 0, and throws on any other non-numeric text, which ends the
                        // rest of the sales section.
                        item.lojaCNPJ = Convert.ToInt64(this._lojaRepositorio.PegarCNPJ(i.lojaId, assinanteSalva));
                        item.valor = i.valor;
                        item.acrescimo = i.acrescimo;
                        item.desconto = i.desconto;
                        item.qtdUnidadesCanceladas = i.qtdUnidadesCanceladas;
                        item.valorItensCancelados = i.valorItensCancelados;
                        item.dataVenda = i.dataVenda;
                        item.hora = i.hora;
                        item.cancelada = i.cancelada;
                        // This reads the subscriber's CNPJ and throws when assinanteSalva is null,
                        // so a subscriber that ObterPorCNPJ did not find stops every sale.
                        item.assinanteCNPJ = Convert.ToInt64(assinanteSalva.cnpj);
                        item.assinante = assinanteSalva;

                        if(i.itensVenda != null)
                            foreach(APICalsarex.Contratos.V1.VarejoFacilResponses.ItemVendaResponse x in i.itensVenda)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.ItemVenda itemVenda = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemVenda>(x);

                                itemVenda.ItemVendaId = x.id;
                                // Each sale item keeps the sale's remote id as well as its own
                                // remote id. Its local key is reset to 0, so the row is inserted
                                // as new.
                                itemVenda.idVarejoFacilVenda = item.idVarejoFacil;
                                itemVenda.id = 0;

                                item.itensVenda.Add(itemVenda);
                            }
                        

                        _vendaRepositorio.Adicionar(item);
                    }

                    limite = limite + respostaVenda.count;
                } while (limite < respostaVenda.total);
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
