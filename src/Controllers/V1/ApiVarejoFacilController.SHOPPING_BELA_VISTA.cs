using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using APICalsarex.Repositorio;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
       
        [HttpGet("api/APIVarejoFacilSHOPPING_BELA_VISTA")]
        public ActionResult APIVarejoFacilSHOPPING_BELA_VISTA()
        {
            var api = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_BELA_VISTA"]);
            var api1 = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_BELA_VISTA"] + "v1");
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_BELA_VISTA"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_BELA_VISTA"];
            var authrespons = ApiRoutes.auth(api, usuario, senha);



            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            #region Assinante
            try
            {
                var assinanteResult = api1.Assinante().Result;
                assinante = _mapper.Map<Assinante>(assinanteResult);
                assinante.idVarejoFacil = assinanteResult.id;
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);

            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
                ;
            }
            #endregion
            #region Devolucao
            try
            {
                int PosicaoInicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoResponse = null;
                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);
                    devolucaoResponse = api1.FinanceiroMotivoDevolucao(authrespons.accessToken, PosicaoInicio).Result;
                    foreach (itemDevolucao item in devolucaoResponse.items)
                    {
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);



                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    PosicaoInicio = (PosicaoInicio + devolucaoResponse.count);


                } while (PosicaoInicio < devolucaoResponse.total);


            }
            catch (Exception e)
            {
                erros.Add(e.Message);
                ;
            }


            #endregion
            #region FinanceiroCategoria

            try
            {
                int PosicaoInicio1 = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse FinanceiroCategoria = null;
                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);
                    FinanceiroCategoria = api1.FinanceiroCategoria(authrespons.accessToken, PosicaoInicio1).Result;
                    foreach (itemFinanceiro item in FinanceiroCategoria.items)
                    {
                        CategoriaFinanceira financeiroCategoria = _mapper.Map<CategoriaFinanceira>(item);
                        financeiroCategoria.assinante = assinante;
                        financeiroCategoria.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(financeiroCategoria);
                    }

                    PosicaoInicio1 = (PosicaoInicio1 + FinanceiroCategoria.count);


                } while (PosicaoInicio1 < FinanceiroCategoria.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
                ;
            }
            #endregion
            #region PDVPagamento

            try
            {
                int PosicaoInicio2 = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pdvPagamento = null;

                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);
                    pdvPagamento = api1.PDVPagamento(authrespons.accessToken, PosicaoInicio2, 500).Result;

                    foreach (PagamentoItemResponse item in pdvPagamento.items)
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
                            foreach (var itemid in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = itemid;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var itemfinalizacoe in item.finalizacoes)
                            {
                                FinalizacaoPagamento finalizacao = _mapper.Map<FinalizacaoPagamento>(itemfinalizacoe);
                                finalizacao.FinalizacaoPagamentoId = itemfinalizacoe.id;
                                finalizacao.id = 0;
                                pagamento.finalizacoes.Add(finalizacao);
                            }
                        }
                        if (item.itensPagamento != null)
                        {
                            foreach (var itemItemPagamento in item.itensPagamento)
                            {
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(itemItemPagamento);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }

                    PosicaoInicio2 = (PosicaoInicio2 + pdvPagamento.count);

                } while (PosicaoInicio2 < pdvPagamento.total);

            }
            catch (Exception e)
            {

                erros.Add(e.Message);
                ;
            }
            #endregion
            #region PDVRecebimento

            try
            {
                int PosicaoInicio3 = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse pdvRecebimento = null;

                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);
                    pdvRecebimento = api1.PDVRecebimento(authrespons.accessToken, PosicaoInicio3).Result;

                    foreach (RecebimentoItem item in pdvRecebimento.items)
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
                            foreach (var itemfinalizacao in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacaoPagamento = _mapper.Map<FinalizacaoRecebimento>(itemfinalizacao);
                                finalizacaoPagamento.FinalizacaoRecebimentoId = itemfinalizacao.id;
                                finalizacaoPagamento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemitemRecebimento in item.itensRecebimento)
                            {
                                ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(itemitemRecebimento);
                                itemRecebimento.ItemRecebimentoId = itemitemRecebimento.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }


                        }

                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    PosicaoInicio3 = (PosicaoInicio3 + pdvRecebimento.count);

                } while (PosicaoInicio3 < pdvRecebimento.total);



            }
            catch (Exception e)
            {
                erros.Add(e.Message);
                ;
            }

            #endregion
            #region PDVTrocasDevolucaoCupon

            try
            {
                int PosicaoInicio4 = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupom = null;


                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);
                    devolucaoCupom = api1.PDVTrocasDevolucaoCupon(authrespons.accessToken, PosicaoInicio4).Result;

                    foreach (var itemdevolucaoCupom in devolucaoCupom.items)
                    {

                        DevolucaoCupom dcp = _mapper.Map<DevolucaoCupom>(itemdevolucaoCupom);
                        dcp.idVarejoFacil = itemdevolucaoCupom.id;
                        dcp.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(dcp);
                    }

                    PosicaoInicio4 = (PosicaoInicio4 + devolucaoCupom.count);
                } while (PosicaoInicio4 < devolucaoCupom.total);


            }
            catch (Exception e)
            {
                erros.Add(e.Message);
                ;
            }

            #endregion

            #region Loja

            try
            {
                int PosicaoInicio5 = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse loja = null;
                do
                {

                    authrespons = ApiRoutes.auth(api, usuario, senha);
                    loja = api1.Loja(authrespons.accessToken,PosicaoInicio5).Result;

                    foreach (ItemLoja itemitem in loja.items)
                    {
                        Loja lojaDoBancoDeDados = new Loja();

                        if (itemitem.locaisDaLojaId != null)
                            foreach (var itemlocaisDaLojaId in itemitem.locaisDaLojaId)
                            {
                                LocaisDaLojaId locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = itemlocaisDaLojaId;
                                lojaDoBancoDeDados.locaisDaLojaId.Add(locaisDaLojaId);
                            }

                        lojaDoBancoDeDados.assinante = assinante;
                        lojaDoBancoDeDados.idVarejoFacil = itemitem.id;
                        lojaDoBancoDeDados.agenteValidacao = itemitem.agenteValidacao;
                        lojaDoBancoDeDados.aliquotaTotal = itemitem.aliquotaTotal;
                        lojaDoBancoDeDados.atividadeEconomicaEnum = itemitem.atividadeEconomica;
                        lojaDoBancoDeDados.ativo = itemitem.ativo;
                        lojaDoBancoDeDados.bairro = itemitem.bairro;
                        lojaDoBancoDeDados.categoriaFinanceiraDeAcrescimosEmComprasId = itemitem.categoriaFinanceiraDeAcrescimosEmComprasId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeAcrescimosEmVendasId = itemitem.categoriaFinanceiraDeAcrescimosEmVendasId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeDescontosConcedidosId = itemitem.categoriaFinanceiraDeDescontosConcedidosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeEstornosDePagamentoId = itemitem.categoriaFinanceiraDeEstornosDePagamentoId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeEstornosDeRecebimentoId = itemitem.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeJurosPagosId = itemitem.categoriaFinanceiraDeJurosPagosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeJurosRecebidosId = itemitem.categoriaFinanceiraDeJurosRecebidosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeMultasPagasId = itemitem.categoriaFinanceiraDeMultasPagasId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeMultasRecebidasId = itemitem.categoriaFinanceiraDeMultasRecebidasId;
                        lojaDoBancoDeDados.categoriaFinanceiraDePagamentosId = itemitem.categoriaFinanceiraDePagamentosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeQuebraId = itemitem.categoriaFinanceiraDeQuebraId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeRecebimentosId = itemitem.categoriaFinanceiraDeRecebimentosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeSobraId = itemitem.categoriaFinanceiraDeSobraId;
                        lojaDoBancoDeDados.cei = itemitem.cei;
                        lojaDoBancoDeDados.cep = itemitem.cep;
                        lojaDoBancoDeDados.chaveDoServer = itemitem.chaveDoServer;
                        lojaDoBancoDeDados.codigoIbge = itemitem.codigoIbge;
                        lojaDoBancoDeDados.codigoPais = itemitem.codigoPais;
                        lojaDoBancoDeDados.codReceitaCOFINS = itemitem.codReceitaCOFINS;
                        lojaDoBancoDeDados.codReceitaICMS = itemitem.codReceitaICMS;
                        lojaDoBancoDeDados.codReceitaICMSST = itemitem.codReceitaICMSST;
                        lojaDoBancoDeDados.codReceitaPIS = itemitem.codReceitaPIS;
                        lojaDoBancoDeDados.codRecolherICMSST = itemitem.codRecolherICMSST;
                        lojaDoBancoDeDados.cofins = itemitem.cofins;
                        lojaDoBancoDeDados.complemento = itemitem.complemento;
                        lojaDoBancoDeDados.comunicadorDeMensagensInstantaneas = itemitem.comunicadorDeMensagensInstantaneas;
                        lojaDoBancoDeDados.conciliadora = itemitem.conciliadora;
                        lojaDoBancoDeDados.contaDeEmailId = itemitem.contaDeEmailId;
                        lojaDoBancoDeDados.controlaCartao = itemitem.controlaCartao;
                        lojaDoBancoDeDados.controlaValidade = itemitem.controlaValidade;
                        lojaDoBancoDeDados.cpp = itemitem.cpp;
                        lojaDoBancoDeDados.crt = itemitem.crt;
                        lojaDoBancoDeDados.csll = itemitem.csll;
                        lojaDoBancoDeDados.descricaoMunicipio = itemitem.descricaoMunicipio;
                        lojaDoBancoDeDados.ecommerce = itemitem.ecommerce;
                        lojaDoBancoDeDados.email = itemitem.email;
                        lojaDoBancoDeDados.entradaDeNotaPorAtendimentoDePedido = itemitem.entradaDeNotaPorAtendimentoDePedido;
                        lojaDoBancoDeDados.entradaDeNotaPorConferenciaDeMercadoria = itemitem.entradaDeNotaPorConferenciaDeMercadoria;
                        lojaDoBancoDeDados.entradaDeNotaPorRecepcao = itemitem.entradaDeNotaPorRecepcao;
                        lojaDoBancoDeDados.especializacaoSimplesNacional = itemitem.especializacaoSimplesNacional;
                        lojaDoBancoDeDados.faixaFinal = itemitem.faixaFinal;
                        lojaDoBancoDeDados.faixaInicial = itemitem.faixaInicial;
                        lojaDoBancoDeDados.fantasia = itemitem.fantasia;
                        lojaDoBancoDeDados.faturamedoInicial = itemitem.faturamedoInicial;
                        lojaDoBancoDeDados.fax = itemitem.fax;
                        lojaDoBancoDeDados.hashMd5DoSysPDV = itemitem.hashMd5DoSysPDV;
                        lojaDoBancoDeDados.holdingId = itemitem.holdingId;
                        lojaDoBancoDeDados.homePage = itemitem.homePage;
                        lojaDoBancoDeDados.icms = itemitem.icms;
                        lojaDoBancoDeDados.idExterno = itemitem.idExterno;
                        lojaDoBancoDeDados.inscricaoMunicipal = itemitem.inscricaoMunicipal;
                        lojaDoBancoDeDados.integracaoRmsAtiva = itemitem.integracaoRmsAtiva;
                        lojaDoBancoDeDados.ip = itemitem.ip;
                        lojaDoBancoDeDados.ipi = itemitem.ipi;
                        lojaDoBancoDeDados.irpj = itemitem.irpj;
                        lojaDoBancoDeDados.iss = itemitem.iss;
                        lojaDoBancoDeDados.logradouro = itemitem.logradouro;
                        lojaDoBancoDeDados.matriz = itemitem.matriz;
                        lojaDoBancoDeDados.meses = itemitem.meses;
                        lojaDoBancoDeDados.metroQuadrado = itemitem.metroQuadrado;
                        lojaDoBancoDeDados.mix = itemitem.mix;
                        lojaDoBancoDeDados.nome = itemitem.nome;
                        lojaDoBancoDeDados.numero = itemitem.numero;
                        lojaDoBancoDeDados.numeroDeIdentificacao = itemitem.numeroDeIdentificacao;
                        lojaDoBancoDeDados.numeroDoDocumento = itemitem.numeroDoDocumento;
                        lojaDoBancoDeDados.orgaoExpedidor = itemitem.orgaoExpedidor;
                        lojaDoBancoDeDados.perfilFiscal = itemitem.perfilFiscal;
                        lojaDoBancoDeDados.pis = itemitem.pis;
                        lojaDoBancoDeDados.pontoReferencia = itemitem.pontoReferencia;
                        lojaDoBancoDeDados.porta = itemitem.porta;
                        lojaDoBancoDeDados.precoAplicado = itemitem.precoAplicado;
                        lojaDoBancoDeDados.ramoAtuacaoId = itemitem.ramoAtuacaoId;
                        lojaDoBancoDeDados.redeSocial = itemitem.redeSocial;
                        lojaDoBancoDeDados.regimeEstadual = itemitem.regimeEstadual;
                        lojaDoBancoDeDados.regimeEstadualTributarioId = itemitem.regimeEstadualTributarioId;
                        lojaDoBancoDeDados.regimeFederal = itemitem.regimeFederal;
                        lojaDoBancoDeDados.regimeMunicipal = itemitem.regimeMunicipal;
                        lojaDoBancoDeDados.sigla = itemitem.sigla;
                        lojaDoBancoDeDados.suframa = itemitem.suframa;
                        lojaDoBancoDeDados.telefone1 = itemitem.telefone1;
                        lojaDoBancoDeDados.telefone2 = itemitem.telefone2;
                        lojaDoBancoDeDados.tipo = itemitem.tipo;
                        lojaDoBancoDeDados.tipoContribuinte = itemitem.tipoContribuinte;
                        lojaDoBancoDeDados.tokenBRWS = itemitem.tokenBRWS;
                        lojaDoBancoDeDados.tokenNetpoints = itemitem.tokenNetpoints;
                        lojaDoBancoDeDados.twitter = itemitem.twitter;
                        lojaDoBancoDeDados.uf = itemitem.uf;
                        lojaDoBancoDeDados.validarIcms = itemitem.validarIcms;
                        lojaDoBancoDeDados.validarPisCofins = itemitem.validarPisCofins;
                        lojaDoBancoDeDados.versaoDoPDV = itemitem.versaoDoPDV;
                        lojaDoBancoDeDados.versaoDoServer = itemitem.versaoDoServer;
                        lojaDoBancoDeDados.versaoNFe = itemitem.versaoNFe;

                        _lojaRepositorio.Adicionar(lojaDoBancoDeDados);
                    }

                    PosicaoInicio5 = (PosicaoInicio5 + loja.count);
                } while (PosicaoInicio5 < loja.total);


            }
            catch (Exception e)
            {
                erros.Add(e.Message);
                ;
            }
            #endregion
            #region Preco
            try
            {
                int PosicaoInicio6 = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse preco = null;
                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);

                    preco = api1.ProdutoPreco(authrespons.accessToken, PosicaoInicio6).Result;
                    foreach (itemPreco item in preco.items)
                    {
                        Preco precoDoBancoDeDados = _mapper.Map<Preco>(item);

                        precoDoBancoDeDados.assinante = assinante;
                        precoDoBancoDeDados.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(precoDoBancoDeDados);
                    }

                    PosicaoInicio6 = (PosicaoInicio6 + preco.count);

                } while (PosicaoInicio6 < preco.total);


            }

            catch (Exception e)
            {
                erros.Add(e.Message);

            }


            #endregion
            #region ProdutoGenero

            try
            {

                int PosicaoInicio7 = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse genero = null;

                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);

                    genero = api1.ProdutoGenero(authrespons.accessToken, PosicaoInicio7).Result;
                    foreach (itemGenero item in genero.items)
                    {
                        Genero generoDoBancoDeDados = _mapper.Map<Genero>(item);
                        generoDoBancoDeDados.idVarejoFacil = item.id;
                        generoDoBancoDeDados.assinante = assinante;
                        _generoRepositorio.Adicionar(generoDoBancoDeDados);

                    }

                    PosicaoInicio7 = (PosicaoInicio7 + genero.count);

                } while (PosicaoInicio7 < genero.total);

            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }
            #endregion
            #region ProdutoCusto


            try
            {
                int PosicaoInicio8 = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custo = null;

                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);

                    custo = api1.ProdutoCusto(authrespons.accessToken, PosicaoInicio8).Result;
                    foreach (itemCusto item in custo.items)
                    {
                        Custo custoDoBNco = _mapper.Map<Custo>(item);
                        custoDoBNco.idVarejoFacil = item.id;
                        custoDoBNco.assinante = assinante;
                        _custoRepositorio.Adicionar(custoDoBNco);
                    }


                    PosicaoInicio8 = (PosicaoInicio8 + custo.count);

                } while (PosicaoInicio8 < custo.total);


            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }

            #endregion
            #region Produto

            try
            {
                int PosicaoInicio9 = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produto = null;

                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);

                    produto = api1.ProdutoProduto(authrespons.accessToken, PosicaoInicio9).Result;

                    foreach (itemProduto item in produto.items)
                    {
                        Produto produtoDoBancoDeDados = new Produto();
                        produtoDoBancoDeDados.assinante = assinante;
                        produtoDoBancoDeDados.idVarejoFacil = item.id;

                        produtoDoBancoDeDados.altura = item.altura;
                        produtoDoBancoDeDados.ativoNoEcommerce = item.ativoNoEcommerce;
                        produtoDoBancoDeDados.atualizaFamilia = item.atualizaFamilia;
                        produtoDoBancoDeDados.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        produtoDoBancoDeDados.cest = item.cest;
                        produtoDoBancoDeDados.codigoANP = item.codigoANP;
                        produtoDoBancoDeDados.codigoInterno = item.codigoInterno;
                        produtoDoBancoDeDados.comissaoCapitacao = item.comissaoCapitacao;
                        produtoDoBancoDeDados.comissaoProducao = item.comissaoProducao;
                        produtoDoBancoDeDados.comissaoVenda = item.comissaoVenda;
                        produtoDoBancoDeDados.compoeTotalDaNota = item.compoeTotalDaNota;
                        produtoDoBancoDeDados.composicao = item.composicao;
                        produtoDoBancoDeDados.comprimento = item.comprimento;
                        produtoDoBancoDeDados.controlaEstoque = item.controlaEstoque;
                        produtoDoBancoDeDados.controlaNumeroSerie = item.controlaNumeroSerie;
                        produtoDoBancoDeDados.controlaValidade = item.controlaValidade;
                        produtoDoBancoDeDados.custoMedio = item.custoMedio;
                        produtoDoBancoDeDados.dataAlteracao = item.dataAlteracao;
                        produtoDoBancoDeDados.dataInclusao = item.dataInclusao;
                        produtoDoBancoDeDados.dataSaida = item.dataSaida;
                        produtoDoBancoDeDados.descontoMaximo1 = item.descontoMaximo1;
                        produtoDoBancoDeDados.descontoMaximo2 = item.descontoMaximo2;
                        produtoDoBancoDeDados.descontoMaximo3 = item.descontoMaximo3;
                        produtoDoBancoDeDados.descricao = item.descricao;
                        produtoDoBancoDeDados.descricaoReduzida = item.descricaoReduzida;
                        produtoDoBancoDeDados.descricaoVariavel = item.descricaoVariavel;
                        produtoDoBancoDeDados.diasDeSeguranca = item.diasDeSeguranca;
                        produtoDoBancoDeDados.endereco = item.endereco;
                        produtoDoBancoDeDados.enviaBalanca = item.enviaBalanca;
                        produtoDoBancoDeDados.fatorBonificacao = item.fatorBonificacao;
                        produtoDoBancoDeDados.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        produtoDoBancoDeDados.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        produtoDoBancoDeDados.finalidadeProduto = item.finalidadeProduto;
                        produtoDoBancoDeDados.foraDeLinha = item.foraDeLinha;
                        produtoDoBancoDeDados.fornecedorId = item.fornecedorId;
                        produtoDoBancoDeDados.frenteLoja = item.frenteLoja;
                        produtoDoBancoDeDados.funcionarioId = item.funcionarioId;
                        produtoDoBancoDeDados.generoId = item.generoId;
                        produtoDoBancoDeDados.grupoId = item.grupoId;
                        produtoDoBancoDeDados.identificadorDeOrigem = item.identificadorDeOrigem;
                        produtoDoBancoDeDados.idExterno = item.idExterno;
                        produtoDoBancoDeDados.imagem = item.imagem;
                        produtoDoBancoDeDados.incentivoZonaFranca = item.incentivoZonaFranca;
                        produtoDoBancoDeDados.incidenciaIPI = item.incidenciaIPI;
                        produtoDoBancoDeDados.indiceAT = item.indiceAT;
                        produtoDoBancoDeDados.ipi = item.ipi;
                        produtoDoBancoDeDados.itensEmbalagem = item.itensEmbalagem;
                        produtoDoBancoDeDados.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        produtoDoBancoDeDados.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        produtoDoBancoDeDados.largura = item.largura;
                        produtoDoBancoDeDados.localDeImpressaoId = item.localDeImpressaoId;
                        produtoDoBancoDeDados.marcaId = item.marcaId;
                        produtoDoBancoDeDados.medidaReferencial = item.medidaReferencial;
                        produtoDoBancoDeDados.mix = item.mix;
                        produtoDoBancoDeDados.modelo = item.modelo;
                        produtoDoBancoDeDados.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        produtoDoBancoDeDados.naturezaId = item.naturezaId;
                        produtoDoBancoDeDados.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        produtoDoBancoDeDados.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        produtoDoBancoDeDados.pagaComissao = item.pagaComissao;
                        produtoDoBancoDeDados.percentualPerda = item.percentualPerda;
                        produtoDoBancoDeDados.permiteDesconto = item.permiteDesconto;
                        produtoDoBancoDeDados.pesoBruto = item.pesoBruto;
                        produtoDoBancoDeDados.pesoLiquido = item.pesoLiquido;
                        produtoDoBancoDeDados.pesoVariavel = item.pesoVariavel;
                        produtoDoBancoDeDados.precoVariavel = item.precoVariavel;
                        produtoDoBancoDeDados.producao = item.producao;
                        produtoDoBancoDeDados.produtoDestinoId = item.produtoDestinoId;
                        produtoDoBancoDeDados.qtdMaximaVenda = item.qtdMaximaVenda;
                        produtoDoBancoDeDados.quantidadeComposto = item.quantidadeComposto;
                        produtoDoBancoDeDados.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        produtoDoBancoDeDados.secaoId = item.secaoId;
                        produtoDoBancoDeDados.situacaoFiscalId = item.situacaoFiscalId;
                        produtoDoBancoDeDados.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        produtoDoBancoDeDados.subgrupoId = item.subgrupoId;
                        produtoDoBancoDeDados.tabelaA = item.tabelaA;
                        produtoDoBancoDeDados.textoDaReceita = item.textoDaReceita;
                        produtoDoBancoDeDados.tipoAgregacao = item.tipoAgregacao;
                        produtoDoBancoDeDados.tipoBonificacao = item.tipoBonificacao;
                        produtoDoBancoDeDados.tipoFatorKit = item.tipoFatorKit;
                        produtoDoBancoDeDados.tipoIPI = item.tipoIPI;
                        produtoDoBancoDeDados.tributacaoId = item.tributacaoId;
                        produtoDoBancoDeDados.unidadeDeCompra = item.unidadeDeCompra;
                        produtoDoBancoDeDados.unidadeDeReferencia = item.unidadeDeReferencia;
                        produtoDoBancoDeDados.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        produtoDoBancoDeDados.unidadeDeVenda = item.unidadeDeVenda;
                        produtoDoBancoDeDados.validade = item.validade;
                        produtoDoBancoDeDados.validadeMinima = item.validadeMinima;
                        produtoDoBancoDeDados.valorAgregacao = item.valorAgregacao;
                        produtoDoBancoDeDados.associacao = item.associacao;


                        if (item.aplicacoesIds != null)
                        {
                            foreach (var itemaplicacoesIds in item.aplicacoesIds)
                            {
                                AplicacoesIds aplicacoesIds01 = new AplicacoesIds();

                                aplicacoesIds01.aplicacoesIds = itemaplicacoesIds;
                                produtoDoBancoDeDados.AplicacoesIds.Add(aplicacoesIds01);
                            }

                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var itemcaracteristicasIds in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds1 = new CaracteristicasIds();
                                caracteristicasIds1.caracteristicasIds = itemcaracteristicasIds;
                                produtoDoBancoDeDados.caracteristicasIds.Add(caracteristicasIds1);
                            }

                        }

                        if (item.componentes != null)
                        {
                            foreach (var itemcomponente in item.componentes)
                            {
                                Componente componente = _mapper.Map<Componente>(itemcomponente);

                                componente.ComponenteId = itemcomponente.id;
                                componente.id = null;
                                produtoDoBancoDeDados.Componentes.Add(componente);
                            }

                        }

                        if (item.regimesDoProduto != null)
                        {
                            foreach (var itemregimesDoProduto in item.regimesDoProduto)
                            {
                                RegimeEstadualProduto regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(itemregimesDoProduto);

                                produtoDoBancoDeDados.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }

                        if (item.pautasDoProduto != null)
                        {
                            foreach (var itempautasDoProduto in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaDoProduto = _mapper.Map<PautaDoProduto>(itempautasDoProduto);

                                produtoDoBancoDeDados.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }

                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var itemestoqueDoProduto in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(itemestoqueDoProduto);

                                produtoDoBancoDeDados.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var itemitensImpostosFederais in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(itemitensImpostosFederais);

                                itemImpostoFederal.ItemImpostoFederalId = itemitensImpostosFederais.id;
                                itemImpostoFederal.id = null;
                                produtoDoBancoDeDados.ItemImpostoFederal.Add(itemImpostoFederal);
                            }

                        }

                        _produtoRepositorio.Adicionar(produtoDoBancoDeDados);
                    }

                    PosicaoInicio9 = (PosicaoInicio9 + produto.count);

                } while (PosicaoInicio9 < produto.total);




            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }

            #endregion
            #region ProdutoSecao
            try
            {
                int PosicaoInicio10 = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secao = null;

                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);

                    secao = api1.ProdutoSecao(authrespons.accessToken, PosicaoInicio10).Result;
                    foreach (ItemSecao item in secao.items)
                    {
                        Secao secaoDoBancoDeDados = _mapper.Map<Secao>(item);

                        secaoDoBancoDeDados.assinante = assinante;
                        secaoDoBancoDeDados.idVarejoFacil = Convert.ToString(item.id);

                        if (_secaoRepositorio.ValidarId(secaoDoBancoDeDados.idVarejoFacil, secaoDoBancoDeDados.assinante))
                        {
                            _secaoRepositorio.Adicionar(secaoDoBancoDeDados);
                        }
                    }

                    PosicaoInicio10 = (PosicaoInicio10 + secao.count);

                } while (PosicaoInicio10 < secao.total);

                var listSecao = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
                foreach (var itemId in listSecao)
                {
                    int PosicaoInicio11 = 0;
                    GrupoResponse grupo = null;
                    do
                    {
                        authrespons = ApiRoutes.auth(api, usuario, senha);
                        grupo = api1.Grupo(authrespons.accessToken, itemId.idVarejoFacil, PosicaoInicio11).Result;

                        foreach (ItemGrupo item in grupo.items)
                        {
                            Grupo grupoDOBancoDeDados = _mapper.Map<Grupo>(item);

                            grupoDOBancoDeDados.assinante = assinante;
                            grupoDOBancoDeDados.idVarejoFacil = Convert.ToString(item.id);

                            if (_grupoRepositorio.ValidarId(grupoDOBancoDeDados.idVarejoFacil, grupoDOBancoDeDados.assinante, grupoDOBancoDeDados.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupoDOBancoDeDados);
                            }

                        }

                        PosicaoInicio11 = (PosicaoInicio11 + grupo.count);

                    } while (PosicaoInicio11 < grupo.total);
                }

                var ListaGrupo = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
                foreach (var itemGrupo in ListaGrupo)
                {


                    int PosicaoInicio12 = 0;
                    SubGrupoResponse subGrupo = null;
                    do
                    {
                        authrespons = ApiRoutes.auth(api, usuario, senha);
                        subGrupo = api1.SubGrupo(authrespons.accessToken, itemGrupo.idVarejoFacil, Convert.ToString(itemGrupo.secaoId), PosicaoInicio12).Result;

                        foreach (ItemSubGrupo item in subGrupo.items)
                        {
                            SubGrupo subGrupoDoBancoDeDados = _mapper.Map<SubGrupo>(item);

                            subGrupoDoBancoDeDados.assinante = assinante;
                            subGrupoDoBancoDeDados.idVarejoFacil = Convert.ToString(item.id);
                            if (_subGrupoRepositorio.ValidarId(subGrupoDoBancoDeDados.idVarejoFacil, subGrupoDoBancoDeDados.assinante, subGrupoDoBancoDeDados.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupoDoBancoDeDados);
                            }


                        }

                        PosicaoInicio12 = (PosicaoInicio12 + subGrupo.count);

                    } while (PosicaoInicio12 < subGrupo.total);



                }

            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }
            #endregion
            #region VendaCuponFiscal

            try
            {
                int PosicaoInicio13 = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaCupomfiscal = null;
                do
                {
                    authrespons = ApiRoutes.auth(api, usuario, senha);

                    vendaCupomfiscal = api1.VendaCuponFiscal(authrespons.accessToken, PosicaoInicio13,250).Result;
                    foreach (VendaItem item in vendaCupomfiscal.items)
                    {
                        Venda vendaDoBanco = new Venda();
                        vendaDoBanco.assinante = assinante;
                        vendaDoBanco.idVarejoFacil = item.id;
                        vendaDoBanco.data = item.data;
                        vendaDoBanco.lojaId = item.lojaId;
                        vendaDoBanco.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId,assinante));
                        vendaDoBanco.valor = item.valor;
                        vendaDoBanco.acrescimo = item.acrescimo;
                        vendaDoBanco.desconto = item.desconto;
                        vendaDoBanco.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        vendaDoBanco.valorItensCancelados = item.valorItensCancelados;
                        vendaDoBanco.dataVenda = item.dataVenda;
                        vendaDoBanco.hora = item.hora;
                        vendaDoBanco.cancelada = item.cancelada;
                        vendaDoBanco.assinanteCNPJ = (Convert.ToInt64(assinante.cnpj));
                        vendaDoBanco.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var itemitensVenda in item.itensVenda)
                            {
                           
                                    ItemVenda itemVenda = _mapper.Map<ItemVenda>(itemitensVenda);
                               
                               itemVenda.ItemVendaId = itemitensVenda.id;
                                itemVenda.idVarejoFacilVenda = vendaDoBanco.idVarejoFacil;
                                itemVenda.id = 0;
                                vendaDoBanco.itensVenda.Add(itemVenda);
                            }

                        }
                        _vendaRepositorio.Adicionar(vendaDoBanco);
                    }

                    PosicaoInicio13 = (PosicaoInicio13 + vendaCupomfiscal.count);

                } while (PosicaoInicio13 < vendaCupomfiscal.total);



            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }


            #endregion

            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
      
    
    }
}
