using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using AutoMapper;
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
           
            // Two clients share one interface: the base address is used for authentication and the
            // /v1 address for all data calls.
            var ApiVarejo = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_POTY_PI"]);
            var ApiVarejoV1 = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_POTY_PI"] + "v1");
            
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_RIO_POTY_PI"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_RIO_POTY_PI"];
            var variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
          
            // Set by the subscriber section. If that section fails, the endpoint answers 400 and
            // no later section runs.
            Assinante assinante = null;
            
            //Assinante
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // Blocking on .Result keeps the request thread occupied until the remote call
                // returns. A failed call surfaces here as an exception, usually wrapped in an
                // AggregateException.
                var returnRest = ApiVarejoV1.Assinante().Result;
            
                assinante = _mapper.Map<Assinante>(returnRest);
                assinante.idVarejoFacil = returnRest.id;
               
                // Adds the subscriber only when ValidarId returns true for its remote id. On later
                // runs the existing row is kept as it is.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // Reloads the subscriber by CNPJ so that every later section links its records to
                // the stored row rather than to the freshly mapped object.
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
                // Paging starts from the offset PegarUltimoValor returns for this subscriber, so a
                // run continues where the stored data ends instead of starting from zero.
                var devolucao = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse returnRest;
                // do/while always sends at least one request, even when the stored offset already
                // equals the remote total.
                do
                {
                    // Authenticates again before every page, so each request carries a newly
                    // issued token however long the sync has run.
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest =
                        ApiVarejoV1.FinanceiroMotivoDevolucao(variable.accessToken, devolucao).Result;
                    foreach (var r in returnRest.items)
                    {
                        var devol = _mapper.Map<Devolucao>(r);
                        devol.idVarejoFacil = r.id;
                        devol.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devol);
                    }

                    // Advances by the number of items actually returned, not by the requested page
                    // size. For example, with total 120 and pages of 50, 50 and 20, the offset
                    // goes 0 → 50 → 100 → 120 and the loop stops. The loop ends only once count
                    // has carried the offset up to total.
                    devolucao += returnRest.count;

                } while (devolucao < returnRest.total);
            
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //CategoriaFinanceiro
            try
            {
                // Same resume-and-page pattern as the returns section, keyed on this subscriber's
                // stored categories.
                var categoria = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.FinanceiroCategoria(variable.accessToken, categoria).Result;
                    foreach (var co in returnRest.items)
                    {
                        var cat = _mapper.Map<CategoriaFinanceira>(co);
                        cat.assinante = assinante;
                        cat.idVarejoFacil = co.id;
                        _categoriaFinanceiraRepositorio.Adicionar(cat);
                    }

                    categoria += returnRest.count;

                } while (categoria < returnRest.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Pagamento
            try
            {
                // Payments resume from the subscriber's stored offset and are requested 500 per
                // page.
                var pagamento = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.PDVPagamento(variable.accessToken, pagamento, 500).Result;
                    foreach (var item in returnRest.items)
                    {
                        // Built field by field instead of through the mapper. Nested lists are
                        // copied separately below.
                        var pag = new Pagamento();
                        pag.idVarejoFacil = item.id;
                        pag.assinante = assinante;
                        pag.autorizadorId = item.autorizadorId;
                        pag.codigoImpressora = item.codigoImpressora;
                        pag.contadorDocumento = item.contadorDocumento;
                        pag.coo = item.coo;
                        pag.data = item.data;
                        pag.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        pag.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        pag.funcionarioId = item.funcionarioId;
                        pag.hora = item.hora;
                        pag.idExterno = item.idExterno;
                        pag.lojaId = item.lojaId;
                        pag.numeroCaixa = item.numeroCaixa;
                        pag.numeroEquipamento = item.numeroEquipamento;
                        pag.sequencial = item.sequencial;
                        pag.sequencialOperador = item.sequencialOperador;
                        pag.serieEquipamento = item.serieEquipamento;
                        pag.valor = item.valor;
                        
                        // The API may send these lists as null, so each one is checked before it
                        // is iterated. The entity's own collections must already exist, because
                        // items are added to them directly.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolu in item.devolucoesDeCupomIds)
                            {
                                var devoluC = new DevolucaoPagamento();
                                devoluC.IdDevolucao = devolu;
                                // Each returned coupon-return id becomes its own
                                // DevolucaoPagamento child row.
                                pag.devolucoesDeCupomIds.Add(devoluC);
                            }
                        }

                        if (item.finalizacoes != null)
                        {
                            foreach (var final in item.finalizacoes)
                            {
                                var finalC = _mapper.Map<FinalizacaoPagamento>(final);
                                // The remote id is kept in FinalizacaoPagamentoId. Setting id to 0
                                // lets Entity Framework treat the row as new and generate its key,
                                // so it cannot collide with local keys.
                                finalC.FinalizacaoPagamentoId = final.id;
                                finalC.id = 0;
                                pag.finalizacoes.Add(finalC);
                            }
                        }

                        if (item.itensPagamento != null)
                        {
                            foreach (var itensP in item.itensPagamento)
                            {
                                var itensC =_mapper.Map<ItemPagamento>(itensP);
                                pag.itensPagamento.Add(itensC);
                            }
                        }
                        
                        
                        _pagamentoRepositorio.Adicionar(pag);    


                    }
                    // Offset grows by the items received. With total 1200 and full pages, it goes
                    // 0 → 500 → 1000 → 1200.
                    pagamento += returnRest.count;
                }while (pagamento < returnRest.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Recebimento
            try
            {
                // Receipts resume from the stored offset and use the API's default page size.
                var recebimento = _recebimentoRepositorio.PegarUltimoValor(assinante);

                PDVRecebimentoResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.PDVRecebimento(variable.accessToken, recebimento).Result;
                    
                    foreach (var item in returnRest.items)
                    {
                        var receb = new Recebimento();
                        receb.assinante = assinante;
                        // Cleared so the new receipt is not linked to an existing local row.
                        receb.RecebimentoId = null;
                        receb.idVarejoFacil = item.id;
                        receb.idExterno = item.idExterno;
                        receb.sequencial = item.sequencial;
                        receb.numeroCaixa = item.numeroCaixa;
                        receb.data = item.data;
                        receb.lojaId = item.lojaId;
                        receb.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        receb.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        receb.funcionarioId = item.funcionarioId;
                        receb.autorizadorId = item.autorizadorId;
                        receb.codigoImpressora = item.codigoImpressora;
                        receb.contadorDocumento = item.contadorDocumento;
                        receb.coo = item.coo;
                        receb.numeroEquipamento = item.numeroEquipamento;
                        receb.sequencialOperador = item.sequencialOperador;
                        receb.serieEquipamento = item.serieEquipamento;
                        receb.valor = item.valor;

                        if (item.finalizacoes != null)
                        {
                            foreach (var final in item.finalizacoes)
                            {
                                var finalC = _mapper.Map<FinalizacaoRecebimento>(final);
                                // The remote id is stored in FinalizacaoRecebimentoId, and id is reset to 0
                                // so the database assigns the key.
                                finalC.FinalizacaoRecebimentoId = final.id;
                                finalC.id = 0;
                                receb.finalizacoes.Add(finalC);
                            }

                        }

                        if (item.itensRecebimento != null)
                        {
                            foreach (var itensR in item.itensRecebimento)
                            {
                                var itensC =_mapper.Map<ItemRecebimento>(itensR);
                                // Same remapping as for finalizations: the remote id goes to
                                // ItemRecebimentoId and the local key is left for the database to
                                // assign.
                                itensC.ItemRecebimentoId = itensR.id;
                                itensC.id = 0;
                                receb.itensRecebimento.Add(itensC);
                            }

                        }
                        
                        _recebimentoRepositorio.Adicionar(receb);
                    }
                     recebimento += returnRest.count;
                }while(recebimento < returnRest.total);
                
            }catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //DevolucaoCupom
            try
            {
                // Coupon returns resume from the stored offset for this subscriber.
                var devolucaoCupom = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest =
                        ApiVarejoV1.PDVTrocasDevolucaoCupon(variable.accessToken, devolucaoCupom).Result;
                    foreach (var r in returnRest.items)
                    {
                        var devolucao = _mapper.Map<DevolucaoCupom>(r);
                        devolucao.idVarejoFacil = r.id;
                        devolucao.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucao);
                    }
                
                    devolucaoCupom += returnRest.count;
                
                }while(devolucaoCupom < returnRest.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Loja
            try
            {
                // Stores resume from the stored offset. Later, sales look up each store's CNPJ
                // from these rows, so this section has to run before the sales section.
                var loja = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.Loja(variable.accessToken, loja).Result;
                
                    foreach (var item in returnRest.items)
                    {
                        var lojaN = new Loja();
                        // Each id in locaisDaLojaId is saved as a separate LocaisDaLojaId child
                        // row. The list is iterated only when it is not null.
                        if (item.locaisDaLojaId != null)
                            foreach (var locaisIds in item.locaisDaLojaId)
                            {
                                var locaisN = new LocaisDaLojaId();
                                locaisN.idLoja = locaisIds;
                                lojaN.locaisDaLojaId.Add(locaisN);
                            }
                        lojaN.assinante = assinante;
                        lojaN.idVarejoFacil = item.id;
                        lojaN.agenteValidacao = item.agenteValidacao;
                        lojaN.aliquotaTotal = item.aliquotaTotal;
                        lojaN.atividadeEconomicaEnum = item.atividadeEconomica;
                        lojaN.ativo = item.ativo;
                        lojaN.bairro = item.bairro;
                        lojaN.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        lojaN.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        lojaN.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        lojaN.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        lojaN.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        lojaN.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        lojaN.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        lojaN.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        lojaN.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        lojaN.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        lojaN.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        lojaN.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        lojaN.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        lojaN.cei = item.cei;
                        lojaN.cep = item.cep;
                        lojaN.chaveDoServer = item.chaveDoServer;
                        lojaN.codigoIbge = item.codigoIbge;
                        lojaN.codigoPais = item.codigoPais;
                        lojaN.codReceitaCOFINS = item.codReceitaCOFINS;
                        lojaN.codReceitaICMS = item.codReceitaICMS;
                        lojaN.codReceitaICMSST = item.codReceitaICMSST;
                        lojaN.codReceitaPIS = item.codReceitaPIS;
                        lojaN.codRecolherICMSST = item.codRecolherICMSST;
                        lojaN.cofins = item.cofins;
                        lojaN.complemento = item.complemento;
                        lojaN.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        lojaN.conciliadora = item.conciliadora;
                        lojaN.contaDeEmailId = item.contaDeEmailId;
                        lojaN.controlaCartao = item.controlaCartao;
                        lojaN.controlaValidade = item.controlaValidade;
                        lojaN.cpp = item.cpp;
                        lojaN.crt = item.crt;
                        lojaN.csll = item.csll;
                        lojaN.descricaoMunicipio = item.descricaoMunicipio;
                        lojaN.ecommerce = item.ecommerce;
                        lojaN.email = item.email;
                        lojaN.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        lojaN.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        lojaN.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        lojaN.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        lojaN.faixaFinal = item.faixaFinal;
                        lojaN.faixaInicial = item.faixaInicial;
                        lojaN.fantasia = item.fantasia;
                        lojaN.faturamedoInicial = item.faturamedoInicial;
                        lojaN.fax = item.fax;
                        lojaN.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        lojaN.holdingId = item.holdingId;
                        lojaN.homePage = item.homePage;
                        lojaN.icms = item.icms;
                        lojaN.idExterno = item.idExterno;
                        lojaN.inscricaoMunicipal = item.inscricaoMunicipal;
                        lojaN.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        lojaN.ip = item.ip;
                        lojaN.ipi = item.ipi;
                        lojaN.irpj = item.irpj;
                        lojaN.iss = item.iss;
                        lojaN.logradouro = item.logradouro;
                        lojaN.matriz = item.matriz;
                        lojaN.meses = item.meses;
                        lojaN.metroQuadrado = item.metroQuadrado;
                        lojaN.mix = item.mix;
                        lojaN.nome = item.nome;
                        lojaN.numero = item.numero;
                        lojaN.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        lojaN.numeroDoDocumento = item.numeroDoDocumento;
                        lojaN.orgaoExpedidor = item.orgaoExpedidor;
                        lojaN.perfilFiscal = item.perfilFiscal;
                        lojaN.pis = item.pis;
                        lojaN.pontoReferencia = item.pontoReferencia;
                        lojaN.porta = item.porta;
                        lojaN.precoAplicado = item.precoAplicado;
                        lojaN.ramoAtuacaoId = item.ramoAtuacaoId;
                        lojaN.redeSocial = item.redeSocial;
                        lojaN.regimeEstadual = item.regimeEstadual;
                        lojaN.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        lojaN.regimeFederal = item.regimeFederal;
                        lojaN.regimeMunicipal = item.regimeMunicipal;
                        lojaN.sigla = item.sigla;
                        lojaN.suframa = item.suframa;
                        lojaN.telefone1 = item.telefone1;
                        lojaN.telefone2 = item.telefone2;
                        lojaN.tipo = item.tipo;
                        lojaN.tipoContribuinte = item.tipoContribuinte;
                        lojaN.tokenBRWS = item.tokenBRWS;
                        lojaN.tokenNetpoints = item.tokenNetpoints;
                        lojaN.twitter = item.twitter;
                        lojaN.uf = item.uf;
                        lojaN.validarIcms = item.validarIcms;
                        lojaN.validarPisCofins = item.validarPisCofins;
                        lojaN.versaoDoPDV = item.versaoDoPDV;
                        lojaN.versaoDoServer = item.versaoDoServer;
                        lojaN.versaoNFe = item.versaoNFe;
                        
                        _lojaRepositorio.Adicionar(lojaN);
                    }
        
                    loja += returnRest.count;
                }while(loja < returnRest.total);
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Preco
            try
            {
                // Prices resume from the stored offset and are saved through the mapper with the
                // remote id copied in.
                var vPreco = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.ProdutoPreco(variable.accessToken, vPreco).Result;
                    foreach (var re in returnRest.items)
                    {
                        var reP = _mapper.Map<Preco>(re);
                        reP.assinante = assinante;
                        reP.idVarejoFacil = re.id;
                        _precoRepositorio.Adicionar(reP);
                    }

                    vPreco += returnRest.count;

                } while (vPreco < returnRest.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Genero
            try
            {
                // Genres resume from the stored offset for this subscriber.
                var genero = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.ProdutoGenero(variable.accessToken, genero).Result;
                    foreach (var ge in returnRest.items)
                    {
                        var gen = _mapper.Map<Genero>(ge);
                        gen.idVarejoFacil = ge.id;
                        gen.assinante = assinante;
                        _generoRepositorio.Adicionar(gen);
                    }

                    genero += returnRest.count;

                } while (genero < returnRest.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            //Custo
            try
            {
                // Costs resume from the stored offset for this subscriber.
                var custo = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.ProdutoCusto(variable.accessToken, custo).Result;
                    foreach (var cus in returnRest.items)
                    {
                        var custoN = _mapper.Map<Custo>(cus);
                        custoN.idVarejoFacil = cus.id;
                        custoN.assinante = assinante;
                        _custoRepositorio.Adicionar(custoN);
                    }
                    
                    custo += returnRest.count;
                    
                    
                }while(custo < returnRest.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Produto
            try
            {
                // Products resume from the stored offset. Each product is copied field by field,
                // and its nested lists are copied after that.
                var produto = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse returnRest;
                do
                {
                    
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.ProdutoProduto(variable.accessToken, produto).Result;
                    foreach (var pr in returnRest.items)
                    {
        
                        var prod = new Produto();
                        prod.assinante = assinante;
                        prod.idVarejoFacil = pr.id;
                        prod.altura = pr.altura;
                        prod.ativoNoEcommerce = pr.ativoNoEcommerce;
                        prod.atualizaFamilia = pr.atualizaFamilia;
                        prod.baixaNaVendaComposto = pr.baixaNaVendaComposto;
                        prod.cest = pr.cest;
                        prod.codigoANP = pr.codigoANP;
                        prod.codigoInterno = pr.codigoInterno;
                        prod.comissaoCapitacao = pr.comissaoCapitacao;
                        prod.comissaoProducao = pr.comissaoProducao;
                        prod.comissaoVenda = pr.comissaoVenda;
                        prod.compoeTotalDaNota = pr.compoeTotalDaNota;
                        prod.composicao = pr.composicao;
                        prod.comprimento = pr.comprimento;
                        prod.controlaEstoque = pr.controlaEstoque;
                        prod.controlaNumeroSerie = pr.controlaNumeroSerie;
                        prod.controlaValidade = pr.controlaValidade;
                        prod.custoMedio = pr.custoMedio;
                        prod.dataAlteracao = pr.dataAlteracao;
                        prod.dataInclusao = pr.dataInclusao;
                        prod.dataSaida = pr.dataSaida;
                        prod.descontoMaximo1 = pr.descontoMaximo1;
                        prod.descontoMaximo2 = pr.descontoMaximo2;
                        prod.descontoMaximo3 = pr.descontoMaximo3;
                        prod.descricao = pr.descricao;
                        prod.descricaoReduzida = pr.descricaoReduzida;
                        prod.descricaoVariavel = pr.descricaoVariavel;
                        prod.diasDeSeguranca = pr.diasDeSeguranca;
                        prod.endereco = pr.endereco;
                        prod.enviaBalanca = pr.enviaBalanca;
                        prod.fatorBonificacao = pr.fatorBonificacao;
                        prod.fatorRendimentoCusto = pr.fatorRendimentoCusto;
                        prod.fatorRendimentoUnidade = pr.fatorRendimentoUnidade;
                        prod.finalidadeProduto = pr.finalidadeProduto;
                        prod.foraDeLinha = pr.foraDeLinha;
                        prod.fornecedorId = pr.fornecedorId;
                        prod.frenteLoja = pr.frenteLoja;
                        prod.funcionarioId = pr.funcionarioId;
                        prod.generoId = pr.generoId;
                        prod.grupoId = pr.grupoId;
                        prod.identificadorDeOrigem = pr.identificadorDeOrigem;
                        prod.idExterno = pr.idExterno;
                        prod.imagem = pr.imagem;
                        prod.incentivoZonaFranca = pr.incentivoZonaFranca;
                        prod.incidenciaIPI = pr.incidenciaIPI;
                        prod.indiceAT = pr.indiceAT;
                        prod.ipi = pr.ipi;
                        prod.itensEmbalagem = pr.itensEmbalagem;
                        prod.itensEmbalagemTransferencia = pr.itensEmbalagemTransferencia;
                        prod.itensEmbalagemVenda = pr.itensEmbalagemVenda;
                        prod.largura = pr.largura;
                        prod.localDeImpressaoId = pr.localDeImpressaoId;
                        prod.marcaId = pr.marcaId;
                        prod.medidaReferencial = pr.medidaReferencial;
                        prod.mix = pr.mix;
                        prod.modelo = pr.modelo;
                        prod.naturezaDeImpostoFederalId = pr.naturezaDeImpostoFederalId;
                        prod.naturezaId = pr.naturezaId;
                        prod.nomeclaturaMercosulExcecaoId = pr.nomeclaturaMercosulExcecaoId;
                        prod.nomeclaturaMercosulId = pr.nomeclaturaMercosulId;
                        prod.pagaComissao = pr.pagaComissao;
                        prod.percentualPerda = pr.percentualPerda;
                        prod.permiteDesconto = pr.permiteDesconto;
                        prod.pesoBruto = pr.pesoBruto;
                        prod.pesoLiquido = pr.pesoLiquido;
                        prod.pesoVariavel = pr.pesoVariavel;
                        prod.precoVariavel = pr.precoVariavel;
                        prod.producao = pr.producao;
                        prod.produtoDestinoId = pr.produtoDestinoId;
                        prod.qtdMaximaVenda = pr.qtdMaximaVenda;
                        prod.quantidadeComposto = pr.quantidadeComposto;
                        prod.quantidadeEtiqueta = pr.quantidadeEtiqueta;
                        prod.secaoId = pr.secaoId;
                        prod.situacaoFiscalId = pr.situacaoFiscalId;
                        prod.situacaoFiscalSaidaId = pr.situacaoFiscalSaidaId;
                        prod.subgrupoId = pr.subgrupoId;
                        prod.tabelaA = pr.tabelaA;
                        prod.textoDaReceita = pr.textoDaReceita;
                        prod.tipoAgregacao = pr.tipoAgregacao;
                        prod.tipoBonificacao = pr.tipoBonificacao;
                        prod.tipoFatorKit = pr.tipoFatorKit;
                        prod.tipoIPI = pr.tipoIPI;
                        prod.tributacaoId = pr.tributacaoId;
                        prod.unidadeDeCompra = pr.unidadeDeCompra;
                        prod.unidadeDeReferencia = pr.unidadeDeReferencia;
                        prod.unidadeDeTransferencia = pr.unidadeDeTransferencia;
                        prod.unidadeDeVenda = pr.unidadeDeVenda;
                        prod.validade = pr.validade;
                        prod.validadeMinima = pr.validadeMinima;
                        prod.valorAgregacao = pr.valorAgregacao;
                        prod.associacao = pr.associacao;
                        
                        
                        
                        // Each application id is wrapped in its own AplicacoesIds row. A null list
                        // adds nothing.
                        if (pr.aplicacoesIds != null)
                        {
                            foreach (var item in pr.aplicacoesIds)
                            {
                                var itens = new AplicacoesIds();
                                itens.aplicacoesIds = item;
                                prod.AplicacoesIds.Add(itens);
                            }

                        }

                        // Each characteristic id becomes one CaracteristicasIds child row.
                        if (pr.caracteristicasIds != null)
                        {
                            foreach (var item in pr.caracteristicasIds)
                            {
                                var itens = new CaracteristicasIds();
                                itens.caracteristicasIds = item;
                                prod.caracteristicasIds.Add(itens);
                            }

                        }

                        if (pr.componentes != null)
                        {
                            foreach (var item in pr.componentes)
                            {
                                var comp = _mapper.Map<Componente>(item);
                                // The remote component id moves to ComponenteId. The key is set to
                                // null so the database assigns one.
                                comp.ComponenteId = item.id;
                                comp.id = null;
                                prod.Componentes.Add(comp);
                            }

                        }

                        if (pr.regimesDoProduto != null)
                        {
                            foreach (var regimes in pr.regimesDoProduto)
                            {
                                // Regimes, tariff schedules and stock entries are mapped as they
                                // are, with no separate copy of the remote id.
                                var re = _mapper.Map<RegimeEstadualProduto>(regimes);
                                prod.RegimeEstadualProduto.Add(re);
                            }

                        }

                        if (pr.pautasDoProduto != null)
                        {
                            foreach (var pautas in pr.pautasDoProduto)
                            {
                                var p = _mapper.Map<PautaDoProduto>(pautas);
                                prod.PautaDoProduto.Add(p);                          
                            }

                        }

                        if (pr.estoqueDoProduto != null)
                        {
                            foreach (var item in pr.estoqueDoProduto)
                            {
                                var est = _mapper.Map<EstoqueDoProduto>(item);
                                prod.EstoqueDoProduto.Add(est);
                            }

                        }

                        if (pr.itensImpostosFederais != null)
                        {
                            foreach (var item in pr.itensImpostosFederais)
                            {
                                var impo = _mapper.Map<ItemImpostoFederal>(item);
                                // Same remapping as for components: the remote id goes to
                                // ItemImpostoFederalId and the key is set to null.
                                impo.ItemImpostoFederalId = item.id;
                                impo.id = null;
                                prod.ItemImpostoFederal.Add(impo);
                            }

                        }
                        
                        
                        
                        _produtoRepositorio.Adicionar(prod);
                    }
                    produto += returnRest.count;

                } while (produto < returnRest.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            //Secao
            try
            {
                // Sections, groups and subgroups share one try block. A failure in any of these
                // three steps skips the steps after it.
                var secao = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse returnRest;
                do
                {
                    
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.ProdutoSecao(variable.accessToken, secao).Result;
                    foreach (var secaoRest in returnRest.items)
                    {
                        var secaoNova = _mapper.Map<Secao>(secaoRest);
                        secaoNova.assinante = assinante;
                        // The remote id is stored as a string. The section is added only when
                        // ValidarId accepts that id for this subscriber, so a section already
                        // stored is not inserted again.
                        secaoNova.idVarejoFacil = Convert.ToString(secaoRest.id);
                        if (_secaoRepositorio.ValidarId(secaoNova.idVarejoFacil, secaoNova.assinante))
                        {
                            _secaoRepositorio.Adicionar(secaoNova);
                        }
                    }

                    secao += returnRest.count;

                } while (secao < returnRest.total);

                // Reads every stored section for this subscriber, including those saved on earlier
                // runs, and fetches the groups of each one. The repository call is awaited through
                // .Result.
                var listaSecao = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var item in listaSecao)
                {
                    // Group paging always starts at 0 for each section. Re-fetched groups are not
                    // inserted again, because ValidarId also checks them against the section.
                    var grupoPagina = 0;
                    GrupoResponse returnRestG;
                    do
                    {
                      
                        variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                        // Groups are requested per section, using the section's remote id as
                        // stored.
                        returnRestG = ApiVarejoV1.Grupo(variable.accessToken, item.idVarejoFacil, grupoPagina).Result;
                        foreach (var grupoRest in returnRestG.items)
                        {
                            var grupoNovo = _mapper.Map<Grupo>(grupoRest);
                            grupoNovo.assinante = assinante;
                            grupoNovo.idVarejoFacil = Convert.ToString(grupoRest.id);
                            // A group is identified by its remote id together with the subscriber
                            // and the section. The same group id under a different section is
                            // added as a separate row.
                            if (_grupoRepositorio.ValidarId(grupoNovo.idVarejoFacil, grupoNovo.assinante, grupoNovo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupoNovo);
                            }
                        }
                        
                        // Advances by the items received until it reaches the section's group
                        // total.
                        grupoPagina += returnRestG.count;
                        
                    } while (grupoPagina < returnRestG.total);
                    
                }
                
                // Loads every stored group for this subscriber, including older ones, so subgroups
                // are fetched for all of them.
                var listaGrupo = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
        
                foreach (var itemG in listaGrupo)
                {
                    var subgrupoPagina = 0;
                    SubGrupoResponse returnRestSG;
                    do
                    {
                        
                        variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                        // The subgroup request needs both the group's remote id and its section
                        // id, which is passed as a string.
                        returnRestSG = ApiVarejoV1.SubGrupo(variable.accessToken, itemG.idVarejoFacil,
                            Convert.ToString(itemG.secaoId), subgrupoPagina).Result;
                        foreach (var subgrupoRest in returnRestSG.items)
                        {
                            var subGrupoNovo = _mapper.Map<SubGrupo>(subgrupoRest);
                            subGrupoNovo.assinante = assinante;
                            subGrupoNovo.idVarejoFacil = Convert.ToString(subgrupoRest.id);
                            // A subgroup is added only when ValidarId accepts it for this
                            // subscriber and section.
                            if(_subGrupoRepositorio.ValidarId(subGrupoNovo.idVarejoFacil, subGrupoNovo.assinante, subGrupoNovo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupoNovo);
                            }
                        }

                        subgrupoPagina += returnRestSG.count;

                    } while (subgrupoPagina < returnRestSG.total);
                }

            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }

            //Venda
            try
            {
                // Sales resume from the stored offset and are requested 250 per page.
                var venda = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse returnRest;
                do
                {
                    variable = ApiRoutes.auth(ApiVarejo, usuario, senha);
                    returnRest = ApiVarejoV1.VendaCuponFiscal(variable.accessToken, venda,250).Result;
                    foreach (var item in returnRest.items)
                    {
                        var ven = new Venda();
                        ven.assinante = assinante;
                        ven.idVarejoFacil = item.id;
                        ven.data = item.data;
                        ven.lojaId = item.lojaId;
                        // The store's CNPJ is read from the stored stores and converted to a
                        // number. A value that cannot be converted throws, which ends the sales
                        // section partway through a page.
                        ven.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId,assinante));
                        ven.valor = item.valor;
                        ven.acrescimo = item.acrescimo;
                        ven.desconto = item.desconto;
                        ven.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        ven.valorItensCancelados = item.valorItensCancelados;
                        ven.dataVenda = item.dataVenda;
                        ven.hora = item.hora;
                        ven.cancelada = item.cancelada;
                        // Converts the subscriber's CNPJ to a number for every sale. A null
                        // subscriber throws here.
                        ven.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        ven.assinante = assinante;
                            
                        if (item.itensVenda != null)
                        {
                            foreach (var itensR in item.itensVenda)
                            {
                                var itensC =_mapper.Map<ItemVenda>(itensR);
                                itensC.ItemVendaId = itensR.id;
                                // Each item keeps its parent sale's remote id as well as its own
                                // remote id in ItemVendaId. Setting id to 0 leaves the key to the
                                // database.
                                itensC.idVarejoFacilVenda = ven.idVarejoFacil;
                                itensC.id = 0;
                                ven.itensVenda.Add(itensC);
                            }
                        }

                        _vendaRepositorio.Adicionar(ven);
                    }

                    // Offset grows by the number of sales received. With total 600, it goes 0 →
                    // 250 → 500 → 600.
                    venda += returnRest.count;
                    
                }while(venda < returnRest.total);
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            // 200 when every section worked; otherwise 400 with the messages of the sections that
            // failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
