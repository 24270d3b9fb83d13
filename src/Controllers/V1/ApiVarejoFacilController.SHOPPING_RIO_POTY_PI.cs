/*
 * Copies one subscriber's data from the remote retail API into local repositories through a single
 * GET action, one try block per kind of record. It first loads or registers the subscriber, then
 * reads returns, financial categories, payments, receipts, coupon returns, stores, prices, genres,
 * costs, products, the section, group and subgroup tree, and sales, attaching the subscriber to
 * each stored record. Each paged section gets a starting offset from its repository, requests a
 * fresh token before every page, and turns each item into an entity, through the mapper or field
 * by field, before handing it to Adicionar. The sections share the subscriber, the two Refit
 * clients, the credentials and the error list; sales read store CNPJs through the store repository
 * that an earlier section fills.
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
         /// Syncs one subscriber by running each section in a fixed order, each inside its own try
         /// block. An exception ends only the section it happens in, and the endpoint answers 200
         /// OK when every section succeeded, else 400 with the failures' messages.
         /// </summary>
         [HttpGet, Route("api/APIVarejoFacilSHOPPING_RIO_POTY_PI")]
        public ActionResult APIVarejoFacilSHOPPING_RIO_POTY_PI()
        {
           
            // Refit builds a typed client for the configured base URL. This client is passed only
            // to ApiRoutes.auth, so it is used just for token requests.
            var ApiVarejo = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_POTY_PI"]);
            // The same base URL with "v1" appended by plain string concatenation, so the
            // configured value needs a trailing slash for the result to end in ".../v1". Every
            // data request below, including the subscriber request, goes through this client.
            var ApiVarejoV1 = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_POTY_PI"] + "v1");
            
            // The credentials are read once from configuration keys named for this subscriber and
            // reused for every token request in the method.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_RIO_POTY_PI"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_RIO_POTY_PI"];
            // This first token request sits outside every try block, so an exception thrown here
            // is not turned into a 400 by this action. Each paged section requests a new token
            // again before every page and replaces this value.
            var auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
          
            // Set by the subscriber section. If that section fails, the endpoint answers 400 and
            // no later section runs.
            Assinante assinante = null;
            
            //Assinante
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // Unlike every later request, the subscriber endpoint is called without an access
                // token. .Result blocks the request thread until the call finishes, and a failure
                // surfaces as an AggregateException whose Message is what the catch returns.
                var assinanteResponse = ApiVarejoV1.Assinante().Result;
            
                assinante = _mapper.Map<Assinante>(assinanteResponse);
                // The remote id is written after mapping, so it replaces whatever the mapper put
                // in idVarejoFacil. ValidarId below checks this value.
                assinante.idVarejoFacil = assinanteResponse.id;
               
                // Adicionar runs only when ValidarId returns true for this remote id and
                // subscriber. Otherwise nothing is stored here, and the CNPJ lookup below must
                // find an existing row.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // The mapped object is replaced by whatever the repository returns for the same
                // CNPJ. Every entity stored below is attached to that instance, so the mapped cnpj
                // has to match the stored one.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
                
            }
            catch (Exception e)
            {
                // The failure's message is returned with a 400, and no later section runs.
                return BadRequest(e.Message);
            }
         
            //Devolucao
            try
            {
                // PegarUltimoValor gives the offset that paging starts from for this subscriber,
                // so a run does not restart at 0. Trace with a start of 0, pages of 100 and a
                // total of 250: the pages are requested at 0, 100 and 200, and the last page
                // returns 50. That brings inicio to 250, which is not below 250, so the loop ends.
                var inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoPagina;
                // Because this is a do-while, at least one page is always requested, even when the
                // starting offset already reaches the remote total. That page's count still
                // advances inicio, by 0 for an empty page, before the condition is checked.
                do
                {
                    // A new token is requested before every page, so each page's request uses a
                    // token no older than that page. The cost is one extra auth call per page.
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    devolucaoPagina =
                        ApiVarejoV1.FinanceiroMotivoDevolucao(auth.accessToken, inicio).Result;
                    // foreach over a null items list throws NullReferenceException, which ends
                    // this section with that message.
                    foreach (var item in devolucaoPagina.items)
                    {
                        var devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        // The id and subscriber are set after mapping, so they override anything
                        // the mapper produced for those two fields.
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // The offset advances by count, the number of items this page actually
                    // returned, so a short last page moves it only as far as the data goes.
                    inicio += devolucaoPagina.count;

                } while (inicio < devolucaoPagina.total);
            
                
            }
            catch (Exception e)
            {
                // Only the message is kept. The section stops at the failing page, items already
                // handed to Adicionar before it are not undone here, and the next section still
                // runs.
                erros.Add(e.Message);
            }

            //CategoriaFinanceiro
            try
            {
                // Uses the same offset, token and do-while pattern as the returns section,
                // starting from the offset the financial category repository reports for this
                // subscriber.
                var inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse categoriaFinanceiraPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    // No page size is passed, unlike the payment (500) and sale (250) requests, so
                    // count follows whatever page length this request returns.
                    categoriaFinanceiraPagina = ApiVarejoV1.FinanceiroCategoria(auth.accessToken, inicio).Result;
                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    inicio += categoriaFinanceiraPagina.count;

                } while (inicio < categoriaFinanceiraPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Pagamento
            try
            {
                // The payment offset comes from the payment repository. A failure on any page ends
                // only this section.
                var inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    // This request asks for 500 items per page. The loop still advances by the
                    // returned count, so a smaller page does not skip records.
                    pagamentoPagina = ApiVarejoV1.PDVPagamento(auth.accessToken, inicio, 500).Result;
                    foreach (var item in pagamentoPagina.items)
                    {
                        // The payment is built field by field instead of through the mapper. A
                        // field added to the response is stored only if it is also copied here.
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
                        
                        // Each returned-coupon id becomes its own DevolucaoPagamento child holding
                        // that id. A null list adds no children.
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
                            foreach (var finalizacao in item.finalizacoes)
                            {
                                var finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacao);
                                // The remote finalization id is kept in FinalizacaoPagamentoId
                                // before id is reset on the next line.
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacao.id;
                                // id is set to 0 after the remote value has been copied out, so
                                // the child does not carry the remote id as its own key.
                                finalizacaoPagamento.id = 0;
                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }

                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are added exactly as mapped. Unlike the
                                // finalizations above, no id is moved or reset.
                                var itemPagamento =_mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
                        
                        
                        // The payment is handed to Adicionar with all three child collections
                        // already filled.
                        _pagamentoRepositorio.Adicionar(pagamento);    


                    }
                    inicio += pagamentoPagina.count;
                }while (inicio < pagamentoPagina.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Recebimento
            try
            {
                // Receipts page the same way, starting from the offset the receipt repository
                // reports for this subscriber.
                var inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);

                PDVRecebimentoResponse recebimentoPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    // No page size is given here, so the offset advances by whatever count each
                    // page reports.
                    recebimentoPagina = ApiVarejoV1.PDVRecebimento(auth.accessToken, inicio).Result;
                    
                    foreach (var item in recebimentoPagina.items)
                    {
                        // Like payments, the receipt is copied field by field, so a new response
                        // field has to be added here to be stored.
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is explicitly cleared; the remote id is stored in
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
                                var finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(finalizacao);
                                // The remote id is stored in FinalizacaoRecebimentoId, and id is reset to 0
                                // so the database assigns the key.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = finalizacao.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }

                        }

                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                var itemRecebimento =_mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                // Receipt items get the same id handling as the receipt
                                // finalizations above, remote id kept and id zeroed. Payment
                                // items, by contrast, keep their mapped id.
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }

                        }
                        
                        // The receipt is stored with its finalizations and items attached.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                     // The offset advances by the returned count, so the loop stops once the
                     // offset reaches the reported total.
                     inicio += recebimentoPagina.count;
                }while(inicio < recebimentoPagina.total);
                
            }catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //DevolucaoCupom
            try
            {
                // The coupon-return offset comes from its own repository, independent of the
                // payment and receipt offsets.
                var inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    // This request follows the same token-then-request order as every other paged
                    // call.
                    devolucaoCupomPagina =
                        ApiVarejoV1.PDVTrocasDevolucaoCupon(auth.accessToken, inicio).Result;
                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        var devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        // The subscriber from the first section is attached after mapping, as in
                        // the other mapped sections.
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }
                
                    // The offset advances by the page's count, and the loop ends when it is no
                    // longer below the total.
                    inicio += devolucaoCupomPagina.count;
                
                }while(inicio < devolucaoCupomPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Loja
            try
            {
                // The Venda section later in this method looks up each sale's store CNPJ through
                // this repository, so that lookup can only find stores that have been stored by
                // then.
                var inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    // A store page request takes no page size, so its length is the one the
                    // request returns.
                    lojaPagina = ApiVarejoV1.Loja(auth.accessToken, inicio).Result;
                
                    foreach (var item in lojaPagina.items)
                    {
                        // The store is filled by hand. Its location children are added first and
                        // its scalar fields after, and the order does not matter because nothing
                        // is stored until Adicionar.
                        var loja = new Loja();
                        // Each id in locaisDaLojaId is saved as a separate LocaisDaLojaId child
                        // row. The list is iterated only when it is not null.
                        if (item.locaisDaLojaId != null)
                            foreach (var locaisIds in item.locaisDaLojaId)
                            {
                                var locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = locaisIds;
                                loja.locaisDaLojaId.Add(locaisDaLojaId);
                            }
                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The response field atividadeEconomica lands in atividadeEconomicaEnum.
                        // It is the one copied field in this block whose name differs between
                        // response and entity.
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
                        
                        // Each store is stored with its location children attached.
                        _lojaRepositorio.Adicionar(loja);
                    }
        
                    // The offset advances by the returned count, the same rule as in every other
                    // section.
                    inicio += lojaPagina.count;
                }while(inicio < lojaPagina.total);
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Preco
            try
            {
                // Prices start from the offset the price repository reports for this subscriber.
                var inicio = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    precoPagina = ApiVarejoV1.ProdutoPreco(auth.accessToken, inicio).Result;
                    foreach (var item in precoPagina.items)
                    {
                        // The price entity comes straight from the mapper; only the subscriber and
                        // the remote id are set by hand.
                        var preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }

                    // The offset advances by the page's count, which ends the loop once the total
                    // is reached.
                    inicio += precoPagina.count;

                } while (inicio < precoPagina.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Genero
            try
            {
                // Genres use the same offset-resume pattern as prices.
                var inicio = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    generoPagina = ApiVarejoV1.ProdutoGenero(auth.accessToken, inicio).Result;
                    foreach (var item in generoPagina.items)
                    {
                        var genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;
                        // No ValidarId check is made before Adicionar here, unlike the section,
                        // group and subgroup sections.
                        _generoRepositorio.Adicionar(genero);
                    }

                    inicio += generoPagina.count;

                } while (inicio < generoPagina.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            //Custo
            try
            {
                // Costs page from the offset the cost repository reports for this subscriber.
                var inicio = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    custoPagina = ApiVarejoV1.ProdutoCusto(auth.accessToken, inicio).Result;
                    foreach (var item in custoPagina.items)
                    {
                        var custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        // The mapped cost gets the remote id and subscriber before it is stored.
                        _custoRepositorio.Adicionar(custo);
                    }
                    
                    // A page whose count is smaller than the rest still advances the offset only
                    // by the items it held.
                    inicio += custoPagina.count;
                    
                    
                }while(inicio < custoPagina.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Produto
            try
            {
                // Products resume from the offset the product repository reports for this
                // subscriber.
                var inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina;
                do
                {
                    
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    produtoPagina = ApiVarejoV1.ProdutoProduto(auth.accessToken, inicio).Result;
                    foreach (var itemProduto in produtoPagina.items)
                    {
        
                        // The product's scalar fields are copied one by one. Its list-valued parts
                        // are turned into child entities below, each only when its list is not
                        // null.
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
                        
                        
                        
                        // Each application id is wrapped in its own AplicacoesIds child.
                        // Characteristic ids below follow the same one-row-per-id pattern.
                        if (itemProduto.aplicacoesIds != null)
                        {
                            foreach (var item in itemProduto.aplicacoesIds)
                            {
                                var aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = item;
                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }

                        }

                        if (itemProduto.caracteristicasIds != null)
                        {
                            foreach (var item in itemProduto.caracteristicasIds)
                            {
                                var caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = item;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }

                        }

                        if (itemProduto.componentes != null)
                        {
                            foreach (var item in itemProduto.componentes)
                            {
                                var componente = _mapper.Map<Componente>(item);
                                // The remote component id moves into ComponenteId, and id is then
                                // cleared. On these components id accepts null rather than 0, as
                                // on the federal tax items below.
                                componente.ComponenteId = item.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }

                        }

                        if (itemProduto.regimesDoProduto != null)
                        {
                            foreach (var regimes in itemProduto.regimesDoProduto)
                            {
                                // State tax regimes, price schedules (pautas) and stock entries
                                // are added exactly as mapped, with no id moved or cleared.
                                var regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(regimes);
                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }

                        }

                        if (itemProduto.pautasDoProduto != null)
                        {
                            foreach (var pautas in itemProduto.pautasDoProduto)
                            {
                                var pautaDoProduto = _mapper.Map<PautaDoProduto>(pautas);
                                produto.PautaDoProduto.Add(pautaDoProduto);                          
                            }

                        }

                        if (itemProduto.estoqueDoProduto != null)
                        {
                            foreach (var item in itemProduto.estoqueDoProduto)
                            {
                                var estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(item);
                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }

                        }

                        if (itemProduto.itensImpostosFederais != null)
                        {
                            foreach (var item in itemProduto.itensImpostosFederais)
                            {
                                var itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(item);
                                // As with components, the remote id moves to ItemImpostoFederalId
                                // and id is cleared to null.
                                itemImpostoFederal.ItemImpostoFederalId = item.id;
                                itemImpostoFederal.id = null;
                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }

                        }
                        
                        
                        
                        // The product is stored with every child collection built above.
                        _produtoRepositorio.Adicionar(produto);
                    }
                    // The offset advances by the product page's count.
                    inicio += produtoPagina.count;

                } while (inicio < produtoPagina.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Secao
            try
            {
                // Only the section list resumes from a stored offset. Groups and subgroups below
                // always start at 0.
                var inicio = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina;
                do
                {
                    
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    secaoPagina = ApiVarejoV1.ProdutoSecao(auth.accessToken, inicio).Result;
                    foreach (var secaoRest in secaoPagina.items)
                    {
                        var secaoNova = _mapper.Map<Secao>(secaoRest);
                        secaoNova.assinante = assinante;
                        // Convert.ToString turns the remote id into the string form used by
                        // ValidarId and later sent as the section key in the group request.
                        secaoNova.idVarejoFacil = Convert.ToString(secaoRest.id);
                        // Sections, groups and subgroups are the only paged lists in this method
                        // whose items pass ValidarId before Adicionar.
                        if (_secaoRepositorio.ValidarId(secaoNova.idVarejoFacil, secaoNova.assinante))
                        {
                            _secaoRepositorio.Adicionar(secaoNova);
                        }
                    }

                    inicio += secaoPagina.count;

                } while (inicio < secaoPagina.total);

                // This reads back every stored section and keeps those of this subscriber. Groups
                // are therefore requested for sections stored in earlier runs too, not just the
                // ones added above. ObterTodos loads the full set before the filter runs.
                var listaSecao = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();

                foreach (var item in listaSecao)
                {
                    // The group offset is reset to 0 for each section, so each run re-reads every
                    // group of every section. Adicionar is still gated by ValidarId.
                    var inicioGrupo = 0;
                    GrupoResponse grupoPagina;
                    do
                    {
                      
                        auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                        // Groups are requested per section, using the section's stored remote id
                        // as the key.
                        grupoPagina = ApiVarejoV1.Grupo(auth.accessToken, item.idVarejoFacil, inicioGrupo).Result;
                        foreach (var grupoRest in grupoPagina.items)
                        {
                            var grupoNovo = _mapper.Map<Grupo>(grupoRest);
                            grupoNovo.assinante = assinante;
                            grupoNovo.idVarejoFacil = Convert.ToString(grupoRest.id);
                            // The check receives the group's secaoId as well as its remote id and
                            // subscriber.
                            if (_grupoRepositorio.ValidarId(grupoNovo.idVarejoFacil, grupoNovo.assinante, grupoNovo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupoNovo);
                            }
                        }
                        
                        inicioGrupo += grupoPagina.count;
                        
                    } while (inicioGrupo < grupoPagina.total);
                    
                }
                
                // This re-reads all stored groups of this subscriber, including groups from
                // earlier runs, and requests subgroups for each of them.
                var listaGrupo = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();
        
                foreach (var grupo in listaGrupo)
                {
                    var inicioSubGrupo = 0;
                    SubGrupoResponse subGrupoPagina;
                    do
                    {
                        
                        auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                        // Subgroups are requested with both the group's remote id and its secaoId
                        // converted to a string.
                        subGrupoPagina = ApiVarejoV1.SubGrupo(auth.accessToken, grupo.idVarejoFacil,
                            Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;
                        foreach (var subgrupoRest in subGrupoPagina.items)
                        {
                            var subGrupoNovo = _mapper.Map<SubGrupo>(subgrupoRest);
                            subGrupoNovo.assinante = assinante;
                            subGrupoNovo.idVarejoFacil = Convert.ToString(subgrupoRest.id);
                            // As with groups, the check is given the subgroup's secaoId along with
                            // its id and subscriber.
                            if(_subGrupoRepositorio.ValidarId(subGrupoNovo.idVarejoFacil, subGrupoNovo.assinante, subGrupoNovo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupoNovo);
                            }
                        }

                        // The subgroup offset advances by the returned count and is reset for the
                        // next group.
                        inicioSubGrupo += subGrupoPagina.count;

                    } while (inicioSubGrupo < subGrupoPagina.total);
                }

            }
            catch(Exception e)
            {
                // Sections, groups and subgroups share this one try, so a failure at any level
                // ends the whole tree for this run.
                erros.Add(e.Message);
            }

            //Venda
            try
            {
                // Sales resume from the offset the sale repository reports for this subscriber.
                var inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPagina;
                do
                {
                    auth = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    // This request asks for 250 sales per page; the offset still advances by the
                    // count actually returned.
                    vendaPagina = ApiVarejoV1.VendaCuponFiscal(auth.accessToken, inicio,250).Result;
                    foreach (var item in vendaPagina.items)
                    {
                        var venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // Convert.ToInt64 turns the stored CNPJ into a number. A null becomes 0,
                        // while text with punctuation such as "12.345.678/0001-90" throws
                        // FormatException, which ends the whole Venda section.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId,assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's CNPJ goes through the same conversion, so a formatted
                        // value fails the section on its first sale.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;
                            
                        if (item.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in item.itensVenda)
                            {
                                var itemVenda =_mapper.Map<ItemVenda>(itemVendaResponse);
                                itemVenda.ItemVendaId = itemVendaResponse.id;
                                // Each sale item keeps its own remote id in ItemVendaId and the
                                // parent sale's remote id in idVarejoFacilVenda before id is
                                // zeroed.
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }

                        // The sale is stored with its items attached.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    // The offset advances by the page's count, and the loop ends once it reaches
                    // the reported total.
                    inicio += vendaPagina.count;
                    
                }while(inicio < vendaPagina.total);
                
            }
            catch (Exception e)
            {
                // This is the last section, so its message is added to erros just before the
                // response is built.
                erros.Add(e.Message);
            }

            // 200 when every section worked; otherwise 400 with the messages of the sections that
            // failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
