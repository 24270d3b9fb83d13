using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        [HttpGet("api/APIVarejoFacilSHOPPING_RECIFE_PE")]
        public ActionResult APIVarejoFacilSHOPPING_RECIFE_PE()
        {
            // Authentication and data calls use two clients because they sit on different base
            // paths.
            var autenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RECIFE_PE"]);
            var API_VarejoFacil = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RECIFE_PE"] + "v1");

            // This first token is replaced before each page below; the subscriber call itself is
            // sent without it.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_RECIFE_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_RECIFE_PE"];
            var token = ApiRoutes.auth(autenticacao, usuario, senha);

            #region Assinante
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try 
            {
                var response = API_VarejoFacil.Assinante().Result;

                assinante = _mapper.Map<Assinante>(response);

                assinante.idVarejoFacil = response.id;

                // The subscriber is added only when ValidarId returns true for its id, so a
                // repeated run does not insert the same subscriber twice.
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
                return BadRequest(e.Message);
            }
            #endregion

            #region Devolucao
            try
            {
                // Paging resumes from PegarUltimoValor for this subscriber, so only records past
                // what is already stored are requested. Example: 120 stored and a page of 50 fetch
                // offsets 120, 170, ... until the offset reaches total.
                var x = _devolucaoRepositorio.PegarUltimoValor(assinante);
                var response = new DevolucaoResponse();
                do
                {
                    // A fresh token is requested before every page, so each page call runs with a
                    // newly issued token.
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.FinanceiroMotivoDevolucao(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = _mapper.Map<Devolucao>(item);
                        verify.idVarejoFacil = item.id;
                        verify.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region FinanceiroCategoria
            try
            {
                var x = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                var response = new FinanceiroCategoriaResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.FinanceiroCategoria(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = _mapper.Map<CategoriaFinanceira>(item);
                        verify.assinante = assinante;
                        verify.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Pagamento

            try
            {
                var x = _pagamentoRepositorio.PegarUltimoValor(assinante);
                var response = new PDVPagamentoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    // Payments are requested 500 per page; the offset still advances by the count
                    // the service reports, not by 500.
                    response = API_VarejoFacil.PDVPagamento(token.accessToken, x, 500).Result;
                    var adicionar = new Pagamento();

                    foreach (var item in response.items)
                    {
                        // A new entity per item keeps the child collections of one payment from
                        // being shared with the next.
                        adicionar = new Pagamento();
                        adicionar.idVarejoFacil = item.id;
                        adicionar.assinante = assinante;
                        adicionar.autorizadorId = item.autorizadorId;
                        adicionar.codigoImpressora = item.codigoImpressora;
                        adicionar.contadorDocumento = item.contadorDocumento;
                        adicionar.coo = item.coo;
                        adicionar.data = item.data;
                        adicionar.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        adicionar.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        adicionar.funcionarioId = item.funcionarioId;
                        adicionar.hora = item.hora;
                        adicionar.idExterno = item.idExterno;
                        adicionar.lojaId = item.lojaId;
                        adicionar.numeroCaixa = item.numeroCaixa;
                        adicionar.numeroEquipamento = item.numeroEquipamento;
                        adicionar.sequencial = item.sequencial;
                        adicionar.sequencialOperador = item.sequencialOperador;
                        adicionar.serieEquipamento = item.serieEquipamento;
                        adicionar.valor = item.valor;

                        // Returned coupon ids, finalizations and items are each optional in the
                        // response; a null list just adds no child rows.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var item1 in item.devolucoesDeCupomIds)
                            {
                                var devolucoesDeCupomIds = new DevolucaoPagamento();
                                devolucoesDeCupomIds.IdDevolucao = item1;
                                adicionar.devolucoesDeCupomIds.Add(devolucoesDeCupomIds);
                            }
                        }

                        if (item.finalizacoes != null)
                        {
                            foreach (var item1 in item.finalizacoes)
                            {
                                var itensMap = _mapper.Map<FinalizacaoPagamento>(item1);
                                // The service id is kept in FinalizacaoPagamentoId and id is reset
                                // to 0 so the local database assigns its own key instead of
                                // reusing the remote one.
                                itensMap.FinalizacaoPagamentoId = item1.id;
                                itensMap.id = 0;
                                adicionar.finalizacoes.Add(itensMap);

                            }
                        }

                        if (item.itensPagamento != null)
                        {
                            foreach (var item2 in item.itensPagamento)
                            {
                                var itensMap = _mapper.Map<ItemPagamento>(item2);
                                adicionar.itensPagamento.Add(itensMap);
                            }
                        }

                        _pagamentoRepositorio.Adicionar(adicionar);

                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Recebimento
            try
            {
                var x = _recebimentoRepositorio.PegarUltimoValor(assinante);
                var response = new PDVRecebimentoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.PDVRecebimento(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = new Recebimento();
                        verify.assinante = assinante;
                        // RecebimentoId is cleared so the row gets no link from the remote data;
                        // the service id lives in idVarejoFacil.
                        verify.RecebimentoId = null;
                        verify.idVarejoFacil = item.id;
                        verify.idExterno = item.idExterno;
                        verify.sequencial = item.sequencial;
                        verify.numeroCaixa = item.numeroCaixa;
                        verify.data = item.data;
                        verify.lojaId = item.lojaId;
                        verify.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        verify.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        verify.funcionarioId = item.funcionarioId;
                        verify.autorizadorId = item.autorizadorId;
                        verify.codigoImpressora = item.codigoImpressora;
                        verify.contadorDocumento = item.contadorDocumento;
                        verify.coo = item.coo;
                        verify.numeroEquipamento = item.numeroEquipamento;
                        verify.sequencialOperador = item.sequencialOperador;
                        verify.serieEquipamento = item.serieEquipamento;
                        verify.valor = item.valor;

                        if (item.finalizacoes != null)
                        {
                            foreach (var item1 in item.finalizacoes)
                            {
                                var itensMap = _mapper.Map<FinalizacaoRecebimento>(item1);
                                // The remote finalization id is stored as FinalizacaoRecebimentoId and id is
                                // reset to 0 so the database generates the key.
                                itensMap.FinalizacaoRecebimentoId = item1.id;
                                itensMap.id = 0;
                                verify.finalizacoes.Add(itensMap);
                            }
                        }

                        if (item.itensRecebimento != null)
                        {
                            foreach (var item1 in item.itensRecebimento)
                            {
                                var itensMap = _mapper.Map<ItemRecebimento>(item1);
                                // Same split as above: the remote item id goes into
                                // ItemRecebimentoId and the local key is left for the database.
                                itensMap.ItemRecebimentoId = item1.id;
                                itensMap.id = 0;
                                verify.itensRecebimento.Add(itensMap);
                            }
                        }

                        _recebimentoRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region DevolucaoCupom
            try
            {
                var x = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                var response = new DevolucaoCupomResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.PDVTrocasDevolucaoCupon(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = _mapper.Map<DevolucaoCupom>(item);
                        verify.idVarejoFacil = item.id;
                        verify.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);

            }
            #endregion

            #region Loja
            try
            {
                var x = _lojaRepositorio.PegarUltimoValor(assinante);
                var response = new LojaResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.Loja(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = new Loja();
                        // Like the other child lists, locaisDaLojaId is null-checked, so a store
                        // without it is stored with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var data2 in item.locaisDaLojaId)
                            {
                                var locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = data2;
                                verify.locaisDaLojaId.Add(locaisDaLojaId);
                            }

                        verify.assinante = assinante;
                        verify.idVarejoFacil = item.id;
                        verify.agenteValidacao = item.agenteValidacao;
                        verify.aliquotaTotal = item.aliquotaTotal;
                        verify.atividadeEconomicaEnum = item.atividadeEconomica;
                        verify.ativo = item.ativo;
                        verify.bairro = item.bairro;
                        verify.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        verify.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        verify.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        verify.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        verify.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        verify.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        verify.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        verify.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        verify.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        verify.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        verify.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        verify.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        verify.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        verify.cei = item.cei;
                        verify.cep = item.cep;
                        verify.chaveDoServer = item.chaveDoServer;
                        verify.codigoIbge = item.codigoIbge;
                        verify.codigoPais = item.codigoPais;
                        verify.codReceitaCOFINS = item.codReceitaCOFINS;
                        verify.codReceitaICMS = item.codReceitaICMS;
                        verify.codReceitaICMSST = item.codReceitaICMSST;
                        verify.codReceitaPIS = item.codReceitaPIS;
                        verify.codRecolherICMSST = item.codRecolherICMSST;
                        verify.cofins = item.cofins;
                        verify.complemento = item.complemento;
                        verify.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        verify.conciliadora = item.conciliadora;
                        verify.contaDeEmailId = item.contaDeEmailId;
                        verify.controlaCartao = item.controlaCartao;
                        verify.controlaValidade = item.controlaValidade;
                        verify.cpp = item.cpp;
                        verify.crt = item.crt;
                        verify.csll = item.csll;
                        verify.descricaoMunicipio = item.descricaoMunicipio;
                        verify.ecommerce = item.ecommerce;
                        verify.email = item.email;
                        verify.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        verify.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        verify.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        verify.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        verify.faixaFinal = item.faixaFinal;
                        verify.faixaInicial = item.faixaInicial;
                        verify.fantasia = item.fantasia;
                        verify.faturamedoInicial = item.faturamedoInicial;
                        verify.fax = item.fax;
                        verify.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        verify.holdingId = item.holdingId;
                        verify.homePage = item.homePage;
                        verify.icms = item.icms;
                        verify.idExterno = item.idExterno;
                        verify.inscricaoMunicipal = item.inscricaoMunicipal;
                        verify.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        verify.ip = item.ip;
                        verify.ipi = item.ipi;
                        verify.irpj = item.irpj;
                        verify.iss = item.iss;
                        verify.logradouro = item.logradouro;
                        verify.matriz = item.matriz;
                        verify.meses = item.meses;
                        verify.metroQuadrado = item.metroQuadrado;
                        verify.mix = item.mix;
                        verify.nome = item.nome;
                        verify.numero = item.numero;
                        verify.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        verify.numeroDoDocumento = item.numeroDoDocumento;
                        verify.orgaoExpedidor = item.orgaoExpedidor;
                        verify.perfilFiscal = item.perfilFiscal;
                        verify.pis = item.pis;
                        verify.pontoReferencia = item.pontoReferencia;
                        verify.porta = item.porta;
                        verify.precoAplicado = item.precoAplicado;
                        verify.ramoAtuacaoId = item.ramoAtuacaoId;
                        verify.redeSocial = item.redeSocial;
                        verify.regimeEstadual = item.regimeEstadual;
                        verify.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        verify.regimeFederal = item.regimeFederal;
                        verify.regimeMunicipal = item.regimeMunicipal;
                        verify.sigla = item.sigla;
                        verify.suframa = item.suframa;
                        verify.telefone1 = item.telefone1;
                        verify.telefone2 = item.telefone2;
                        verify.tipo = item.tipo;
                        verify.tipoContribuinte = item.tipoContribuinte;
                        verify.tokenBRWS = item.tokenBRWS;
                        verify.tokenNetpoints = item.tokenNetpoints;
                        verify.twitter = item.twitter;
                        verify.uf = item.uf;
                        verify.validarIcms = item.validarIcms;
                        verify.validarPisCofins = item.validarPisCofins;
                        verify.versaoDoPDV = item.versaoDoPDV;
                        verify.versaoDoServer = item.versaoDoServer;
                        verify.versaoNFe = item.versaoNFe;

                        _lojaRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Preco
            try
            {
                var x = _precoRepositorio.PegarUltimoValor(assinante);
                var response = new PrecoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.ProdutoPreco(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = _mapper.Map<Preco>(item);
                        verify.assinante = assinante;
                        verify.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Genero
            try
            {
                var x = _generoRepositorio.PegarUltimoValor(assinante);
                var response = new GeneroResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.ProdutoGenero(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = _mapper.Map<Genero>(item);
                        verify.idVarejoFacil = item.id;
                        verify.assinante = assinante;
                        _generoRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Custo
            try
            {
                var x = _custoRepositorio.PegarUltimoValor(assinante);
                var response = new CustoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.ProdutoCusto(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = _mapper.Map<Custo>(item);
                        verify.idVarejoFacil = item.id;
                        verify.assinante = assinante;
                        _custoRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Produto
            try
            {
                var x = _produtoRepositorio.PegarUltimoValor(assinante);
                var response = new ProdutoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    response = API_VarejoFacil.ProdutoProduto(token.accessToken, x).Result;

                    foreach (var item in response.items)
                    {
                        var verify = new Produto();
                        verify.assinante = assinante;
                        verify.idVarejoFacil = item.id;
                        verify.altura = item.altura;
                        verify.ativoNoEcommerce = item.ativoNoEcommerce;
                        verify.atualizaFamilia = item.atualizaFamilia;
                        verify.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        verify.cest = item.cest;
                        verify.codigoANP = item.codigoANP;
                        verify.codigoInterno = item.codigoInterno;
                        verify.comissaoCapitacao = item.comissaoCapitacao;
                        verify.comissaoProducao = item.comissaoProducao;
                        verify.comissaoVenda = item.comissaoVenda;
                        verify.compoeTotalDaNota = item.compoeTotalDaNota;
                        verify.composicao = item.composicao;
                        verify.comprimento = item.comprimento;
                        verify.controlaEstoque = item.controlaEstoque;
                        verify.controlaNumeroSerie = item.controlaNumeroSerie;
                        verify.controlaValidade = item.controlaValidade;
                        verify.custoMedio = item.custoMedio;
                        verify.dataAlteracao = item.dataAlteracao;
                        verify.dataInclusao = item.dataInclusao;
                        verify.dataSaida = item.dataSaida;
                        verify.descontoMaximo1 = item.descontoMaximo1;
                        verify.descontoMaximo2 = item.descontoMaximo2;
                        verify.descontoMaximo3 = item.descontoMaximo3;
                        verify.descricao = item.descricao;
                        verify.descricaoReduzida = item.descricaoReduzida;
                        verify.descricaoVariavel = item.descricaoVariavel;
                        verify.diasDeSeguranca = item.diasDeSeguranca;
                        verify.endereco = item.endereco;
                        verify.enviaBalanca = item.enviaBalanca;
                        verify.fatorBonificacao = item.fatorBonificacao;
                        verify.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        verify.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        verify.finalidadeProduto = item.finalidadeProduto;
                        verify.foraDeLinha = item.foraDeLinha;
                        verify.fornecedorId = item.fornecedorId;
                        verify.frenteLoja = item.frenteLoja;
                        verify.funcionarioId = item.funcionarioId;
                        verify.generoId = item.generoId;
                        verify.grupoId = item.grupoId;
                        verify.identificadorDeOrigem = item.identificadorDeOrigem;
                        verify.idExterno = item.idExterno;
                        verify.imagem = item.imagem;
                        verify.incentivoZonaFranca = item.incentivoZonaFranca;
                        verify.incidenciaIPI = item.incidenciaIPI;
                        verify.indiceAT = item.indiceAT;
                        verify.ipi = item.ipi;
                        verify.itensEmbalagem = item.itensEmbalagem;
                        verify.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        verify.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        verify.largura = item.largura;
                        verify.localDeImpressaoId = item.localDeImpressaoId;
                        verify.marcaId = item.marcaId;
                        verify.medidaReferencial = item.medidaReferencial;
                        verify.mix = item.mix;
                        verify.modelo = item.modelo;
                        verify.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        verify.naturezaId = item.naturezaId;
                        verify.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        verify.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        verify.pagaComissao = item.pagaComissao;
                        verify.percentualPerda = item.percentualPerda;
                        verify.permiteDesconto = item.permiteDesconto;
                        verify.pesoBruto = item.pesoBruto;
                        verify.pesoLiquido = item.pesoLiquido;
                        verify.pesoVariavel = item.pesoVariavel;
                        verify.precoVariavel = item.precoVariavel;
                        verify.producao = item.producao;
                        verify.produtoDestinoId = item.produtoDestinoId;
                        verify.qtdMaximaVenda = item.qtdMaximaVenda;
                        verify.quantidadeComposto = item.quantidadeComposto;
                        verify.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        verify.secaoId = item.secaoId;
                        verify.situacaoFiscalId = item.situacaoFiscalId;
                        verify.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        verify.subgrupoId = item.subgrupoId;
                        verify.tabelaA = item.tabelaA;
                        verify.textoDaReceita = item.textoDaReceita;
                        verify.tipoAgregacao = item.tipoAgregacao;
                        verify.tipoBonificacao = item.tipoBonificacao;
                        verify.tipoFatorKit = item.tipoFatorKit;
                        verify.tipoIPI = item.tipoIPI;
                        verify.tributacaoId = item.tributacaoId;
                        verify.unidadeDeCompra = item.unidadeDeCompra;
                        verify.unidadeDeReferencia = item.unidadeDeReferencia;
                        verify.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        verify.unidadeDeVenda = item.unidadeDeVenda;
                        verify.validade = item.validade;
                        verify.validadeMinima = item.validadeMinima;
                        verify.valorAgregacao = item.valorAgregacao;
                        verify.associacao = item.associacao;

                        if (item.aplicacoesIds != null)
                        {
                            foreach (var data2 in item.aplicacoesIds)
                            {
                                var aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = data2;
                                verify.AplicacoesIds.Add(aplicacoesIds);
                            }
                        }

                        if (item.caracteristicasIds != null)
                        {
                            foreach (var data2 in item.caracteristicasIds)
                            {
                                var caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = data2;
                                verify.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }

                        if (item.componentes != null)
                        {
                            foreach (var data in item.componentes)
                            {
                                var componentes = _mapper.Map<Componente>(data);
                                componentes.ComponenteId = data.id;
                                // id is nulled so the component gets a database-generated key; the
                                // remote id is kept in ComponenteId.
                                componentes.id = null;
                                verify.Componentes.Add(componentes);
                            }
                        }

                        if (item.regimesDoProduto != null)
                        {
                            foreach (var data in item.regimesDoProduto)
                            {
                                var regimesDoProduto = _mapper.Map<RegimeEstadualProduto>(data);
                                verify.RegimeEstadualProduto.Add(regimesDoProduto);
                            }
                        }

                        if (item.pautasDoProduto != null)
                        {
                            foreach (var data in item.pautasDoProduto)
                            {
                                var pautasDoProduto = _mapper.Map<PautaDoProduto>(data);
                                verify.PautaDoProduto.Add(pautasDoProduto);
                            }
                        }

                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var data in item.estoqueDoProduto)
                            {
                                var estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(data);

                                verify.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var data in item.itensImpostosFederais)
                            {
                                var itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(data);
                                itemImpostoFederal.ItemImpostoFederalId = data.id;
                                // The remote federal tax item id is moved to ItemImpostoFederalId
                                // and the local key left null for the database.
                                itemImpostoFederal.id = null;
                                verify.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }

                        _produtoRepositorio.Adicionar(verify);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Secao
            try
            {
                // Sections resume from the stored offset, but groups and subgroups below always
                // restart at 0 for every parent.
                var SecaoIndex = _secaoRepositorio.PegarUltimoValor(assinante);
                var secaoResponse = new SecaoResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    secaoResponse = API_VarejoFacil.ProdutoSecao(token.accessToken, SecaoIndex).Result;
                    
                    foreach (var data in secaoResponse.items)
                    {
                        var adicionar = _mapper.Map<Secao>(data);
                        adicionar.assinante = assinante;
                        // The remote id is stored as a string; ValidarId skips sections already
                        // stored for this subscriber, which matters here because the group pass
                        // reads every stored section.
                        adicionar.idVarejoFacil = Convert.ToString(data.id);
                        if (_secaoRepositorio.ValidarId(adicionar.idVarejoFacil, adicionar.assinante))
                        {
                            _secaoRepositorio.Adicionar(adicionar);
                        }
                    }

                    SecaoIndex = SecaoIndex + secaoResponse.count;

                } while (SecaoIndex < secaoResponse.total);

                // Groups are fetched for every section stored for this subscriber, not only the
                // ones added in this run, so each call re-pages all groups.
                var secao = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
                foreach (var data in secao)
                {
                    var GrupoIndex = 0;
                    var response = new GrupoResponse();

                    do
                    {
                        token = ApiRoutes.auth(autenticacao, usuario, senha);
                        response = API_VarejoFacil.Grupo(token.accessToken, data.idVarejoFacil, GrupoIndex).Result;

                        foreach (var item in response.items)
                        {
                            var adicionar = _mapper.Map<Grupo>(item);
                            adicionar.assinante = assinante;
                            adicionar.idVarejoFacil = Convert.ToString(item.id);
                            // A group is a duplicate only when id, subscriber and secaoId all
                            // match, so the same group id under another section is kept.
                            if (_grupoRepositorio.ValidarId(adicionar.idVarejoFacil, adicionar.assinante, adicionar.secaoId))
                            {
                                _grupoRepositorio.Adicionar(adicionar);
                            }
                        }

                        GrupoIndex = GrupoIndex + response.count;

                    } while (GrupoIndex < response.total);
                }

                // Subgroups need both the group id and its secaoId, which is why they run after
                // all groups are stored.
                var grupo = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
                foreach (var data in grupo)
                {
                    var SubGrupoIndex = 0;
                    var subGrupoResponse = new SubGrupoResponse();

                    do
                    {
                        token = ApiRoutes.auth(autenticacao, usuario, senha);
                        subGrupoResponse = API_VarejoFacil.SubGrupo(token.accessToken, data.idVarejoFacil, Convert.ToString(data.secaoId), SubGrupoIndex).Result;
                        
                        foreach (var item in subGrupoResponse.items)
                        {
                            var adicionar = _mapper.Map<SubGrupo>(item);
                            adicionar.assinante = assinante;
                            adicionar.idVarejoFacil = Convert.ToString(item.id);

                            // Same three-part duplicate check as groups, keyed by section rather
                            // than by group.
                            if (_subGrupoRepositorio.ValidarId(adicionar.idVarejoFacil, adicionar.assinante, adicionar.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(adicionar);
                            }
                        }
                        SubGrupoIndex = SubGrupoIndex + subGrupoResponse.count;
                    } while (SubGrupoIndex < subGrupoResponse.total);
                }
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Venda
            try
            {
                var x = _vendaRepositorio.PegarUltimoValor(assinante);
                var response = new VendaResponse();
                do
                {
                    token = ApiRoutes.auth(autenticacao, usuario, senha);
                    // Sales are requested 250 per page, while the offset still advances by the
                    // reported count.
                    response = API_VarejoFacil.VendaCuponFiscal(token.accessToken, x, 250).Result;
                    var adicionar = new Venda();

                    foreach (var item in response.items)
                    {
                        adicionar = new Venda();
                        adicionar.assinante = assinante;
                        adicionar.idVarejoFacil = item.id;
                        adicionar.data = item.data;
                        adicionar.lojaId = item.lojaId;
                        // The store CNPJ is read from stores already saved, so the Loja section
                        // must have run first; Convert.ToInt64 turns null into 0 and throws on
                        // text that is not a number, which ends the whole Venda section.
                        adicionar.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        adicionar.valor = item.valor;
                        adicionar.acrescimo = item.acrescimo;
                        adicionar.desconto = item.desconto;
                        adicionar.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        adicionar.valorItensCancelados = item.valorItensCancelados;
                        adicionar.dataVenda = item.dataVenda;
                        adicionar.hora = item.hora;
                        adicionar.cancelada = item.cancelada;
                        // If ObterPorCNPJ found no subscriber, assinante is null here and this line
                        // throws for the first sale.
                        adicionar.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        adicionar.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var data in item.itensVenda)
                            {
                                var adicionar2 = _mapper.Map<ItemVenda>(data);
                                adicionar2.ItemVendaId = data.id;
                                // Each sale item keeps its parent's service id, and id is set to 0
                                // so the database assigns the key.
                                adicionar2.idVarejoFacilVenda = adicionar.idVarejoFacil;
                                adicionar2.id = 0;
                                adicionar.itensVenda.Add(adicionar2);
                            }
                        }

                        _vendaRepositorio.Adicionar(adicionar);
                    }

                    x = x + response.count;
                } while (x < response.total);
            }
            catch(Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion
            // Ok is returned only when every section worked; otherwise 400 with the messages of
            // the exceptions the sections caught.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }

    }
}
