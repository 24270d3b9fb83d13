using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using APICalsarex.Repositorio;
using AutoMapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using VarejoFacil = APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
      

        [HttpGet("api/APIVarejoFacilEXTRA_PARALELA")]
        public ActionResult APIVarejoFacilEXTRA_PARALELA()
        {

            IAPIVarejoFacil client = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:EXTRA_PARALELA"]);
            IAPIVarejoFacil client2 = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:EXTRA_PARALELA"] + "v1");


            var usuario = _configuration["VarejoFacilUsuario:EXTRA_PARALELA"];
            var senha = _configuration["VarejoFacilSenha:EXTRA_PARALELA"];
            AuthResponse x = ApiRoutes.auth(client, usuario, senha);

            Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                Contratos.V1.VarejoFacilResponses.AssinanteResponse assinanteResponse = client2.Assinante().Result;
                assinante = _mapper.Map<Assinante>(assinanteResponse);
                assinante.idVarejoFacil = assinanteResponse.id;
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante) == true)
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }

            /////DEVOLUÇÕES

            try
            {
                int x1 = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucao = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    devolucao = client2.FinanceiroMotivoDevolucao(x.accessToken, x1).Result;
                    foreach (var item in devolucao.items)
                    {
                        VarejoFacil.Devolucao devolucao1 = _mapper.Map<VarejoFacil.Devolucao>(item);
                        devolucao1.idVarejoFacil = item.id;
                        devolucao1.assinante = assinante;

                        _devolucaoRepositorio.Adicionar(devolucao1);
                    }

                    x1 = x1 + devolucao.count;

                } while (x1 < devolucao.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }



            //CATEGORIA FINANCEIRO
            try
            {
                int p1 = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse financeiroCategoria = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    financeiroCategoria = client2.FinanceiroCategoria(x.accessToken, p1).Result;
                    foreach (var itemfin in financeiroCategoria.items)
                    {
                        VarejoFacil.CategoriaFinanceira categoriaFinanceira = _mapper.Map<VarejoFacil.CategoriaFinanceira>(itemfin);
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = itemfin.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    p1 = p1 + financeiroCategoria.count;

                } while (p1 < financeiroCategoria.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }




            //PDV PAGAMENTO
            try
            {
                int p1 = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pdvPagamento = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    pdvPagamento = client2.PDVPagamento(x.accessToken, p1, 500).Result;
                    foreach (var pdvpag in pdvPagamento.items)
                    {
                        var pagamento = new VarejoFacil.Pagamento();
                        pagamento.idVarejoFacil = pdvpag.id;
                        pagamento.assinante = assinante;
                        pagamento.autorizadorId = pdvpag.autorizadorId;
                        pagamento.codigoImpressora = pdvpag.codigoImpressora;
                        pagamento.contadorDocumento = pdvpag.contadorDocumento;
                        pagamento.coo = pdvpag.coo;
                        pagamento.data = pdvpag.data;
                        pagamento.dataHoraAberturaPagamento = pdvpag.dataHoraAberturaPagamento;
                        pagamento.dataHoraFechamentoPagamento = pdvpag.dataHoraFechamentoPagamento;
                        pagamento.funcionarioId = pdvpag.funcionarioId;
                        pagamento.hora = pdvpag.hora;
                        pagamento.idExterno = pdvpag.idExterno;
                        pagamento.lojaId = pdvpag.lojaId;
                        pagamento.numeroCaixa = pdvpag.numeroCaixa;
                        pagamento.numeroEquipamento = pdvpag.numeroEquipamento;
                        pagamento.sequencial = pdvpag.sequencial;
                        pagamento.sequencialOperador = pdvpag.sequencialOperador;
                        pagamento.serieEquipamento = pdvpag.serieEquipamento;
                        pagamento.valor = pdvpag.valor;

                        if(pdvpag.devolucoesDeCupomIds != null)
                        {
                            foreach (var item in pdvpag.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = item;

                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        

                        if (pdvpag.finalizacoes != null)
                        {
                            foreach (var item in pdvpag.finalizacoes)
                            {
                                var finalizacaopag = _mapper.Map<FinalizacaoPagamento>(item);
                                finalizacaopag.FinalizacaoPagamentoId = item.id;
                                finalizacaopag.id = 0;

                                pagamento.finalizacoes.Add(finalizacaopag);
                            }
                        }


                        if (pdvpag.itensPagamento != null)
                        {
                            foreach (var item in pdvpag.itensPagamento)
                            {
                                var itenspag = _mapper.Map<ItemPagamento>(item);

                                pagamento.itensPagamento.Add(itenspag);
                            }
                        }
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    p1 = p1 + pdvPagamento.count;

                } while (p1 < pdvPagamento.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }


            //PDV RECEBIMENTO
            try
            {
                int p1 = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse pdvRecebimento = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    pdvRecebimento = client2.PDVRecebimento(x.accessToken, p1).Result;
                    foreach (var pdvrec in pdvRecebimento.items)
                    {
                        var recebimento = new VarejoFacil.Recebimento();
                        recebimento.assinante = assinante;
                        recebimento.RecebimentoId = null;
                        recebimento.idVarejoFacil = pdvrec.id;
                        recebimento.idExterno = pdvrec.idExterno;
                        recebimento.sequencial = pdvrec.sequencial;
                        recebimento.numeroCaixa = pdvrec.numeroCaixa;
                        recebimento.data = pdvrec.data;
                        recebimento.lojaId = pdvrec.lojaId;
                        recebimento.dataHoraAberturaRecebimento = pdvrec.dataHoraAberturaRecebimento;
                        recebimento.dataHoraFechamentoRecebimento = pdvrec.dataHoraFechamentoRecebimento;
                        recebimento.funcionarioId = pdvrec.funcionarioId;
                        recebimento.autorizadorId = pdvrec.autorizadorId;
                        recebimento.codigoImpressora = pdvrec.codigoImpressora;
                        recebimento.contadorDocumento = pdvrec.contadorDocumento;
                        recebimento.coo = pdvrec.coo;
                        recebimento.numeroEquipamento = pdvrec.numeroEquipamento;
                        recebimento.sequencialOperador = pdvrec.sequencialOperador;
                        recebimento.serieEquipamento = pdvrec.serieEquipamento;
                        recebimento.valor = pdvrec.valor;

                        if (pdvrec.finalizacoes != null)
                        {
                            foreach (var item in pdvrec.finalizacoes)
                            {
                                var finalizacaorec = _mapper.Map<FinalizacaoRecebimento>(item);
                                finalizacaorec.FinalizacaoRecebimentoId = item.id;
                                finalizacaorec.id = 0;

                                recebimento.finalizacoes.Add(finalizacaorec);
                            }
                        }


                        if (pdvrec.itensRecebimento != null)
                        {
                            foreach (var item in pdvrec.itensRecebimento)
                            {
                                var itensrec = _mapper.Map<ItemRecebimento>(item);
                                itensrec.ItemRecebimentoId = item.id;
                                itensrec.id = 0;

                                recebimento.itensRecebimento.Add(itensrec);
                            }
                        }
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    p1 = p1 + pdvRecebimento.count;

                } while (p1 < pdvRecebimento.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }


            try
            {
                int p1 = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupom = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    devolucaoCupom = client2.PDVTrocasDevolucaoCupon(x.accessToken, p1).Result;
                    foreach (var item in devolucaoCupom.items)
                    {
                        VarejoFacil.DevolucaoCupom devolucaocupom = _mapper.Map<VarejoFacil.DevolucaoCupom>(item);
                        devolucaocupom.idVarejoFacil = item.id;
                        devolucaocupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaocupom);
                    }

                    p1 = p1 + devolucaoCupom.count;

                } while (p1 < devolucaoCupom.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }

            //LOJA

            try
            {
                int p1 = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse loja = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    loja = client2.Loja(x.accessToken, p1).Result;
                    foreach (var item in loja.items)
                    {
                        var lojas = new Loja();
                        if (item.locaisDaLojaId != null)
                            foreach (var itemloj in item.locaisDaLojaId)
                            {
                                var locaisloja = new LocaisDaLojaId();
                                locaisloja.idLoja = itemloj;
                                lojas.locaisDaLojaId.Add(locaisloja);
                            }
                        lojas.assinante = assinante;
                        lojas.idVarejoFacil = item.id;
                        lojas.agenteValidacao = item.agenteValidacao;
                        lojas.aliquotaTotal = item.aliquotaTotal;
                        lojas.atividadeEconomicaEnum = item.atividadeEconomica;
                        lojas.ativo = item.ativo;
                        lojas.bairro = item.bairro;
                        lojas.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        lojas.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        lojas.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        lojas.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        lojas.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        lojas.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        lojas.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        lojas.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        lojas.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        lojas.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        lojas.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        lojas.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        lojas.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        lojas.cei = item.cei;
                        lojas.cep = item.cep;
                        lojas.chaveDoServer = item.chaveDoServer;
                        lojas.codigoIbge = item.codigoIbge;
                        lojas.codigoPais = item.codigoPais;
                        lojas.codReceitaCOFINS = item.codReceitaCOFINS;
                        lojas.codReceitaICMS = item.codReceitaICMS;
                        lojas.codReceitaICMSST = item.codReceitaICMSST;
                        lojas.codReceitaPIS = item.codReceitaPIS;
                        lojas.codRecolherICMSST = item.codRecolherICMSST;
                        lojas.cofins = item.cofins;
                        lojas.complemento = item.complemento;
                        lojas.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        lojas.conciliadora = item.conciliadora;
                        lojas.contaDeEmailId = item.contaDeEmailId;
                        lojas.controlaCartao = item.controlaCartao;
                        lojas.controlaValidade = item.controlaValidade;
                        lojas.cpp = item.cpp;
                        lojas.crt = item.crt;
                        lojas.csll = item.csll;
                        lojas.descricaoMunicipio = item.descricaoMunicipio;
                        lojas.ecommerce = item.ecommerce;
                        lojas.email = item.email;
                        lojas.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        lojas.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        lojas.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        lojas.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        lojas.faixaFinal = item.faixaFinal;
                        lojas.faixaInicial = item.faixaInicial;
                        lojas.fantasia = item.fantasia;
                        lojas.faturamedoInicial = item.faturamedoInicial;
                        lojas.fax = item.fax;
                        lojas.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        lojas.holdingId = item.holdingId;
                        lojas.homePage = item.homePage;
                        lojas.icms = item.icms;
                        lojas.idExterno = item.idExterno;
                        lojas.inscricaoMunicipal = item.inscricaoMunicipal;
                        lojas.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        lojas.ip = item.ip;
                        lojas.ipi = item.ipi;
                        lojas.irpj = item.irpj;
                        lojas.iss = item.iss;
                        lojas.logradouro = item.logradouro;
                        lojas.matriz = item.matriz;
                        lojas.meses = item.meses;
                        lojas.metroQuadrado = item.metroQuadrado;
                        lojas.mix = item.mix;
                        lojas.nome = item.nome;
                        lojas.numero = item.numero;
                        lojas.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        lojas.numeroDoDocumento = item.numeroDoDocumento;
                        lojas.orgaoExpedidor = item.orgaoExpedidor;
                        lojas.perfilFiscal = item.perfilFiscal;
                        lojas.pis = item.pis;
                        lojas.pontoReferencia = item.pontoReferencia;
                        lojas.porta = item.porta;
                        lojas.precoAplicado = item.precoAplicado;
                        lojas.ramoAtuacaoId = item.ramoAtuacaoId;
                        lojas.redeSocial = item.redeSocial;
                        lojas.regimeEstadual = item.regimeEstadual;
                        lojas.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        lojas.regimeFederal = item.regimeFederal;
                        lojas.regimeMunicipal = item.regimeMunicipal;
                        lojas.sigla = item.sigla;
                        lojas.suframa = item.suframa;
                        lojas.telefone1 = item.telefone1;
                        lojas.telefone2 = item.telefone2;
                        lojas.tipo = item.tipo;
                        lojas.tipoContribuinte = item.tipoContribuinte;
                        lojas.tokenBRWS = item.tokenBRWS;
                        lojas.tokenNetpoints = item.tokenNetpoints;
                        lojas.twitter = item.twitter;
                        lojas.uf = item.uf;
                        lojas.validarIcms = item.validarIcms;
                        lojas.validarPisCofins = item.validarPisCofins;
                        lojas.versaoDoPDV = item.versaoDoPDV;
                        lojas.versaoDoServer = item.versaoDoServer;
                        lojas.versaoNFe = item.versaoNFe;

                        _lojaRepositorio.Adicionar(lojas);
                    }

                    p1 = p1 + loja.count;

                } while (p1 < loja.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }


            //PREÇO
            try
            {
                int p1 = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoResponse = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    precoResponse = client2.ProdutoPreco(x.accessToken, p1).Result;
                    foreach (var itempreco in precoResponse.items)
                    {
                        VarejoFacil.Preco preco = _mapper.Map<VarejoFacil.Preco>(itempreco);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = itempreco.id;
                        _precoRepositorio.Adicionar(preco);
                    }

                    p1 = p1 + precoResponse.count;

                } while (p1 < precoResponse.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }




            //GENERO
            try
            {
                int p1 = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoResponse = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    generoResponse = client2.ProdutoGenero(x.accessToken, p1).Result;
                    foreach (var itemgenero in generoResponse.items)
                    {
                        VarejoFacil.Genero genero = _mapper.Map<VarejoFacil.Genero>(itemgenero);
                        genero.idVarejoFacil = itemgenero.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }

                    p1 = p1 + generoResponse.count;

                } while (p1 < generoResponse.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }




            //CUSTO
            try
            {
                int p1 = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoResponse = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    custoResponse = client2.ProdutoCusto(x.accessToken, p1).Result;
                    foreach (var itemcusto in custoResponse.items)
                    {
                        VarejoFacil.Custo custo = _mapper.Map<VarejoFacil.Custo>(itemcusto);
                        custo.idVarejoFacil = itemcusto.id;
                        custo.assinante = assinante;

                        _custoRepositorio.Adicionar(custo);
                    }

                    p1 = p1 + custoResponse.count;

                } while (p1 < custoResponse.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }




            //PRODUTO
            try
            {
                int p1 = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoResponse = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    produtoResponse = client2.ProdutoProduto(x.accessToken, p1).Result;
                    foreach (var itemprod in produtoResponse.items)
                    {
                        VarejoFacil.Produto produtoVF = new VarejoFacil.Produto();
                        produtoVF.assinante = assinante;
                        produtoVF.idVarejoFacil = itemprod.id;
                        produtoVF.altura = itemprod.altura;
                        produtoVF.ativoNoEcommerce = itemprod.ativoNoEcommerce;
                        produtoVF.atualizaFamilia = itemprod.atualizaFamilia;
                        produtoVF.baixaNaVendaComposto = itemprod.baixaNaVendaComposto;
                        produtoVF.cest = itemprod.cest;
                        produtoVF.codigoANP = itemprod.codigoANP;
                        produtoVF.codigoInterno = itemprod.codigoInterno;
                        produtoVF.comissaoCapitacao = itemprod.comissaoCapitacao;
                        produtoVF.comissaoProducao = itemprod.comissaoProducao;
                        produtoVF.comissaoVenda = itemprod.comissaoVenda;
                        produtoVF.compoeTotalDaNota = itemprod.compoeTotalDaNota;
                        produtoVF.composicao = itemprod.composicao;
                        produtoVF.comprimento = itemprod.comprimento;
                        produtoVF.controlaEstoque = itemprod.controlaEstoque;
                        produtoVF.controlaNumeroSerie = itemprod.controlaNumeroSerie;
                        produtoVF.controlaValidade = itemprod.controlaValidade;
                        produtoVF.custoMedio = itemprod.custoMedio;
                        produtoVF.dataAlteracao = itemprod.dataAlteracao;
                        produtoVF.dataInclusao = itemprod.dataInclusao;
                        produtoVF.dataSaida = itemprod.dataSaida;
                        produtoVF.descontoMaximo1 = itemprod.descontoMaximo1;
                        produtoVF.descontoMaximo2 = itemprod.descontoMaximo2;
                        produtoVF.descontoMaximo3 = itemprod.descontoMaximo3;
                        produtoVF.descricao = itemprod.descricao;
                        produtoVF.descricaoReduzida = itemprod.descricaoReduzida;
                        produtoVF.descricaoVariavel = itemprod.descricaoVariavel;
                        produtoVF.diasDeSeguranca = itemprod.diasDeSeguranca;
                        produtoVF.endereco = itemprod.endereco;
                        produtoVF.enviaBalanca = itemprod.enviaBalanca;
                        produtoVF.fatorBonificacao = itemprod.fatorBonificacao;
                        produtoVF.fatorRendimentoCusto = itemprod.fatorRendimentoCusto;
                        produtoVF.fatorRendimentoUnidade = itemprod.fatorRendimentoUnidade;
                        produtoVF.finalidadeProduto = itemprod.finalidadeProduto;
                        produtoVF.foraDeLinha = itemprod.foraDeLinha;
                        produtoVF.fornecedorId = itemprod.fornecedorId;
                        produtoVF.frenteLoja = itemprod.frenteLoja;
                        produtoVF.funcionarioId = itemprod.funcionarioId;
                        produtoVF.generoId = itemprod.generoId;
                        produtoVF.grupoId = itemprod.grupoId;
                        produtoVF.identificadorDeOrigem = itemprod.identificadorDeOrigem;
                        produtoVF.idExterno = itemprod.idExterno;
                        produtoVF.imagem = itemprod.imagem;
                        produtoVF.incentivoZonaFranca = itemprod.incentivoZonaFranca;
                        produtoVF.incidenciaIPI = itemprod.incidenciaIPI;
                        produtoVF.indiceAT = itemprod.indiceAT;
                        produtoVF.ipi = itemprod.ipi;
                        produtoVF.itensEmbalagem = itemprod.itensEmbalagem;
                        produtoVF.itensEmbalagemTransferencia = itemprod.itensEmbalagemTransferencia;
                        produtoVF.itensEmbalagemVenda = itemprod.itensEmbalagemVenda;
                        produtoVF.largura = itemprod.largura;
                        produtoVF.localDeImpressaoId = itemprod.localDeImpressaoId;
                        produtoVF.marcaId = itemprod.marcaId;
                        produtoVF.medidaReferencial = itemprod.medidaReferencial;
                        produtoVF.mix = itemprod.mix;
                        produtoVF.modelo = itemprod.modelo;
                        produtoVF.naturezaDeImpostoFederalId = itemprod.naturezaDeImpostoFederalId;
                        produtoVF.naturezaId = itemprod.naturezaId;
                        produtoVF.nomeclaturaMercosulExcecaoId = itemprod.nomeclaturaMercosulExcecaoId;
                        produtoVF.nomeclaturaMercosulId = itemprod.nomeclaturaMercosulId;
                        produtoVF.pagaComissao = itemprod.pagaComissao;
                        produtoVF.percentualPerda = itemprod.percentualPerda;
                        produtoVF.permiteDesconto = itemprod.permiteDesconto;
                        produtoVF.pesoBruto = itemprod.pesoBruto;
                        produtoVF.pesoLiquido = itemprod.pesoLiquido;
                        produtoVF.pesoVariavel = itemprod.pesoVariavel;
                        produtoVF.precoVariavel = itemprod.precoVariavel;
                        produtoVF.producao = itemprod.producao;
                        produtoVF.produtoDestinoId = itemprod.produtoDestinoId;
                        produtoVF.qtdMaximaVenda = itemprod.qtdMaximaVenda;
                        produtoVF.quantidadeComposto = itemprod.quantidadeComposto;
                        produtoVF.quantidadeEtiqueta = itemprod.quantidadeEtiqueta;
                        produtoVF.secaoId = itemprod.secaoId;
                        produtoVF.situacaoFiscalId = itemprod.situacaoFiscalId;
                        produtoVF.situacaoFiscalSaidaId = itemprod.situacaoFiscalSaidaId;
                        produtoVF.subgrupoId = itemprod.subgrupoId;
                        produtoVF.tabelaA = itemprod.tabelaA;
                        produtoVF.textoDaReceita = itemprod.textoDaReceita;
                        produtoVF.tipoAgregacao = itemprod.tipoAgregacao;
                        produtoVF.tipoBonificacao = itemprod.tipoBonificacao;
                        produtoVF.tipoFatorKit = itemprod.tipoFatorKit;
                        produtoVF.tipoIPI = itemprod.tipoIPI;
                        produtoVF.tributacaoId = itemprod.tributacaoId;
                        produtoVF.unidadeDeCompra = itemprod.unidadeDeCompra;
                        produtoVF.unidadeDeReferencia = itemprod.unidadeDeReferencia;
                        produtoVF.unidadeDeTransferencia = itemprod.unidadeDeTransferencia;
                        produtoVF.unidadeDeVenda = itemprod.unidadeDeVenda;
                        produtoVF.validade = itemprod.validade;
                        produtoVF.validadeMinima = itemprod.validadeMinima;
                        produtoVF.valorAgregacao = itemprod.valorAgregacao;
                        produtoVF.associacao = itemprod.associacao;
                        

                        if (itemprod.aplicacoesIds != null)
                        {
                            foreach (var item in itemprod.aplicacoesIds)
                            {
                                var aplicacao = new AplicacoesIds();
                                aplicacao.aplicacoesIds = item;
                                produtoVF.AplicacoesIds.Add(aplicacao);
                            }
                        }

                        if (itemprod.caracteristicasIds != null)
                        {
                            foreach (var item in itemprod.caracteristicasIds)
                            {
                                var caracteristica = new CaracteristicasIds();
                                caracteristica.caracteristicasIds = item;
                                produtoVF.caracteristicasIds.Add(caracteristica);
                            }
                        }


                        if (itemprod.componentes != null)
                        {
                            foreach (var item in itemprod.componentes)
                            {
                                var componente = _mapper.Map<Componente>(item);
                                componente.ComponenteId = item.id;
                                componente.id = null;
                                produtoVF.Componentes.Add(componente);
                            }
                        }


                        if (itemprod.regimesDoProduto != null)
                        {
                            foreach (var item in itemprod.regimesDoProduto)
                            {
                                var regime = _mapper.Map<RegimeEstadualProduto>(item);
                                
                                produtoVF.RegimeEstadualProduto.Add(regime);
                            }
                        }


                        if (itemprod.pautasDoProduto != null)
                        {
                            foreach (var item in itemprod.pautasDoProduto)
                            {
                                var pauta = _mapper.Map<PautaDoProduto>(item);
                                
                                produtoVF.PautaDoProduto.Add(pauta);
                            }
                        }


                        if (itemprod.estoqueDoProduto != null)
                        {
                            foreach (var item in itemprod.estoqueDoProduto)
                            {
                                var estoqueDoProd = _mapper.Map<EstoqueDoProduto>(item);
                               
                                produtoVF.EstoqueDoProduto.Add(estoqueDoProd);
                            }
                        }


                        if (itemprod.itensImpostosFederais != null)
                        {
                            foreach (var item in itemprod.itensImpostosFederais)
                            {
                                var itensFederais = _mapper.Map<ItemImpostoFederal>(item);
                                itensFederais.ItemImpostoFederalId = item.id;
                                itensFederais.id = null;
                                produtoVF.ItemImpostoFederal.Add(itensFederais);
                            }
                        }
                        _produtoRepositorio.Adicionar(produtoVF);
                    }
                    p1 = p1 + produtoResponse.count;

                } while (p1 < produtoResponse.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }




            //SEÇÃO



            try
            {
                int p1 = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secao = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    secao = client2.ProdutoSecao(x.accessToken, p1).Result;
                    foreach (var item in secao.items)
                    {
                        VarejoFacil.Secao secao1 = _mapper.Map<VarejoFacil.Secao>(item);
                        secao1.assinante = assinante;
                        secao1.idVarejoFacil = Convert.ToString(item.id);

                        if (_secaoRepositorio.ValidarId(secao1.idVarejoFacil, secao1.assinante) == true)
                        {
                            _secaoRepositorio.Adicionar(secao1);
                        }
                    }

                    p1 = p1 + secao.count;

                } while (p1 < secao.total);


                List<VarejoFacil.Secao> sec = _secaoRepositorio.ObterTodos().Result.Where(s => s.assinante == assinante).ToList();

                foreach (var item in sec)
                {
                    int p2 = 0;
                    GrupoResponse grupo = null;
                    do
                    {
                        x = ApiRoutes.auth(client, usuario, senha);
                        grupo = client2.Grupo(x.accessToken, item.idVarejoFacil, p2).Result;

                        foreach (var grup in grupo.items)
                        {

                            VarejoFacil.Grupo grupo1 = _mapper.Map<VarejoFacil.Grupo>(grup);

                            grupo1.assinante = assinante;
                            grupo1.idVarejoFacil = Convert.ToString(grup.id);

                            if (_grupoRepositorio.ValidarId(grupo1.idVarejoFacil, grupo1.assinante, grupo1.secaoId) == true)
                            {

                                _grupoRepositorio.Adicionar(grupo1);
                            }

                        }
                        p2 = p2 + grupo.count;

                    } while (p2 < grupo.total);
                }


                List<VarejoFacil.Grupo> group = _grupoRepositorio.ObterTodos().Result.Where(g => g.assinante == assinante).ToList();

                foreach (var i in group)
                {
                    int p3 = 0;
                    SubGrupoResponse sub = null;
                    do
                    {
                        x = ApiRoutes.auth(client, usuario, senha);
                        sub = client2.SubGrupo(x.accessToken, i.idVarejoFacil, Convert.ToString(i.secaoId), p3).Result;

                        foreach (var s in sub.items)
                        {

                            VarejoFacil.SubGrupo sub1 = _mapper.Map<VarejoFacil.SubGrupo>(s);

                            sub1.assinante = assinante;
                            sub1.idVarejoFacil = Convert.ToString(s.id);

                            if (_subGrupoRepositorio.ValidarId(sub1.idVarejoFacil, sub1.assinante, sub1.secaoId) == true)
                            {

                                _subGrupoRepositorio.Adicionar(sub1);
                            }

                        }
                        p3 = p3 + sub.count;

                    } while (p3 < sub.total);
                }

            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);
            }


           //VENDA

            try
            {
                int p1 = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaResponse = null;

                do
                {
                    x = ApiRoutes.auth(client, usuario, senha);
                    vendaResponse = client2.VendaCuponFiscal(x.accessToken, p1, 250).Result;
                    foreach (var itemvenda in vendaResponse.items)
                    {
                        VarejoFacil.Venda venda = new VarejoFacil.Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = itemvenda.id;
                        venda.data = itemvenda.data;
                        venda.lojaId = itemvenda.lojaId;
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(itemvenda.lojaId, assinante));
                        venda.valor = itemvenda.valor;
                        venda.acrescimo = itemvenda.acrescimo;
                        venda.desconto = itemvenda.desconto;
                        venda.qtdUnidadesCanceladas = itemvenda.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = itemvenda.valorItensCancelados;
                        venda.dataVenda = itemvenda.dataVenda;
                        venda.hora = itemvenda.hora;
                        venda.cancelada = itemvenda.cancelada;
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (itemvenda.itensVenda != null)
                        {
                            foreach (var item in itemvenda.itensVenda)
                            {
                                var itensVenda = _mapper.Map<ItemVenda>(item);
                                itensVenda.ItemVendaId = item.id;
                                itensVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itensVenda.id = 0;

                                venda.itensVenda.Add(itensVenda);
                            }
                        }
                        _vendaRepositorio.Adicionar(venda);
                    }
                    p1 = p1 + vendaResponse.count;

                } while (p1 < vendaResponse.total);
            }
            catch (System.Exception ex)
            {
                erros.Add(ex.Message);

            }

            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    } 
}
