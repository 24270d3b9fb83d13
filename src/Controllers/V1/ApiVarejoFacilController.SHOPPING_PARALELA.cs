using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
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
                var apiClient = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_PARALELA"]);
                var apiClient2 = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_PARALELA"] + "v1");
                var usuario = _configuration["VarejoFacilUsuario:SHOPPING_PARALELA"];
                var senha = _configuration["VarejoFacilSenha:SHOPPING_PARALELA"];
                var para = ApiRoutes.auth(apiClient, usuario, senha);

               
                Assinante retorno = null;
                // The message of each step below that fails; the answer reports them.
                var erros = new List<string>();

                #region Assinante 
                try
                {
                    var assinante = apiClient2.Assinante().Result;
                    retorno = _mapper.Map<Assinante>(assinante);
                    retorno.idVarejoFacil = assinante.id;
                    if(_assinanteRepositorio.ValidarId(retorno.idVarejoFacil,retorno))   
                    _assinanteRepositorio.Adicionar(retorno);

                    retorno = _assinanteRepositorio.ObterPorCNPJ(retorno.cnpj);
                }catch(Exception ex)
                {
                    return BadRequest(ex.Message);
                }
                #endregion

                #region Devolucao
                try
                {
                    int UltimoIDCOnsulta = _devolucaoRepositorio.PegarUltimoValor(retorno);
                    DevolucaoResponse pagamento = null;
            
                    do
                    {
                        
                        para = ApiRoutes.auth(apiClient, usuario, senha);
                        pagamento = apiClient2.FinanceiroMotivoDevolucao(para.accessToken, UltimoIDCOnsulta).Result;

                        foreach (var pagame in pagamento.items)
                        {
                            Devolucao dev = _mapper.Map<Devolucao>(pagame);
                            dev.idVarejoFacil = pagame.id;                      
                            dev.assinante = retorno;
                            _devolucaoRepositorio.Adicionar(dev);
                        }
                        UltimoIDCOnsulta = UltimoIDCOnsulta + pagamento.count;

                    } while (UltimoIDCOnsulta < pagamento.total);

                }
                catch(Exception ex)
                {
                    erros.Add(ex.Message);
                }
                
            #endregion

            #region CategoriaFinanceira
            try
            {
                int UltimoIDCOnsulta = _categoriaFinanceiraRepositorio.PegarUltimoValor(retorno);
                FinanceiroCategoriaResponse pagamento = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    pagamento = apiClient2.FinanceiroCategoria(para.accessToken, UltimoIDCOnsulta).Result;

                    foreach (var pagame in pagamento.items)
                    {
                        CategoriaFinanceira dev = _mapper.Map<CategoriaFinanceira>(pagame);                       
                        dev.assinante = retorno;
                        dev.idVarejoFacil = pagame.id;

                            _categoriaFinanceiraRepositorio.Adicionar(dev);
                        

                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + pagamento.count;

                } while (UltimoIDCOnsulta < pagamento.total);

                
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Pagamento
            try
            {
                int UltimoIDCOnsulta = _pagamentoRepositorio.PegarUltimoValor(retorno);
                PDVPagamentoResponse pagamento = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    pagamento = apiClient2.PDVPagamento(para.accessToken, UltimoIDCOnsulta,500).Result;

                    foreach (var pagame in pagamento.items)
                    {
                        Pagamento dev = new Pagamento();
                        dev.idVarejoFacil = pagame.id;
                        dev.assinante = retorno;
                        dev.autorizadorId = pagame.autorizadorId;
                        dev.codigoImpressora = pagame.codigoImpressora;
                        dev.contadorDocumento = pagame.contadorDocumento;
                        dev.coo = pagame.coo;
                        dev.data = pagame.data;
                        dev.dataHoraAberturaPagamento = pagame.dataHoraAberturaPagamento;
                        dev.dataHoraFechamentoPagamento = pagame.dataHoraFechamentoPagamento;
                        dev.funcionarioId = pagame.funcionarioId;
                        dev.hora = pagame.hora;
                        dev.idExterno = pagame.idExterno;
                        dev.lojaId = pagame.lojaId;
                        dev.numeroCaixa = pagame.numeroCaixa;
                        dev.numeroEquipamento = pagame.numeroEquipamento;
                        dev.sequencial = pagame.sequencial;
                        dev.sequencialOperador = pagame.sequencialOperador;
                        dev.serieEquipamento = pagame.serieEquipamento;
                        dev.valor = pagame.valor;

                        if (pagame.devolucoesDeCupomIds != null)
                        {
                            foreach (var dd in pagame.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento itenscompra = new DevolucaoPagamento();
                                itenscompra.IdDevolucao = dd;
                                dev.devolucoesDeCupomIds.Add(itenscompra);
                            }
                        }
                        if (pagame.finalizacoes != null)
                        {
                            foreach (var dd in pagame.finalizacoes)
                            {
                                FinalizacaoPagamento itenscompra = _mapper.Map<FinalizacaoPagamento>(dd);
                                itenscompra.FinalizacaoPagamentoId = dd.id;
                                itenscompra.id = 0;
                                dev.finalizacoes.Add(itenscompra);
                            }
                        }
                        if (pagame.itensPagamento != null)
                        {
                            foreach (var dd in pagame.itensPagamento)
                            {
                                ItemPagamento itenscompra = _mapper.Map<ItemPagamento>(dd);                             
                                dev.itensPagamento.Add(itenscompra);
                            }
                        }
                        _pagamentoRepositorio.Adicionar(dev);

                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + pagamento.count;

                } while (UltimoIDCOnsulta < pagamento.total);

             
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region Recebimento
            try
            {
                int UltimoIDCOnsulta = _recebimentoRepositorio.PegarUltimoValor(retorno);
                PDVRecebimentoResponse recebimentoResponse = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    recebimentoResponse = apiClient2.PDVRecebimento(para.accessToken, UltimoIDCOnsulta).Result;

                    foreach (var Receb in recebimentoResponse.items)
                    {
                        Recebimento Receive = new Recebimento();
                        Receive.assinante = retorno;
                        Receive.RecebimentoId = null;
                        Receive.idVarejoFacil = Receb.id;
                        Receive.idExterno = Receb.idExterno;
                        Receive.sequencial = Receb.sequencial;
                        Receive.numeroCaixa = Receb.numeroCaixa;
                        Receive.data = Receb.data;
                        Receive.lojaId = Receb.lojaId;
                        Receive.dataHoraAberturaRecebimento = Receb.dataHoraAberturaRecebimento;
                        Receive.dataHoraFechamentoRecebimento = Receb.dataHoraFechamentoRecebimento;
                        Receive.funcionarioId = Receb.funcionarioId;
                        Receive.autorizadorId = Receb.autorizadorId;
                        Receive.codigoImpressora = Receb.codigoImpressora;
                        Receive.contadorDocumento = Receb.contadorDocumento;
                        Receive.coo = Receb.coo;
                        Receive.numeroEquipamento = Receb.numeroEquipamento;
                        Receive.sequencialOperador = Receb.sequencialOperador;
                        Receive.serieEquipamento = Receb.serieEquipamento;
                        Receive.valor = Receb.valor;
                        if (Receb.finalizacoes != null)
                        {
                            foreach (var dd in Receb.finalizacoes)
                            {
                                FinalizacaoRecebimento itenscompra = _mapper.Map<FinalizacaoRecebimento>(dd);
                                itenscompra.FinalizacaoRecebimentoId = dd.id;
                                itenscompra.id = 0;
                                Receive.finalizacoes.Add(itenscompra);
                            }
                        }
                        if (Receb.itensRecebimento != null)
                        {
                            foreach (var dd in Receb.itensRecebimento)
                            {
                                ItemRecebimento itenscompra = _mapper.Map<ItemRecebimento>(dd);
                                itenscompra.ItemRecebimentoId = dd.id;
                                itenscompra.id = 0;                               
                                Receive.itensRecebimento.Add(itenscompra);
                            }
                        }
                        _recebimentoRepositorio.Adicionar(Receive);

                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + recebimentoResponse.count;

                } while (UltimoIDCOnsulta < recebimentoResponse.total);


            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region DevolucaoCupon
            try
            {
                int UltimoIDCOnsulta = _devolucaoCupomRepositorio.PegarUltimoValor(retorno);
                DevolucaoCupomResponse devolutiva = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    devolutiva = apiClient2.PDVTrocasDevolucaoCupon(para.accessToken, UltimoIDCOnsulta).Result;

                    foreach (var devolut in devolutiva.items)
                    {
                        DevolucaoCupom Devol = _mapper.Map<DevolucaoCupom>(devolut);
                        Devol.idVarejoFacil = devolut.id;
                        Devol.assinante = retorno;
                 
                            _devolucaoCupomRepositorio.Adicionar(Devol);

                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + devolutiva.count;

                } while (UltimoIDCOnsulta < devolutiva.total);

               
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region Loja
            try
            {
                int UltimoIDCOnsulta = _lojaRepositorio.PegarUltimoValor(retorno);
                LojaResponse loja = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    loja = apiClient2.Loja(para.accessToken, UltimoIDCOnsulta).Result;

                    foreach (var item in loja.items)
                    {
                        Loja lo = new Loja();
                        if (item.locaisDaLojaId != null)
                            foreach (var itemlocal in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId localdaloja = new LocaisDaLojaId();
                                localdaloja.idLoja = itemlocal;
                                lo.locaisDaLojaId.Add(localdaloja);
                            }
                        
                        
                                 
                        lo.assinante = retorno;
                        lo.idVarejoFacil = item.id;
                        lo.agenteValidacao = item.agenteValidacao;
                        lo.aliquotaTotal = item.aliquotaTotal;
                        lo.atividadeEconomicaEnum = item.atividadeEconomica;
                        lo.ativo = item.ativo;
                        lo.bairro = item.bairro;
                        lo.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        lo.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        lo.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        lo.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        lo.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        lo.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        lo.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        lo.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        lo.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        lo.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        lo.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        lo.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        lo.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        lo.cei = item.cei;
                        lo.cep = item.cep;
                        lo.chaveDoServer = item.chaveDoServer;
                        lo.codigoIbge = item.codigoIbge;
                        lo.codigoPais = item.codigoPais;
                        lo.codReceitaCOFINS = item.codReceitaCOFINS;
                        lo.codReceitaICMS = item.codReceitaICMS;
                        lo.codReceitaICMSST = item.codReceitaICMSST;
                        lo.codReceitaPIS = item.codReceitaPIS;
                        lo.codRecolherICMSST = item.codRecolherICMSST;
                        lo.cofins = item.cofins;
                        lo.complemento = item.complemento;
                        lo.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        lo.conciliadora = item.conciliadora;
                        lo.contaDeEmailId = item.contaDeEmailId;
                        lo.controlaCartao = item.controlaCartao;
                        lo.controlaValidade = item.controlaValidade;
                        lo.cpp = item.cpp;
                        lo.crt = item.crt;
                        lo.csll = item.csll;
                        lo.descricaoMunicipio = item.descricaoMunicipio;
                        lo.ecommerce = item.ecommerce;
                        lo.email = item.email;
                        lo.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        lo.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        lo.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        lo.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        lo.faixaFinal = item.faixaFinal;
                        lo.faixaInicial = item.faixaInicial;
                        lo.fantasia = item.fantasia;
                        lo.faturamedoInicial = item.faturamedoInicial;
                        lo.fax = item.fax;
                        lo.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        lo.holdingId = item.holdingId;
                        lo.homePage = item.homePage;
                        lo.icms = item.icms;
                        lo.idExterno = item.idExterno;
                        lo.inscricaoMunicipal = item.inscricaoMunicipal;
                        lo.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        lo.ip = item.ip;
                        lo.ipi = item.ipi;
                        lo.irpj = item.irpj;
                        lo.iss = item.iss;
                        lo.logradouro = item.logradouro;
                        lo.matriz = item.matriz;
                        lo.meses = item.meses;
                        lo.metroQuadrado = item.metroQuadrado;
                        lo.mix = item.mix;
                        lo.nome = item.nome;
                        lo.numero = item.numero;
                        lo.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        lo.numeroDoDocumento = item.numeroDoDocumento;
                        lo.orgaoExpedidor = item.orgaoExpedidor;
                        lo.perfilFiscal = item.perfilFiscal;
                        lo.pis = item.pis;
                        lo.pontoReferencia = item.pontoReferencia;
                        lo.porta = item.porta;
                        lo.precoAplicado = item.precoAplicado;
                        lo.ramoAtuacaoId = item.ramoAtuacaoId;
                        lo.redeSocial = item.redeSocial;
                        lo.regimeEstadual = item.regimeEstadual;
                        lo.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        lo.regimeFederal = item.regimeFederal;
                        lo.regimeMunicipal = item.regimeMunicipal;
                        lo.sigla = item.sigla;
                        lo.suframa = item.suframa;
                        lo.telefone1 = item.telefone1;
                        lo.telefone2 = item.telefone2;
                        lo.tipo = item.tipo;
                        lo.tipoContribuinte = item.tipoContribuinte;
                        lo.tokenBRWS = item.tokenBRWS;
                        lo.tokenNetpoints = item.tokenNetpoints;
                        lo.twitter = item.twitter;
                        lo.uf = item.uf;
                        lo.validarIcms = item.validarIcms;
                        lo.validarPisCofins = item.validarPisCofins;
                        lo.versaoDoPDV = item.versaoDoPDV;
                        lo.versaoDoServer = item.versaoDoServer;
                        lo.versaoNFe = item.versaoNFe;

                        _lojaRepositorio.Adicionar(lo);


                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + loja.count;

                } while (UltimoIDCOnsulta < loja.total);


            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoPreco
            try
            {
                int UltimoIDCOnsulta = _precoRepositorio.PegarUltimoValor(retorno);
                PrecoResponse preco = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    preco = apiClient2.ProdutoPreco(para.accessToken, UltimoIDCOnsulta).Result;

                    foreach (var pre in preco.items)
                    {
                        Preco pr = _mapper.Map<Preco>(pre);
                        pr.assinante = retorno;
                        pr.idVarejoFacil = pre.id;
                      
                            _precoRepositorio.Adicionar(pr);

                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + preco.count;

                } while (UltimoIDCOnsulta < preco.total);

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoGenero
            try
            {
                int UltimoIDCOnsulta = _generoRepositorio.PegarUltimoValor(retorno);
                GeneroResponse preco = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    preco = apiClient2.ProdutoGenero(para.accessToken, UltimoIDCOnsulta).Result;

                    foreach (var pre in preco.items)
                    {
                        Genero pr = _mapper.Map<Genero>(pre);
                        pr.idVarejoFacil = pre.id;
                        pr.assinante = retorno;
                        _generoRepositorio.Adicionar(pr);

                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + preco.count;

                } while (UltimoIDCOnsulta < preco.total);

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoCusto
            try
            {
                int UltimoIDCOnsulta = _custoRepositorio.PegarUltimoValor(retorno);
                CustoResponse custo = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    custo = apiClient2.ProdutoCusto(para.accessToken, UltimoIDCOnsulta).Result;

                    foreach (var cust in custo.items)
                    {
                        Custo pr = _mapper.Map<Custo>(cust);
                        pr.idVarejoFacil = cust.id;
                        pr.assinante = retorno;
                        _custoRepositorio.Adicionar(pr);

                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + custo.count;

                } while (UltimoIDCOnsulta < custo.total);

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoProduto
            try
            {
                int UltimoExterno = _produtoRepositorio.PegarUltimoValor(retorno);
                ProdutoResponse produto = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    produto = apiClient2.ProdutoProduto(para.accessToken, UltimoExterno).Result;

                    foreach (var itemproduto in produto.items)
                    {
                        Produto prodExterno = new Produto();
                        prodExterno.assinante = retorno;
                        prodExterno.idVarejoFacil = itemproduto.id;
                        prodExterno.altura = itemproduto.altura;
                        prodExterno.ativoNoEcommerce = itemproduto.ativoNoEcommerce;
                        prodExterno.atualizaFamilia = itemproduto.atualizaFamilia;
                        prodExterno.baixaNaVendaComposto = itemproduto.baixaNaVendaComposto;
                        prodExterno.cest = itemproduto.cest;
                        prodExterno.codigoANP = itemproduto.codigoANP;
                        prodExterno.codigoInterno = itemproduto.codigoInterno;
                        prodExterno.comissaoCapitacao = itemproduto.comissaoCapitacao;
                        prodExterno.comissaoProducao = itemproduto.comissaoProducao;
                        prodExterno.comissaoVenda = itemproduto.comissaoVenda;
                        prodExterno.compoeTotalDaNota = itemproduto.compoeTotalDaNota;
                        prodExterno.composicao = itemproduto.composicao;
                        prodExterno.comprimento = itemproduto.comprimento;
                        prodExterno.controlaEstoque = itemproduto.controlaEstoque;
                        prodExterno.controlaNumeroSerie = itemproduto.controlaNumeroSerie;
                        prodExterno.controlaValidade = itemproduto.controlaValidade;
                        prodExterno.custoMedio = itemproduto.custoMedio;
                        prodExterno.dataAlteracao = itemproduto.dataAlteracao;
                        prodExterno.dataInclusao = itemproduto.dataInclusao;
                        prodExterno.dataSaida = itemproduto.dataSaida;
                        prodExterno.descontoMaximo1 = itemproduto.descontoMaximo1;
                        prodExterno.descontoMaximo2 = itemproduto.descontoMaximo2;
                        prodExterno.descontoMaximo3 = itemproduto.descontoMaximo3;
                        prodExterno.descricao = itemproduto.descricao;
                        prodExterno.descricaoReduzida = itemproduto.descricaoReduzida;
                        prodExterno.descricaoVariavel = itemproduto.descricaoVariavel;
                        prodExterno.diasDeSeguranca = itemproduto.diasDeSeguranca;
                        prodExterno.endereco = itemproduto.endereco;
                        prodExterno.enviaBalanca = itemproduto.enviaBalanca;
                        prodExterno.fatorBonificacao = itemproduto.fatorBonificacao;
                        prodExterno.fatorRendimentoCusto = itemproduto.fatorRendimentoCusto;
                        prodExterno.fatorRendimentoUnidade = itemproduto.fatorRendimentoUnidade;
                        prodExterno.finalidadeProduto = itemproduto.finalidadeProduto;
                        prodExterno.foraDeLinha = itemproduto.foraDeLinha;
                        prodExterno.fornecedorId = itemproduto.fornecedorId;
                        prodExterno.frenteLoja = itemproduto.frenteLoja;
                        prodExterno.funcionarioId = itemproduto.funcionarioId;
                        prodExterno.generoId = itemproduto.generoId;
                        prodExterno.grupoId = itemproduto.grupoId;
                        prodExterno.identificadorDeOrigem = itemproduto.identificadorDeOrigem;
                        prodExterno.idExterno = itemproduto.idExterno;
                        prodExterno.imagem = itemproduto.imagem;
                        prodExterno.incentivoZonaFranca = itemproduto.incentivoZonaFranca;
                        prodExterno.incidenciaIPI = itemproduto.incidenciaIPI;
                        prodExterno.indiceAT = itemproduto.indiceAT;
                        prodExterno.ipi = itemproduto.ipi;
                        prodExterno.itensEmbalagem = itemproduto.itensEmbalagem;
                        prodExterno.itensEmbalagemTransferencia = itemproduto.itensEmbalagemTransferencia;
                        prodExterno.itensEmbalagemVenda = itemproduto.itensEmbalagemVenda;
                        prodExterno.largura = itemproduto.largura;
                        prodExterno.localDeImpressaoId = itemproduto.localDeImpressaoId;
                        prodExterno.marcaId = itemproduto.marcaId;
                        prodExterno.medidaReferencial = itemproduto.medidaReferencial;
                        prodExterno.mix = itemproduto.mix;
                        prodExterno.modelo = itemproduto.modelo;
                        prodExterno.naturezaDeImpostoFederalId = itemproduto.naturezaDeImpostoFederalId;
                        prodExterno.naturezaId = itemproduto.naturezaId;
                        prodExterno.nomeclaturaMercosulExcecaoId = itemproduto.nomeclaturaMercosulExcecaoId;
                        prodExterno.nomeclaturaMercosulId = itemproduto.nomeclaturaMercosulId;
                        prodExterno.pagaComissao = itemproduto.pagaComissao;
                        prodExterno.percentualPerda = itemproduto.percentualPerda;
                        prodExterno.permiteDesconto = itemproduto.permiteDesconto;
                        prodExterno.pesoBruto = itemproduto.pesoBruto;
                        prodExterno.pesoLiquido = itemproduto.pesoLiquido;
                        prodExterno.pesoVariavel = itemproduto.pesoVariavel;
                        prodExterno.precoVariavel = itemproduto.precoVariavel;
                        prodExterno.producao = itemproduto.producao;
                        prodExterno.produtoDestinoId = itemproduto.produtoDestinoId;
                        prodExterno.qtdMaximaVenda = itemproduto.qtdMaximaVenda;
                        prodExterno.quantidadeComposto = itemproduto.quantidadeComposto;
                        prodExterno.quantidadeEtiqueta = itemproduto.quantidadeEtiqueta;
                        prodExterno.secaoId = itemproduto.secaoId;
                        prodExterno.situacaoFiscalId = itemproduto.situacaoFiscalId;
                        prodExterno.situacaoFiscalSaidaId = itemproduto.situacaoFiscalSaidaId;
                        prodExterno.subgrupoId = itemproduto.subgrupoId;
                        prodExterno.tabelaA = itemproduto.tabelaA;
                        prodExterno.textoDaReceita = itemproduto.textoDaReceita;
                        prodExterno.tipoAgregacao = itemproduto.tipoAgregacao;
                        prodExterno.tipoBonificacao = itemproduto.tipoBonificacao;
                        prodExterno.tipoFatorKit = itemproduto.tipoFatorKit;
                        prodExterno.tipoIPI = itemproduto.tipoIPI;
                        prodExterno.tributacaoId = itemproduto.tributacaoId;
                        prodExterno.unidadeDeCompra = itemproduto.unidadeDeCompra;
                        prodExterno.unidadeDeReferencia = itemproduto.unidadeDeReferencia;
                        prodExterno.unidadeDeTransferencia = itemproduto.unidadeDeTransferencia;
                        prodExterno.unidadeDeVenda = itemproduto.unidadeDeVenda;
                        prodExterno.validade = itemproduto.validade;
                        prodExterno.validadeMinima = itemproduto.validadeMinima;
                        prodExterno.valorAgregacao = itemproduto.valorAgregacao;
                        prodExterno.associacao = itemproduto.associacao;

                        //infos anexo
                        #region AplicacoesIds
                        if (itemproduto.aplicacoesIds != null)
                        {
                            foreach (var dd in itemproduto.aplicacoesIds)
                            {
                                AplicacoesIds itenscompra = new AplicacoesIds();
                                itenscompra.aplicacoesIds = dd;
                                prodExterno.AplicacoesIds.Add(itenscompra);
                            }
                        }
                        #endregion
                        #region CaracteristicasIds
                        if (itemproduto.caracteristicasIds != null)
                        {
                            foreach (var dd in itemproduto.caracteristicasIds)
                            {
                                CaracteristicasIds itenscompra = new CaracteristicasIds();
                                itenscompra.caracteristicasIds = dd;
                                prodExterno.caracteristicasIds.Add(itenscompra);
                            }
                        }
                        #endregion
                        #region Componentes
                        if (itemproduto.componentes != null)
                        {
                            foreach (var dd in itemproduto.componentes)
                            {
                                Componente itenscompra = _mapper.Map<Componente>(dd);
                                itenscompra.ComponenteId = dd.id;
                                itenscompra.id = null;
                                prodExterno.Componentes.Add(itenscompra);
                            }
                        }
                        #endregion
                        #region RegimeDoproduto
                        if (itemproduto.regimesDoProduto != null)
                        {
                            foreach (var dd in itemproduto.regimesDoProduto)
                            {
                                RegimeEstadualProduto itenscompra = _mapper.Map<RegimeEstadualProduto>(dd);                                
                                prodExterno.RegimeEstadualProduto.Add(itenscompra);
                            }
                        }
                        #endregion
                        #region PautasDoProduto
                        if (itemproduto.pautasDoProduto != null)
                        {
                            foreach (var dd in itemproduto.pautasDoProduto)
                            {
                                PautaDoProduto itenscompra = _mapper.Map<PautaDoProduto>(dd);
                                prodExterno.PautaDoProduto.Add(itenscompra);
                            }
                        }
                        #endregion
                        #region EstoqueDoProduto
                        if (itemproduto.estoqueDoProduto != null)
                        {
                            foreach (var dd in itemproduto.estoqueDoProduto)
                            {
                                EstoqueDoProduto itenscompra = _mapper.Map<EstoqueDoProduto>(dd);                              
                                prodExterno.EstoqueDoProduto.Add(itenscompra);
                            }
                        }
                        #endregion
                        #region ItensImpostosFederais
                        if (itemproduto.itensImpostosFederais != null)
                        {
                            foreach (var dd in itemproduto.itensImpostosFederais)
                            {
                                ItemImpostoFederal itenscompra = _mapper.Map<ItemImpostoFederal>(dd);
                                itenscompra.ItemImpostoFederalId = dd.id;
                                itenscompra.id = null;
                                prodExterno.ItemImpostoFederal.Add(itenscompra);
                            }
                        }
                        #endregion

                      
                            _produtoRepositorio.Adicionar(prodExterno);


                    }
                    UltimoExterno = UltimoExterno + produto.count;

                } while (UltimoExterno < produto.total);
                

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region ProdutoSecao
            try
            {
                int UltimoIDCOnsulta = _secaoRepositorio.PegarUltimoValor(retorno);
                SecaoResponse secao = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    secao = apiClient2.ProdutoSecao(para.accessToken, UltimoIDCOnsulta).Result;

                    foreach (var se in secao.items)
                    {
                        Secao sec = _mapper.Map<Secao>(se);
                        sec.assinante = retorno;
                        sec.idVarejoFacil = Convert.ToString(se.id);
                        if (_secaoRepositorio.ValidarId(sec.idVarejoFacil, sec.assinante))
                        {
                            _secaoRepositorio.Adicionar(sec);
                        }
                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + secao.count;

                } while (UltimoIDCOnsulta < secao.total);

                var retornoSecao = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == retorno).ToList();



                foreach(var item in retornoSecao)
                {
                    int UltimoIDCOnsultaGrupo = 0;
                    GrupoResponse grupo = null;
                    do
                    {
                        para = ApiRoutes.auth(apiClient, usuario, senha);
                        grupo = apiClient2.Grupo(para.accessToken, item.idVarejoFacil, UltimoIDCOnsultaGrupo).Result;

                        foreach (var se in grupo.items)
                        {
                            Grupo sec = _mapper.Map<Grupo>(se);
                            sec.assinante = retorno;
                            sec.idVarejoFacil = Convert.ToString(se.id);
                            if (_grupoRepositorio.ValidarId(sec.idVarejoFacil, sec.assinante, sec.secaoId))
                            {
                                _grupoRepositorio.Adicionar(sec);
                            }
                        }
                        UltimoIDCOnsultaGrupo = UltimoIDCOnsultaGrupo + grupo.count;

                    } while (UltimoIDCOnsultaGrupo < grupo.total);
                }
                
                var retornoGrupo = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == retorno).ToList();


                foreach(var itemgrupo in retornoGrupo)
                {
                    int UltimoIDCOnsultaSubGrupo = 0;
                    SubGrupoResponse grupo = null;
                    do
                    {
                        para = ApiRoutes.auth(apiClient, usuario, senha);
                        grupo = apiClient2.SubGrupo(para.accessToken, itemgrupo.idVarejoFacil, Convert.ToString(itemgrupo.secaoId), UltimoIDCOnsultaSubGrupo).Result;

                        foreach (var se in grupo.items)
                        {
                            SubGrupo sec = _mapper.Map<SubGrupo>(se);
                            sec.assinante = retorno;
                            sec.idVarejoFacil = Convert.ToString(se.id);
                            if (_subGrupoRepositorio.ValidarId(sec.idVarejoFacil, sec.assinante,sec.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(sec);
                            }
                        }
                        UltimoIDCOnsultaSubGrupo = UltimoIDCOnsultaSubGrupo + grupo.count;

                    } while (UltimoIDCOnsultaSubGrupo < grupo.total);
                }

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            #endregion

            #region venda

            try
            {
                int UltimoIDCOnsulta = _vendaRepositorio.PegarUltimoValor(retorno);
                VendaResponse venda = null;

                do
                {

                    para = ApiRoutes.auth(apiClient, usuario, senha);
                    venda = apiClient2.VendaCuponFiscal(para.accessToken, UltimoIDCOnsulta,250).Result;

                    foreach(var venf in venda.items)
                    {
                        Venda ven = new Venda();
                        ven.assinante = retorno;
                        ven.idVarejoFacil = venf.id;
                        ven.data = venf.data;
                        ven.lojaId = venf.lojaId;
                        ven.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(venf.lojaId,retorno));
                        ven.valor = venf.valor;
                        ven.acrescimo = venf.acrescimo;
                        ven.desconto = venf.desconto;
                        ven.qtdUnidadesCanceladas = venf.qtdUnidadesCanceladas;
                        ven.valorItensCancelados = venf.valorItensCancelados;
                        ven.dataVenda = venf.dataVenda;
                        ven.hora = venf.hora;
                        ven.cancelada = venf.cancelada;
                        ven.assinanteCNPJ = Convert.ToInt64(retorno.cnpj);
                        ven.assinante = retorno;
                        if(venf.itensVenda!= null)
                        {
                          foreach(var vv in venf.itensVenda)
                        {
                            ItemVenda itenscompra = _mapper.Map<ItemVenda>(vv);
                            itenscompra.ItemVendaId = vv.id;
                            itenscompra.idVarejoFacilVenda = ven.idVarejoFacil;
                            itenscompra.id = 0;
                            ven.itensVenda.Add(itenscompra);
                        }
                        }
                        

                        _vendaRepositorio.Adicionar(ven);
                    }
                    UltimoIDCOnsulta = UltimoIDCOnsulta + venda.count;

                } while (UltimoIDCOnsulta < venda.total);

                
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion
            return erros.Count == 0 ? Ok() : BadRequest(erros);
            }
        
    }
}
