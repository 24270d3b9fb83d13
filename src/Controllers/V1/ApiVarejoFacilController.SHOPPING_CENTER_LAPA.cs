using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using APICalsarex.Contratos.V1;
using APICalsarex.Contratos.V1.Responses;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Controllers.V1Mapper;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        
        [HttpGet("api/APIVarejoFacilSHOPPING_CENTER_LAPA")]
        public ActionResult APIVarejoFacilSHOPPING_CENTER_LAPA()
        {
            var consumo = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_CENTER_LAPA"] + "v1");
            var consumoLogin = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_CENTER_LAPA"]);
            

            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_CENTER_LAPA"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_CENTER_LAPA"];
            var login = ApiRoutes.auth(consumoLogin,usuario,senha);

            
            Assinante assinante = null; 

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                var assinanteResponse = consumo.Assinante().Result;
                assinante = _mapper.Map<Assinante>(assinanteResponse);
                assinante.idVarejoFacil = assinanteResponse.id;

                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil,assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
                
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }
            
            
            //////////////////////////////////////////////////////////////////////////////
            /// :: DEVOLUÇÕES :: ////////////////////////////////////////////////////////
            //////////////////////////////////////////////////////////////////////////////
            try
            {
                
                int vlUltimo = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoResponse = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    devolucaoResponse = consumo.FinanceiroMotivoDevolucao(login.accessToken, vlUltimo).Result;   
                    foreach(itemDevolucao item in devolucaoResponse.items)
                    {
                        
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                        
                    }
                    
                    vlUltimo = vlUltimo + devolucaoResponse.count;
                    
                } while (vlUltimo < devolucaoResponse.total);    
          
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            ////////////////////////////////////////////////////////////////////////////////
            //// :: Financeiro Categoria :: ///////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                int vlUltimo = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse financeiroResponse = null;
                do
                {

                
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    financeiroResponse = consumo.FinanceiroCategoria(login.accessToken, vlUltimo).Result;   
                    foreach(itemFinanceiro item in financeiroResponse.items)
                    {
                        
                        CategoriaFinanceira financeiro = _mapper.Map<CategoriaFinanceira>(item);
                        financeiro.idVarejoFacil = item.id;
                        financeiro.assinante = assinante;
                        _categoriaFinanceiraRepositorio.Adicionar(financeiro);
                        
                    }
                    
                    vlUltimo = vlUltimo + financeiroResponse.count;
                } while (vlUltimo < financeiroResponse.total);    
                
                
              
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            
            
            //////////////////////////////////////////////////////////////////////////////
            /// :: PAGAMENTO :: ////////////////////////////////////////////////////////
            //////////////////////////////////////////////////////////////////////////////
            try
            {
                int vlUltimo = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pdvp = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    pdvp = consumo.PDVPagamento(login.accessToken, vlUltimo, 500).Result;   
                    foreach (PagamentoItemResponse item in pdvp.items)
                    {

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
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach(int ret in item.devolucoesDeCupomIds )
                            {
                                DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = ret;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }    
                        }
                        
                        if (item.finalizacoes != null)
                        {     
                            foreach (FinalizacaoPagamentoResponse resp in item.finalizacoes)
                            {
                                FinalizacaoPagamento finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(resp);
                                finalizacaoPagamento.FinalizacaoPagamentoId = resp.id;
                                finalizacaoPagamento.id = 0;
                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }
                        
                        if (item.itensPagamento != null)
                        {     
                            foreach (ItemPagamentoResponse resp in item.itensPagamento)
                            {
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(resp);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
                        
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    vlUltimo = vlUltimo + pdvp.count;
                } while (vlUltimo < pdvp.total);
                
                

            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            ///
            ///RECEBIMENTO
            ///
            try
            {
                int vlUltimo = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse pdvp = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    pdvp = consumo.PDVRecebimento(login.accessToken, vlUltimo).Result;   
                    foreach (RecebimentoItem item in pdvp.items)
                    {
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
                            foreach (FinalizacaoRecebimentoResponse resp in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(resp);
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = resp.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }
                        
                        if (item.itensRecebimento != null)
                        {
                            foreach (ItemRecebimentoResponse resp in item.itensRecebimento)
                            {
                                ItemRecebimento itensRecebimento = _mapper.Map<ItemRecebimento>(resp);
                                itensRecebimento.ItemRecebimentoId = resp.id;
                                itensRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itensRecebimento);
                            }
                        }
                        
                        
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    vlUltimo = vlUltimo + pdvp.count;
                } while (vlUltimo < pdvp.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
            
                int vlUltimo = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse dv = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    dv = consumo.PDVTrocasDevolucaoCupon(login.accessToken, vlUltimo).Result;   
                    foreach(itemDevolucaoCupom item in dv.items)
                    {
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);    
                        
                    }
                    
                    vlUltimo = vlUltimo + dv.count;
                } while (vlUltimo < dv.total);    

            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            ////////////////////////////////////////////////////////////////////////////////
            //// :: LOJA :: ///////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                int vlUltimo = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse vendas = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    vendas = consumo.Loja(login.accessToken, vlUltimo).Result;   
                    foreach(ItemLoja item in vendas.items)
                    {
                        Loja loja = new Loja();
                        if (item.locaisDaLojaId != null)
                            foreach (int i in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId teste = new LocaisDaLojaId();
                                teste.idLoja = i;
                            
                                loja.locaisDaLojaId.Add(teste);
                            }
                        
                        loja.assinante = assinante;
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

                        _lojaRepositorio.Adicionar(loja);
                    }
                    vlUltimo = vlUltimo + vendas.count;
                } while (vlUltimo < vendas.total);    
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            


            ////////////////////////////////////////////////////////////////////////////////
            //// :: PRECO :: //////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                int vlUltimo = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse preco = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    preco = consumo.ProdutoPreco(login.accessToken, vlUltimo).Result;
                    foreach (itemPreco item in preco.items)
                    {
                        Preco prc = _mapper.Map<Preco>(item);
                        prc.assinante = assinante;
                        prc.idVarejoFacil = item.id;

                        _precoRepositorio.Adicionar(prc);

                    }

                    vlUltimo = vlUltimo + preco.count;
                } while (vlUltimo < preco.total);    
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            

            ////////////////////////////////////////////////////////////////////////////////
            //// :: GENERO :: /////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                int vlUltimo = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse genero = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    genero = consumo.ProdutoGenero(login.accessToken, vlUltimo).Result;
                    foreach (itemGenero item in genero.items)
                    {
                        Genero gnr = _mapper.Map<Genero>(item);
                        gnr.idVarejoFacil = item.id;
                        gnr.assinante = assinante;

                        _generoRepositorio.Adicionar(gnr);

                    }

                    vlUltimo = vlUltimo + genero.count;
                } while (vlUltimo < genero.total);
                
                
               
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            


            ////////////////////////////////////////////////////////////////////////////////
            //// :: CUSTO :: //////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                int vlUltimo = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custo = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    custo = consumo.ProdutoCusto(login.accessToken, vlUltimo).Result;
                    foreach (itemCusto item in custo.items)
                    {
                        Custo cst = _mapper.Map<Custo>(item);
                        cst.idVarejoFacil = item.id;
                        cst.assinante = assinante;

                        _custoRepositorio.Adicionar(cst);
                    }

                    vlUltimo = vlUltimo + custo.count;
                } while (vlUltimo < custo.total);
                
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            
            ////////////////////////////////////////////////////////////////////////////////
            //// :: PRODUTO :: ////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////    
            try
            {
                int vlUltimo = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse prod = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    prod = consumo.ProdutoProduto(login.accessToken, vlUltimo).Result;
                    foreach (itemProduto item in prod.items)
                    {
                        Produto prd = new Produto();
                        prd.assinante = assinante;
                        prd.idVarejoFacil = item.id;
                        prd.altura = item.altura;
                        prd.ativoNoEcommerce = item.ativoNoEcommerce;
                        prd.atualizaFamilia = item.atualizaFamilia;
                        prd.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        prd.cest = item.cest;
                        prd.codigoANP = item.codigoANP;
                        prd.codigoInterno = item.codigoInterno;
                        prd.comissaoCapitacao = item.comissaoCapitacao;
                        prd.comissaoProducao = item.comissaoProducao;
                        prd.comissaoVenda = item.comissaoVenda;
                        prd.compoeTotalDaNota = item.compoeTotalDaNota;
                        prd.composicao = item.composicao;
                        prd.comprimento = item.comprimento;
                        prd.controlaEstoque = item.controlaEstoque;
                        prd.controlaNumeroSerie = item.controlaNumeroSerie;
                        prd.controlaValidade = item.controlaValidade;
                        prd.custoMedio = item.custoMedio;
                        prd.dataAlteracao = item.dataAlteracao;
                        prd.dataInclusao = item.dataInclusao;
                        prd.dataSaida = item.dataSaida;
                        prd.descontoMaximo1 = item.descontoMaximo1;
                        prd.descontoMaximo2 = item.descontoMaximo2;
                        prd.descontoMaximo3 = item.descontoMaximo3;
                        prd.descricao = item.descricao;
                        prd.descricaoReduzida = item.descricaoReduzida;
                        prd.descricaoVariavel = item.descricaoVariavel;
                        prd.diasDeSeguranca = item.diasDeSeguranca;
                        prd.endereco = item.endereco;
                        prd.enviaBalanca = item.enviaBalanca;
                        prd.fatorBonificacao = item.fatorBonificacao;
                        prd.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        prd.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        prd.finalidadeProduto = item.finalidadeProduto;
                        prd.foraDeLinha = item.foraDeLinha;
                        prd.fornecedorId = item.fornecedorId;
                        prd.frenteLoja = item.frenteLoja;
                        prd.funcionarioId = item.funcionarioId;
                        prd.generoId = item.generoId;
                        prd.grupoId = item.grupoId;
                        prd.identificadorDeOrigem = item.identificadorDeOrigem;
                        prd.idExterno = item.idExterno;
                        prd.imagem = item.imagem;
                        prd.incentivoZonaFranca = item.incentivoZonaFranca;
                        prd.incidenciaIPI = item.incidenciaIPI;
                        prd.indiceAT = item.indiceAT;
                        prd.ipi = item.ipi;
                        prd.itensEmbalagem = item.itensEmbalagem;
                        prd.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        prd.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        prd.largura = item.largura;
                        prd.localDeImpressaoId = item.localDeImpressaoId;
                        prd.marcaId = item.marcaId;
                        prd.medidaReferencial = item.medidaReferencial;
                        prd.mix = item.mix;
                        prd.modelo = item.modelo;
                        prd.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        prd.naturezaId = item.naturezaId;
                        prd.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        prd.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        prd.pagaComissao = item.pagaComissao;
                        prd.percentualPerda = item.percentualPerda;
                        prd.permiteDesconto = item.permiteDesconto;
                        prd.pesoBruto = item.pesoBruto;
                        prd.pesoLiquido = item.pesoLiquido;
                        prd.pesoVariavel = item.pesoVariavel;
                        prd.precoVariavel = item.precoVariavel;
                        prd.producao = item.producao;
                        prd.produtoDestinoId = item.produtoDestinoId;
                        prd.qtdMaximaVenda = item.qtdMaximaVenda;
                        prd.quantidadeComposto = item.quantidadeComposto;
                        prd.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        prd.secaoId = item.secaoId;
                        prd.situacaoFiscalId = item.situacaoFiscalId;
                        prd.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        prd.subgrupoId = item.subgrupoId;
                        prd.tabelaA = item.tabelaA;
                        prd.textoDaReceita = item.textoDaReceita;
                        prd.tipoAgregacao = item.tipoAgregacao;
                        prd.tipoBonificacao = item.tipoBonificacao;
                        prd.tipoFatorKit = item.tipoFatorKit;
                        prd.tipoIPI = item.tipoIPI;
                        prd.tributacaoId = item.tributacaoId;
                        prd.unidadeDeCompra = item.unidadeDeCompra;
                        prd.unidadeDeReferencia = item.unidadeDeReferencia;
                        prd.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        prd.unidadeDeVenda = item.unidadeDeVenda;
                        prd.validade = item.validade;
                        prd.validadeMinima = item.validadeMinima;
                        prd.valorAgregacao = item.valorAgregacao;
                        prd.associacao = item.associacao;
                        if (item.aplicacoesIds != null)
                        {
                            foreach (int i in item.aplicacoesIds)
                            {
                                AplicacoesIds teste = new AplicacoesIds();
                                teste.aplicacoesIds = i;
                                prd.AplicacoesIds.Add(teste);
                            }

                           
                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (int i in item.caracteristicasIds)
                            {
                                CaracteristicasIds teste = new CaracteristicasIds();
                                teste.caracteristicasIds = i;
                                prd.caracteristicasIds.Add(teste);
                            }
                        }

                        if (item.componentes != null)
                        {
                            foreach (ComponenteProdutoResponse resp in item.componentes)
                            {
                                Componente componente = _mapper.Map<Componente>(resp);
                                componente.ComponenteId = resp.id;
                                componente.id = null;
                                prd.Componentes.Add(componente);
                            }
                        }

                        if (item.regimesDoProduto != null)
                        {
                            foreach (RegimeEstadualProdutoResponse resp in item.regimesDoProduto)
                            {
                                RegimeEstadualProduto regimeEstadualProduto =
                                    _mapper.Map<RegimeEstadualProduto>(resp);
                                prd.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (PautaDoProdutoResponse resp in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaDoProduto =
                                    _mapper.Map<PautaDoProduto>(resp);
                                prd.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (EstoqueDoProdutoResponse resp in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto estoqueDoProduto =
                                    _mapper.Map<EstoqueDoProduto>(resp);
                                prd.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        if (item.itensImpostosFederais != null)
                        {
                            foreach (ItemImpostoFederalResponse resp in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal itemImpostoFederal =
                                    _mapper.Map<ItemImpostoFederal>(resp);
                                itemImpostoFederal.ItemImpostoFederalId = resp.id;
                                itemImpostoFederal.id = null;
                                prd.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }

                        _produtoRepositorio.Adicionar(prd);
                    }

                    vlUltimo = vlUltimo + prod.count;
                } while (vlUltimo < prod.total);
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            
            ////////////////////////////////////////////////////////////////////////////////
            //// :: SECAO :: //////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                int vlUltimo = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse sec = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    sec = consumo.ProdutoSecao(login.accessToken, vlUltimo).Result;
                    foreach (ItemSecao item in sec.items)
                    {
                        Secao sc = _mapper.Map<Secao>(item);
                        sc.assinante = assinante;
                        sc.idVarejoFacil = Convert.ToString(item.id);
                        
                        
                        if (_secaoRepositorio.ValidarId(sc.idVarejoFacil, sc.assinante))
                        {
                        _secaoRepositorio.Adicionar(sc);    
                        }
                        
                    }
                    
                    vlUltimo = vlUltimo + sec.count;
                } while (vlUltimo < sec.total);
                List<Secao> secoes = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
                foreach (Secao item in secoes)
                {
                    int vlUltimoGrupo = 0;
                    GrupoResponse grupoSecaoResponse = null;
                    do
                    {
                        login = ApiRoutes.auth(consumoLogin, usuario, senha);
                        grupoSecaoResponse =
                            consumo.Grupo(login.accessToken, item.idVarejoFacil, vlUltimoGrupo).Result;
                        foreach (ItemGrupo grupo in grupoSecaoResponse.items)
                        {
                            Grupo grp = _mapper.Map<Grupo>(grupo);
                            grp.assinante = assinante;
                            grp.idVarejoFacil = Convert.ToString(grupo.id);

                            if (_grupoRepositorio.ValidarId(grp.idVarejoFacil, grp.assinante, grp.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grp);
                            }
                        }

                        vlUltimoGrupo = vlUltimoGrupo + grupoSecaoResponse.count;


                    } while (vlUltimoGrupo < grupoSecaoResponse.total);
                }

                
                List<Grupo> grupos = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
                foreach(Grupo item in grupos)
                {
                    int vlUltimoSubgrupoResponse = 0;
                    SubGrupoResponse subGrupoResponse = null;
                    do
                    {
                        login = ApiRoutes.auth(consumoLogin,usuario,senha);
                        subGrupoResponse = consumo.SubGrupo(login.accessToken, item.idVarejoFacil, 
                                                Convert.ToString(item.secaoId), vlUltimoSubgrupoResponse).Result;
                        foreach (ItemSubGrupo itemSubGrupoResponse in subGrupoResponse.items)
                        {
                            APICalsarex.Dominio.Entidades.VarejoFacil.SubGrupo sg = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.SubGrupo>(itemSubGrupoResponse); 
                            sg.assinante = assinante;
                            sg.idVarejoFacil = Convert.ToString(itemSubGrupoResponse.id);
                            if (_subGrupoRepositorio.ValidarId(sg.idVarejoFacil,sg.assinante,sg.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(sg);
                            }
                            

                        }
                        vlUltimoSubgrupoResponse = vlUltimoSubgrupoResponse + subGrupoResponse.count;
                    } while (vlUltimoSubgrupoResponse < subGrupoResponse.total);   
                    
                    
                }                 
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            
            
            //////////////////////////////////////////////////////////////////////////////
            /// :: VENDA :: /////////////////////////////////////////////////////////////
            //////////////////////////////////////////////////////////////////////////////

            try
            {
                int vlUltimo = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendas = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    vendas = consumo.VendaCuponFiscal(login.accessToken, vlUltimo, 250).Result;   
                    foreach(VendaItem item in vendas.items)
                    {
                        Venda venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;
                        if (item.itensVenda != null)
                        {
                            foreach (ItemVendaResponse resp in item.itensVenda )
                            {
                                ItemVenda itemVenda = _mapper.Map<ItemVenda>(resp);
                                itemVenda.ItemVendaId = resp.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }
                        
                        _vendaRepositorio.Adicionar(venda);
                    }
                    vlUltimo = vlUltimo + vendas.count;
                } while (vlUltimo < vendas.total);    
                
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }

    }
}
