using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Helpers;
using Refit;
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.Requests;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.InterfaceConsumoVarejoFacil;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        [HttpGet]
        [Route("api/APIVarejoFacilSHOPPING_PAULISTA_PE")]
        public ActionResult APIVarejoFacilSHOPPING_PAULISTA_PE()
        {
            var autoVarejo = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_PAULISTA_PE"]);

            var moniVarejo = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_PAULISTA_PE"] + "v1");

            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_PAULISTA_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_PAULISTA_PE"];
            AuthResponse token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

            Assinante assinanteJaInserido = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                var RespostaAssinante = moniVarejo.Assinante().Result;

                assinanteJaInserido = _mapper.Map<Assinante>(RespostaAssinante);
                assinanteJaInserido.idVarejoFacil = RespostaAssinante.id;

                if (_assinanteRepositorio.ValidarId(assinanteJaInserido.idVarejoFacil, assinanteJaInserido))
                {
                    _assinanteRepositorio.Adicionar(assinanteJaInserido);
                }

                assinanteJaInserido = _assinanteRepositorio.ObterPorCNPJ(assinanteJaInserido.cnpj);
            }
            catch (Exception e)
            {
                return BadRequest(e.Message);
            }

            //Devolucao
            try
            {
                int skip = _devolucaoRepositorio.PegarUltimoValor(assinanteJaInserido);                    

                DevolucaoResponse devolucao = null;

                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    devolucao = moniVarejo.FinanceiroMotivoDevolucao(token_auth.accessToken, skip).Result;

                    foreach (var item in devolucao.items)
                    {
                        Devolucao motivoDevolucao = _mapper.Map<Devolucao>(item);

                        motivoDevolucao.idVarejoFacil = item.id;

                        motivoDevolucao.assinante = assinanteJaInserido;

                        _devolucaoRepositorio.Adicionar(motivoDevolucao);
                    }

                    skip += devolucao.count;
                }
                while (skip < devolucao.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //FinanceiroCategoria
            try
            {
                int skip = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinanteJaInserido);

                FinanceiroCategoriaResponse financeiroCategoria = null;

                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    financeiroCategoria = moniVarejo.FinanceiroCategoria(token_auth.accessToken, skip).Result;

                    foreach (var item in financeiroCategoria.items)
                    {
                        CategoriaFinanceira financeiroCategoriaValue = _mapper.Map<CategoriaFinanceira>(item);

                        financeiroCategoriaValue.assinante = assinanteJaInserido;

                        financeiroCategoriaValue.idVarejoFacil = item.id;

                        _categoriaFinanceiraRepositorio.Adicionar(financeiroCategoriaValue);
                    }

                    skip += financeiroCategoria.count;
                }
                while (skip < financeiroCategoria.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //PDVPagamento
            try
            {
                int skip = _pagamentoRepositorio.PegarUltimoValor(assinanteJaInserido);

                PDVPagamentoResponse pagamento = null;
                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    pagamento = moniVarejo.PDVPagamento(token_auth.accessToken, skip, 500).Result;

                    foreach (var item in pagamento.items)
                    {
                        Pagamento pagamentoValue = new Pagamento();

                        pagamentoValue.idVarejoFacil = item.id;

                        pagamentoValue.assinante = assinanteJaInserido;
                        pagamentoValue.autorizadorId = item.autorizadorId;
                        pagamentoValue.codigoImpressora = item.codigoImpressora;
                        pagamentoValue.contadorDocumento = item.contadorDocumento;
                        pagamentoValue.coo = item.coo;
                        pagamentoValue.data = item.data;
                        pagamentoValue.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        pagamentoValue.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        pagamentoValue.funcionarioId = item.funcionarioId;
                        pagamentoValue.hora = item.hora;
                        pagamentoValue.idExterno = item.idExterno;
                        pagamentoValue.lojaId = item.lojaId;
                        pagamentoValue.numeroCaixa = item.numeroCaixa;
                        pagamentoValue.numeroEquipamento = item.numeroEquipamento;
                        pagamentoValue.sequencial = item.sequencial;
                        pagamentoValue.sequencialOperador = item.sequencialOperador;
                        pagamentoValue.serieEquipamento = item.serieEquipamento;
                        pagamentoValue.valor = item.valor;

                        if (item.devolucoesDeCupomIds != null)
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devol = new DevolucaoPagamento();

                                devol.IdDevolucao = idDevolucao;

                                pagamentoValue.devolucoesDeCupomIds.Add(devol);
                            }

                        if (item.finalizacoes != null)
                            foreach (var itemFinalizacoes in item.finalizacoes)
                            {
                                FinalizacaoPagamento finalizacao = _mapper
                                    .Map<FinalizacaoPagamento>(itemFinalizacoes);

                                finalizacao.FinalizacaoPagamentoId = itemFinalizacoes.id;

                                finalizacao.id = 0;
                              

                                pagamentoValue.finalizacoes.Add(finalizacao);
                            }

                        if (item.itensPagamento != null)
                            foreach (var itemPagamento in item.itensPagamento)
                            {   
                                ItemPagamento itemPagamentoValue = _mapper.Map<ItemPagamento>(itemPagamento);

                                pagamentoValue.itensPagamento.Add(itemPagamentoValue);
                            }

                        _pagamentoRepositorio.Adicionar(pagamentoValue);
                    }

                    skip += pagamento.count;
                }
                while (skip < pagamento.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //PDVRecebimento
            try
            {
                int skip = _recebimentoRepositorio.PegarUltimoValor(assinanteJaInserido);

                PDVRecebimentoResponse recebimento = null;
                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    recebimento = moniVarejo.PDVRecebimento(token_auth.accessToken, skip).Result;

                    foreach (var item in recebimento.items)
                    {
                        Recebimento recebimentoValue = new Recebimento();

                        recebimentoValue.assinante = assinanteJaInserido;
                        recebimentoValue.RecebimentoId = null;
                        recebimentoValue.idVarejoFacil = item.id;
                        recebimentoValue.idExterno = item.idExterno;
                        recebimentoValue.sequencial = item.sequencial;
                        recebimentoValue.numeroCaixa = item.numeroCaixa;
                        recebimentoValue.data = item.data;
                        recebimentoValue.lojaId = item.lojaId;
                        recebimentoValue.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        recebimentoValue.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        recebimentoValue.funcionarioId = item.funcionarioId;
                        recebimentoValue.autorizadorId = item.autorizadorId;
                        recebimentoValue.codigoImpressora = item.codigoImpressora;
                        recebimentoValue.contadorDocumento = item.contadorDocumento;
                        recebimentoValue.coo = item.coo;
                        recebimentoValue.numeroEquipamento = item.numeroEquipamento;
                        recebimentoValue.sequencialOperador = item.sequencialOperador;
                        recebimentoValue.serieEquipamento = item.serieEquipamento;
                        recebimentoValue.valor = item.valor;

                        if (item.finalizacoes != null)
                            foreach (var itemFinalizacoes in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacao = _mapper
                                    .Map<FinalizacaoRecebimento>(itemFinalizacoes);

                                finalizacao.FinalizacaoRecebimentoId = itemFinalizacoes.id;

                                finalizacao.id = 0;

                                recebimentoValue.finalizacoes.Add(finalizacao);
                            }

                        if (item.itensRecebimento != null)
                            foreach (var itemsRecebimento in item.itensRecebimento)
                            {
                                ItemRecebimento itemRecebimentoValue = _mapper
                                    .Map<ItemRecebimento>(itemsRecebimento);

                                itemRecebimentoValue.ItemRecebimentoId = itemsRecebimento.id;

                                itemRecebimentoValue.id = 0;

                                recebimentoValue.itensRecebimento.Add(itemRecebimentoValue);
                            }

                        _recebimentoRepositorio.Adicionar(recebimentoValue);
                    }

                    skip += recebimento.count;
                }
                while (skip < recebimento.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //PDVTrocasDevolucao
            try
            {
                int skip = _devolucaoCupomRepositorio.PegarUltimoValor(assinanteJaInserido);

                DevolucaoCupomResponse devolucaoCupom = null;

                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    devolucaoCupom = moniVarejo.PDVTrocasDevolucaoCupon(token_auth.accessToken, skip).Result;

                    foreach (var item in devolucaoCupom.items)
                    {
                        DevolucaoCupom _motivoDevolucao = _mapper.Map<DevolucaoCupom>(item);

                        _motivoDevolucao.idVarejoFacil = item.id;

                        _motivoDevolucao.assinante = assinanteJaInserido;

                        _devolucaoCupomRepositorio.Adicionar(_motivoDevolucao);
                    }

                    skip += devolucaoCupom.count;
                }
                while (skip < devolucaoCupom.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Loja
            try
            {
                int skip = _lojaRepositorio.PegarUltimoValor(assinanteJaInserido);

                LojaResponse loja = null;

                
                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    loja = moniVarejo.Loja(token_auth.accessToken, skip).Result;

                    foreach (var item in loja.items)
                    {
                        Loja _loja = new Loja();

                        if (item.locaisDaLojaId != null)
                            foreach (int idLoja in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId local = new LocaisDaLojaId();

                                local.idLoja = idLoja;

                                _loja.locaisDaLojaId.Add(local);
                            }

                        _loja.assinante = assinanteJaInserido;

                        _loja.idVarejoFacil = item.id;
                        _loja.agenteValidacao = item.agenteValidacao;
                        _loja.aliquotaTotal = item.aliquotaTotal;
                        _loja.atividadeEconomicaEnum = item.atividadeEconomica;
                        _loja.ativo = item.ativo;
                        _loja.bairro = item.bairro;
                        _loja.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        _loja.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        _loja.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        _loja.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        _loja.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        _loja.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        _loja.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        _loja.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        _loja.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        _loja.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        _loja.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        _loja.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        _loja.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        _loja.cei = item.cei;
                        _loja.cep = item.cep;
                        _loja.chaveDoServer = item.chaveDoServer;
                        _loja.codigoIbge = item.codigoIbge;
                        _loja.codigoPais = item.codigoPais;
                        _loja.codReceitaCOFINS = item.codReceitaCOFINS;
                        _loja.codReceitaICMS = item.codReceitaICMS;
                        _loja.codReceitaICMSST = item.codReceitaICMSST;
                        _loja.codReceitaPIS = item.codReceitaPIS;
                        _loja.codRecolherICMSST = item.codRecolherICMSST;
                        _loja.cofins = item.cofins;
                        _loja.complemento = item.complemento;
                        _loja.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        _loja.conciliadora = item.conciliadora;
                        _loja.contaDeEmailId = item.contaDeEmailId;
                        _loja.controlaCartao = item.controlaCartao;
                        _loja.controlaValidade = item.controlaValidade;
                        _loja.cpp = item.cpp;
                        _loja.crt = item.crt;
                        _loja.csll = item.csll;
                        _loja.descricaoMunicipio = item.descricaoMunicipio;
                        _loja.ecommerce = item.ecommerce;
                        _loja.email = item.email;
                        _loja.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        _loja.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        _loja.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        _loja.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        _loja.faixaFinal = item.faixaFinal;
                        _loja.faixaInicial = item.faixaInicial;
                        _loja.fantasia = item.fantasia;
                        _loja.faturamedoInicial = item.faturamedoInicial;
                        _loja.fax = item.fax;
                        _loja.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        _loja.holdingId = item.holdingId;
                        _loja.homePage = item.homePage;
                        _loja.icms = item.icms;
                        _loja.idExterno = item.idExterno;
                        _loja.inscricaoMunicipal = item.inscricaoMunicipal;
                        _loja.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        _loja.ip = item.ip;
                        _loja.ipi = item.ipi;
                        _loja.irpj = item.irpj;
                        _loja.iss = item.iss;
                        _loja.logradouro = item.logradouro;
                        _loja.matriz = item.matriz;
                        _loja.meses = item.meses;
                        _loja.metroQuadrado = item.metroQuadrado;
                        _loja.mix = item.mix;
                        _loja.nome = item.nome;
                        _loja.numero = item.numero;
                        _loja.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        _loja.numeroDoDocumento = item.numeroDoDocumento;
                        _loja.orgaoExpedidor = item.orgaoExpedidor;
                        _loja.perfilFiscal = item.perfilFiscal;
                        _loja.pis = item.pis;
                        _loja.pontoReferencia = item.pontoReferencia;
                        _loja.porta = item.porta;
                        _loja.precoAplicado = item.precoAplicado;
                        _loja.ramoAtuacaoId = item.ramoAtuacaoId;
                        _loja.redeSocial = item.redeSocial;
                        _loja.regimeEstadual = item.regimeEstadual;
                        _loja.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        _loja.regimeFederal = item.regimeFederal;
                        _loja.regimeMunicipal = item.regimeMunicipal;
                        _loja.sigla = item.sigla;
                        _loja.suframa = item.suframa;
                        _loja.telefone1 = item.telefone1;
                        _loja.telefone2 = item.telefone2;
                        _loja.tipo = item.tipo;
                        _loja.tipoContribuinte = item.tipoContribuinte;
                        _loja.tokenBRWS = item.tokenBRWS;
                        _loja.tokenNetpoints = item.tokenNetpoints;
                        _loja.twitter = item.twitter;
                        _loja.uf = item.uf;
                        _loja.validarIcms = item.validarIcms;
                        _loja.validarPisCofins = item.validarPisCofins;
                        _loja.versaoDoPDV = item.versaoDoPDV;
                        _loja.versaoDoServer = item.versaoDoServer;
                        _loja.versaoNFe = item.versaoNFe;

                        _lojaRepositorio.Adicionar(_loja);
                    }

                    skip += loja.count;
                }
                while (skip < loja.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Preço
            try
            {
                int skip = _precoRepositorio.PegarUltimoValor(assinanteJaInserido);

                PrecoResponse preco = null;
               
                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    preco = moniVarejo.ProdutoPreco(token_auth.accessToken, skip).Result;

                    foreach (var item in preco.items)
                    {
                        var preco_ = _mapper.Map<Preco>(item);

                        preco_.assinante = assinanteJaInserido;

                        preco_.idVarejoFacil = item.id;

                        _precoRepositorio.Adicionar(preco_);
                    }

                    skip += preco.count;
                }
                while (skip < preco.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Genero
            try
            {
                int skip = _generoRepositorio.PegarUltimoValor(assinanteJaInserido);

                GeneroResponse genero = null;
             
                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    genero = moniVarejo.ProdutoGenero(token_auth.accessToken, skip).Result;

                    foreach (var item in genero.items)
                    {
                        Genero genero_ = _mapper.Map<Genero>(item);

                        genero_.idVarejoFacil = item.id;
                        genero_.assinante = assinanteJaInserido;

                        _generoRepositorio.Adicionar(genero_);
                    }

                    skip += genero.count;
                }
                while (skip < genero.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Custo
            try
            {
                int skip = _custoRepositorio.PegarUltimoValor(assinanteJaInserido);

                CustoResponse custo = null;

               
                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    custo = moniVarejo.ProdutoCusto(token_auth.accessToken, skip).Result;

                    foreach (var item in custo.items)
                    {
                        Custo custo_ = _mapper.Map<Custo>(item);

                        custo_.idVarejoFacil = item.id;
                        custo_.assinante = assinanteJaInserido;

                        _custoRepositorio.Adicionar(custo_);
                    }

                    skip += custo.count;
                }
                while (skip < custo.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Produto
            try
            {
                int skip = _produtoRepositorio.PegarUltimoValor(assinanteJaInserido);

                ProdutoResponse produto = null;

                
                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    produto = moniVarejo.ProdutoProduto(token_auth.accessToken, skip).Result;

                    foreach (var item in produto.items)
                    {
                        APICalsarex.Dominio.Entidades.VarejoFacil.Produto produtos = new Dominio.Entidades.VarejoFacil.Produto();

                        produtos.assinante = assinanteJaInserido;

                        produtos.idVarejoFacil = item.id;                      
                        produtos.altura = item.altura;
                        produtos.ativoNoEcommerce = item.ativoNoEcommerce;
                        produtos.atualizaFamilia = item.atualizaFamilia;
                        produtos.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        produtos.cest = item.cest;
                        produtos.codigoANP = item.codigoANP;
                        produtos.codigoInterno = item.codigoInterno;
                        produtos.comissaoCapitacao = item.comissaoCapitacao;
                        produtos.comissaoProducao = item.comissaoProducao;
                        produtos.comissaoVenda = item.comissaoVenda;
                        produtos.compoeTotalDaNota = item.compoeTotalDaNota;
                        produtos.composicao = item.composicao;
                        produtos.comprimento = item.comprimento;
                        produtos.controlaEstoque = item.controlaEstoque;
                        produtos.controlaNumeroSerie = item.controlaNumeroSerie;
                        produtos.controlaValidade = item.controlaValidade;
                        produtos.custoMedio = item.custoMedio;
                        produtos.dataAlteracao = item.dataAlteracao;
                        produtos.dataInclusao = item.dataInclusao;
                        produtos.dataSaida = item.dataSaida;
                        produtos.descontoMaximo1 = item.descontoMaximo1;
                        produtos.descontoMaximo2 = item.descontoMaximo2;
                        produtos.descontoMaximo3 = item.descontoMaximo3;
                        produtos.descricao = item.descricao;
                        produtos.descricaoReduzida = item.descricaoReduzida;
                        produtos.descricaoVariavel = item.descricaoVariavel;
                        produtos.diasDeSeguranca = item.diasDeSeguranca;
                        produtos.endereco = item.endereco;
                        produtos.enviaBalanca = item.enviaBalanca;
                        produtos.fatorBonificacao = item.fatorBonificacao;
                        produtos.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        produtos.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        produtos.finalidadeProduto = item.finalidadeProduto;
                        produtos.foraDeLinha = item.foraDeLinha;
                        produtos.fornecedorId = item.fornecedorId;
                        produtos.frenteLoja = item.frenteLoja;
                        produtos.funcionarioId = item.funcionarioId;
                        produtos.generoId = item.generoId;
                        produtos.grupoId = item.grupoId;
                        produtos.identificadorDeOrigem = item.identificadorDeOrigem;
                        produtos.idExterno = item.idExterno;
                        produtos.imagem = item.imagem;
                        produtos.incentivoZonaFranca = item.incentivoZonaFranca;
                        produtos.incidenciaIPI = item.incidenciaIPI;
                        produtos.indiceAT = item.indiceAT;
                        produtos.ipi = item.ipi;
                        produtos.itensEmbalagem = item.itensEmbalagem;
                        produtos.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        produtos.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        produtos.largura = item.largura;
                        produtos.localDeImpressaoId = item.localDeImpressaoId;
                        produtos.marcaId = item.marcaId;
                        produtos.medidaReferencial = item.medidaReferencial;
                        produtos.mix = item.mix;
                        produtos.modelo = item.modelo;
                        produtos.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        produtos.naturezaId = item.naturezaId;
                        produtos.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        produtos.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        produtos.pagaComissao = item.pagaComissao;
                        produtos.percentualPerda = item.percentualPerda;
                        produtos.permiteDesconto = item.permiteDesconto;
                        produtos.pesoBruto = item.pesoBruto;
                        produtos.pesoLiquido = item.pesoLiquido;
                        produtos.pesoVariavel = item.pesoVariavel;
                        produtos.precoVariavel = item.precoVariavel;
                        produtos.producao = item.producao;
                        produtos.produtoDestinoId = item.produtoDestinoId;
                        produtos.qtdMaximaVenda = item.qtdMaximaVenda;
                        produtos.quantidadeComposto = item.quantidadeComposto;
                        produtos.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        produtos.secaoId = item.secaoId;
                        produtos.situacaoFiscalId = item.situacaoFiscalId;
                        produtos.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        produtos.subgrupoId = item.subgrupoId;
                        produtos.tabelaA = item.tabelaA;
                        produtos.textoDaReceita = item.textoDaReceita;
                        produtos.tipoAgregacao = item.tipoAgregacao;
                        produtos.tipoBonificacao = item.tipoBonificacao;
                        produtos.tipoFatorKit = item.tipoFatorKit;
                        produtos.tipoIPI = item.tipoIPI;
                        produtos.tributacaoId = item.tributacaoId;
                        produtos.unidadeDeCompra = item.unidadeDeCompra;
                        produtos.unidadeDeReferencia = item.unidadeDeReferencia;
                        produtos.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        produtos.unidadeDeVenda = item.unidadeDeVenda;
                        produtos.validade = item.validade;
                        produtos.validadeMinima = item.validadeMinima;
                        produtos.valorAgregacao = item.valorAgregacao;
                        produtos.associacao = item.associacao;

                        if (item.aplicacoesIds != null)
                            foreach (var idProd in item.aplicacoesIds)
                            {
                                AplicacoesIds prodAplica = new AplicacoesIds();

                                prodAplica.aplicacoesIds = idProd;

                                produtos.AplicacoesIds.Add(prodAplica);
                            }

                        if (item.caracteristicasIds != null)
                            foreach (var idCarac in item.caracteristicasIds)
                            {
                                CaracteristicasIds prodCaracteristicas = new CaracteristicasIds();

                                prodCaracteristicas.caracteristicasIds = idCarac;

                                produtos.caracteristicasIds.Add(prodCaracteristicas);
                            }

                        if (item.componentes != null)
                            foreach (var itemComp in item.componentes)
                            {
                                Componente prodComponente = _mapper.Map<Componente>(itemComp);

                                prodComponente.ComponenteId = itemComp.id;

                                prodComponente.id = null;

                                produtos.Componentes.Add(prodComponente);
                            }

                        if (item.regimesDoProduto != null)
                            foreach (var itemRegime in item.regimesDoProduto)
                            {
                                RegimeEstadualProduto prodRegime = _mapper.Map<RegimeEstadualProduto>(itemRegime);

                                produtos.RegimeEstadualProduto.Add(prodRegime);
                            }

                        if (item.pautasDoProduto != null)
                            foreach (var itemPauta in item.pautasDoProduto)
                            {
                                PautaDoProduto prodPauta = _mapper.Map<PautaDoProduto>(itemPauta);

                                produtos.PautaDoProduto.Add(prodPauta);
                            }

                        if (item.estoqueDoProduto != null)
                            foreach (var itemEstoque in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto registroEstoque = _mapper.Map<EstoqueDoProduto>(itemEstoque);

                                produtos.EstoqueDoProduto.Add(registroEstoque);
                            }

                        if (item.itensImpostosFederais != null)
                            foreach (var itemIpiFederal in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal prodImpostoFederal = _mapper.Map<ItemImpostoFederal>(itemIpiFederal);

                                prodImpostoFederal.ItemImpostoFederalId = itemIpiFederal.id;

                                prodImpostoFederal.id = null;

                                produtos.ItemImpostoFederal.Add(prodImpostoFederal);
                            }

                        _produtoRepositorio.Adicionar(produtos);
                    }

                    skip += produto.count;
                }
                while (skip < produto.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Seçao e grupo
            try
            {
                int skip = _secaoRepositorio.PegarUltimoValor(assinanteJaInserido);

                SecaoResponse secao = null;

                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    secao = moniVarejo.ProdutoSecao(token_auth.accessToken, skip).Result;

                    foreach (var item in secao.items)
                    {
                        var _secao = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Secao>(item);

                        _secao.assinante = assinanteJaInserido;

                        _secao.idVarejoFacil = Convert.ToString(item.id);

                        if (_secaoRepositorio.ValidarId(_secao.idVarejoFacil, _secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(_secao);
                        }
                    }

                    skip += secao.count;
                }
                while (skip < secao.total);

                var secaos = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinanteJaInserido).ToList();

                foreach (var item in secaos)
                {
                    var skipgrupo = 0;

                    GrupoResponse grupo = null;

                    do
                    {

                        token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                        grupo = moniVarejo.Grupo(token_auth.accessToken, item.idVarejoFacil, skipgrupo).Result;

                        foreach (var itemGrupo in grupo.items)
                        {
                            var _grupo = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Grupo>(itemGrupo);

                            _grupo.assinante = assinanteJaInserido;

                            _grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);

                            if (_grupoRepositorio.ValidarId(_grupo.idVarejoFacil, _grupo.assinante, _grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(_grupo);
                            }
                        }

                        skipgrupo += grupo.count;
                    }
                    while (skipgrupo < grupo.total);

                }
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinanteJaInserido).ToList();
                //SubGrupo

                foreach (var item in grupos)
                {
                    var skip_Subgrupo = 0;

                    SubGrupoResponse subGrupo = null;
                    
                    do
                    {

                        token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                        subGrupo = moniVarejo.SubGrupo(token_auth.accessToken, item.idVarejoFacil, Convert.ToString(item.secaoId), skip_Subgrupo).Result;

                        foreach (var itemSubGrupo in subGrupo.items)
                        {
                            var subgrupo = _mapper.Map<SubGrupo>(itemSubGrupo);

                            subgrupo.assinante = assinanteJaInserido;

                            subgrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);

                            if (_subGrupoRepositorio.ValidarId(subgrupo.idVarejoFacil, subgrupo.assinante, subgrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subgrupo);
                            }
                        }

                        skip_Subgrupo += subGrupo.count;
                    }
                    while (skip_Subgrupo < subGrupo.total);
                }
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            //Venda
            try
            {
                int skip = _vendaRepositorio.PegarUltimoValor(assinanteJaInserido);

                VendaResponse venda = null;

                do
                {

                    token_auth = ApiRoutes.auth(autoVarejo, usuario, senha);

                    venda = moniVarejo.VendaCuponFiscal(token_auth.accessToken, skip, 250).Result;

                    foreach (var item in venda.items)
                    {
                        Venda vendas = new Venda();

                        vendas.assinante = assinanteJaInserido;

                        vendas.idVarejoFacil = item.id;

                        vendas.data = item.data;
                        vendas.lojaId = item.lojaId;
                        vendas.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinanteJaInserido));
                        vendas.valor = item.valor;
                        vendas.acrescimo = item.acrescimo;
                        vendas.desconto = item.desconto;
                        vendas.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        vendas.valorItensCancelados = item.valorItensCancelados;
                        vendas.dataVenda = item.dataVenda;
                        vendas.hora = item.hora;
                        vendas.cancelada = item.cancelada;
                        vendas.assinanteCNPJ = Convert.ToInt64(assinanteJaInserido.cnpj);
                        vendas.assinante = assinanteJaInserido;

                        if (item.itensVenda != null)
                            foreach (var itemVenda in item.itensVenda)
                            {
                                ItemVenda itemVendaModel = _mapper.Map<ItemVenda>(itemVenda);

                                itemVendaModel.ItemVendaId = itemVenda.id;

                                itemVendaModel.idVarejoFacilVenda = vendas.idVarejoFacil;

                                itemVendaModel.id = 0;

                                vendas.itensVenda.Add(itemVendaModel);
                            }

                        _vendaRepositorio.Adicionar(vendas);
                    }

                    skip += venda.count;
                }
                while (skip < venda.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
