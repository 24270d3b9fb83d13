using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Runs every import for one client in a fixed order, one after another on the request
        /// thread. Each step sits in its own try block, so a step that throws ends only that step
        /// and the next one still runs. The endpoint answers 200 with an empty body when every
        /// step worked, else 400 with the messages of the steps that failed.
        /// </summary>
        [HttpGet("api/APIVarejoFacilJOQUEI_CE")]
        public ActionResult APIVarejoFacilJOQUEI_CE()
        {
            // The sign-in client and the data client use different base paths. Token requests go
            // through the first one and every data request through the second.
            IAPIVarejoFacil autenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:JOQUEI_CE"]);
            IAPIVarejoFacil chamadaAPI = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:JOQUEI_CE"] + "v1");

            // This token is never read before each loop below fetches a fresh one. A failure here,
            // though, is outside any try block and ends the whole request before any import runs.
            var usuario = _configuration["VarejoFacilUsuario:JOQUEI_CE"];
            var senha = _configuration["VarejoFacilSenha:JOQUEI_CE"];
            var auth = ApiRoutes.auth(autenticacao, usuario, senha);


            // Set by the account step below. If that step throws, the endpoint answers 400 and no
            // later step runs.
            Assinante novoAssinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // .Result blocks until the call completes. A failed call surfaces as an exception
                // that the catch below answers with 400.
                var assinante = chamadaAPI.Assinante().Result;
                novoAssinante = _mapper.Map<Assinante>(assinante);
                // The service's own id is kept apart from the local key, and the duplicate check
                // uses it.
                novoAssinante.idVarejoFacil = assinante.id;
                // The account is added only when ValidarId returns true for this service id. On a
                // repeat run nothing is inserted, and the stored row is loaded below.
                if (_assinanteRepositorio.ValidarId(novoAssinante.idVarejoFacil, novoAssinante))
                {
                    _assinanteRepositorio.Adicionar(novoAssinante);
                }
                // Reloads the account by CNPJ so every record below points to the stored entity,
                // not the new mapped one. If no row has that CNPJ, the value may come back as
                // whatever the repository returns for a miss.
                novoAssinante = _assinanteRepositorio.ObterPorCNPJ(novoAssinante.cnpj);
            }
            catch (Exception e)
            {
                // The request ends here with a 400 carrying the failure's message. No later step
                // runs.
                return BadRequest(e.Message);
            }

            try
            {
                // Starts the page offset at the value the repository returns for this client. The
                // code treats it as the number of rows already taken, so only newer records are
                // requested. The same pattern repeats in every step below.
                var index = _devolucaoRepositorio.PegarUltimoValor(novoAssinante);
                DevolucaoResponse devolucao = null;
                // do/while makes at least one request even when the offset has already reached the
                // total.
                do
                {
                     // A new token is fetched before every page, so a long import never runs with
                     // an expired token. The cost is one extra sign-in call per page.
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     devolucao = chamadaAPI.FinanceiroMotivoDevolucao(auth.accessToken, index).Result;
                    foreach (itemDevolucao item in devolucao.items)
                    {
                        Devolucao devolve = _mapper.Map<Devolucao>(item);
                        devolve.idVarejoFacil = item.id;
                        devolve.assinante = novoAssinante;
                        // Items are added with no duplicate check here. Only the starting offset
                        // keeps records that are already stored from being added again.
                        _devolucaoRepositorio.Adicionar(devolve);
                    }
                    // Advances by the number of items the service reports for this page. With 0
                    // already stored and pages of 100 out of 250 in total, the offsets run 0, 100,
                    // 200, 300, and the loop stops after the third page. If a page reports a count
                    // of 0 while the offset is below the total, the loop never ends.
                    index += devolucao.count;
                } while (index < devolucao.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _categoriaFinanceiraRepositorio.PegarUltimoValor(novoAssinante);
                FinanceiroCategoriaResponse finan = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     finan = chamadaAPI.FinanceiroCategoria(auth.accessToken, index).Result;
                    foreach (itemFinanceiro item in finan.items)
                    {
                        CategoriaFinanceira financeiro = _mapper.Map<CategoriaFinanceira>(item);
                        financeiro.assinante = novoAssinante;
                        financeiro.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(financeiro);
                    }
                    index += finan.count;
                } while (index < finan.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _pagamentoRepositorio.PegarUltimoValor(novoAssinante);
                PDVPagamentoResponse pagamentos = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     // This call is the only one besides sales that passes a page size, 500 here.
                     // The offset still advances by the count the service reports, not by 500.
                     pagamentos = chamadaAPI.PDVPagamento(auth.accessToken, index, 500).Result;
                    foreach (PagamentoItemResponse item in pagamentos.items)
                    {
                        Pagamento pagamento = new Pagamento();
                        pagamento.idVarejoFacil = item.id;
                        pagamento.assinante = novoAssinante;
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
                        // Nested lists can be missing from the response, so each one is checked
                        // for null before it is walked.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolucao in item.devolucoesDeCupomIds)
                            {
                                // Each returned coupon id becomes its own child row attached to
                                // the payment. The rows are saved with the payment when it is
                                // added.
                                DevolucaoPagamento devolve = new DevolucaoPagamento();
                                devolve.IdDevolucao = devolucao;
                                pagamento.devolucoesDeCupomIds.Add(devolve);
                            }
                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var finaliza in item.finalizacoes)
                            {
                                FinalizacaoPagamento finalizacao = _mapper.Map<FinalizacaoPagamento>(finaliza);
                                // The service's id goes into a separate column. The key is reset
                                // to 0 so the database assigns a new one rather than taking the
                                // external id.
                                finalizacao.FinalizacaoPagamentoId = finaliza.id;
                                // Setting the key to 0 keeps the same external finalization from
                                // clashing with a row already stored under another payment.
                                finalizacao.id = 0;
                                pagamento.finalizacoes.Add(finalizacao);
                            }
                        }
                        if (item.itensPagamento != null)
                        {
                            foreach (var item1 in item.itensPagamento)
                            {
                                ItemPagamento itempagamento = _mapper.Map<ItemPagamento>(item1);
                                pagamento.itensPagamento.Add(itempagamento);
                            }
                        }
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    index += pagamentos.count;
                } while (index < pagamentos.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _recebimentoRepositorio.PegarUltimoValor(novoAssinante);
                PDVRecebimentoResponse recebimentos = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     recebimentos = chamadaAPI.PDVRecebimento(auth.accessToken, index).Result;
                    foreach (RecebimentoItem item in recebimentos.items)
                    {
                        Recebimento recebimento = new Recebimento();
                        recebimento.assinante = novoAssinante;
                        // A null key lets the database assign the receipt's key. The service id is
                        // stored only in idVarejoFacil.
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
                            foreach (var finaliza in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacao = _mapper.Map<FinalizacaoRecebimento>(finaliza);
                                // The service's id is copied into FinalizacaoRecebimentoId, and the local
                                // key is cleared to 0 so the database generates it.
                                finalizacao.FinalizacaoRecebimentoId = finaliza.id;
                                finalizacao.id = 0;
                                recebimento.finalizacoes.Add(finalizacao);
                            }
                        }
                        if (item.itensRecebimento != null)
                        {
                            foreach (var finaliza in item.itensRecebimento)
                            {
                                ItemRecebimento itemrecebimento = _mapper.Map<ItemRecebimento>(finaliza);
                                // As with finalizations, the external id goes into
                                // ItemRecebimentoId and the local key is cleared so the insert
                                // creates a new row.
                                itemrecebimento.ItemRecebimentoId = finaliza.id;
                                itemrecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemrecebimento);
                            }
                        }
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    index += recebimentos.count;
                } while (index < recebimentos.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _devolucaoCupomRepositorio.PegarUltimoValor(novoAssinante);
                DevolucaoCupomResponse troca = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     troca = chamadaAPI.PDVTrocasDevolucaoCupon(auth.accessToken, index).Result;
                    foreach (itemDevolucaoCupom item in troca.items)
                    {
                        DevolucaoCupom trocas = _mapper.Map<DevolucaoCupom>(item);
                        trocas.idVarejoFacil = item.id;
                        trocas.assinante = novoAssinante;
                        _devolucaoCupomRepositorio.Adicionar(trocas);
                    }
                    index += troca.count;
                } while (index < troca.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _lojaRepositorio.PegarUltimoValor(novoAssinante);
                LojaResponse loja = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     loja = chamadaAPI.Loja(auth.accessToken, index).Result;
                    foreach (ItemLoja item in loja.items)
                    {

                        // Stores are copied field by field instead of through the mapper. Any
                        // field added to the entity needs its own line here.
                        Loja lojas = new Loja();
                        // This loop has a null check, like the nested lists in the other steps. If
                        // locaisDaLojaId is missing, the store is saved with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (int locaisDaLoja in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId locais = new LocaisDaLojaId();
                                locais.idLoja = locaisDaLoja;
                                lojas.locaisDaLojaId.Add(locais);
                            }
                        lojas.assinante = novoAssinante;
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
                        // Stores are not checked for duplicates, because the starting offset alone
                        // limits what is fetched. The sales step later looks up a store's CNPJ
                        // among these rows.
                        _lojaRepositorio.Adicionar(lojas);
                    }
                    index += loja.count;
                } while (index < loja.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _precoRepositorio.PegarUltimoValor(novoAssinante);
                PrecoResponse preco = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     preco = chamadaAPI.ProdutoPreco(auth.accessToken, index).Result;
                    foreach (itemPreco item in preco.items)
                    {
                        Preco precos = _mapper.Map<Preco>(item);
                        precos.assinante = novoAssinante;
                        precos.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(precos);
                    }
                    index += preco.count;
                } while (index < preco.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _generoRepositorio.PegarUltimoValor(novoAssinante);
                GeneroResponse genero = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     genero = chamadaAPI.ProdutoGenero(auth.accessToken, index).Result;
                    foreach (itemGenero item in genero.items)
                    {
                        Genero generos = _mapper.Map<Genero>(item);
                        generos.idVarejoFacil = item.id;
                        generos.assinante = novoAssinante;
                        _generoRepositorio.Adicionar(generos);
                    }
                    index += genero.count;
                } while (index < genero.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _custoRepositorio.PegarUltimoValor(novoAssinante);
                CustoResponse custo = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     custo = chamadaAPI.ProdutoCusto(auth.accessToken, index).Result;
                    foreach (itemCusto item in custo.items)
                    {
                        Custo custos = _mapper.Map<Custo>(item);
                        custos.idVarejoFacil = item.id;
                        custos.assinante = novoAssinante;
                        _custoRepositorio.Adicionar(custos);
                    }
                    index += custo.count;
                } while (index < custo.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _produtoRepositorio.PegarUltimoValor(novoAssinante);
                ProdutoResponse produto = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     produto = chamadaAPI.ProdutoProduto(auth.accessToken, index).Result;
                    foreach (itemProduto item in produto.items)
                    {
                        // Products are also copied by hand. Fields not listed here are not stored
                        // even when the service sends them.
                        Produto produtos = new Produto();
                        produtos.assinante = novoAssinante;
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
                        {
                            // Each plain integer id is wrapped in its own child entity, because
                            // the list is saved as rows.
                            foreach (int some in item.aplicacoesIds)
                            {
                                AplicacoesIds iddd = new AplicacoesIds();
                                iddd.aplicacoesIds = some;
                                produtos.AplicacoesIds.Add(iddd);
                            }
                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (int some in item.caracteristicasIds)
                            {
                                CaracteristicasIds iddd = new CaracteristicasIds();
                                iddd.caracteristicasIds = some;
                                produtos.caracteristicasIds.Add(iddd);
                            }
                        }
                        if (item.componentes != null)
                        {
                            foreach (ComponenteProdutoResponse componente in item.componentes)
                            {
                                Componente componentes = _mapper.Map<Componente>(componente);
                                // Components, and federal tax items below, keep the external id in
                                // a separate property. The key is set to null so the database
                                // assigns it.
                                componentes.ComponenteId = componente.id;
                                componentes.id = null;
                                produtos.Componentes.Add(componentes);
                            }
                        }
                        if (item.regimesDoProduto != null)
                        {
                            foreach (RegimeEstadualProdutoResponse regime in item.regimesDoProduto)
                            {
                                // State regimes, price lists and stock lines keep whatever key the
                                // mapper gives them. Unlike components, they do not clear the id.
                                RegimeEstadualProduto some = _mapper.Map<RegimeEstadualProduto>(regime);
                                produtos.RegimeEstadualProduto.Add(some);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (PautaDoProdutoResponse pauta in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaproduto = _mapper.Map<PautaDoProduto>(pauta);
                                produtos.PautaDoProduto.Add(pautaproduto);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (EstoqueDoProdutoResponse estoque in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto produtoestoque = _mapper.Map<EstoqueDoProduto>(estoque);
                                produtos.EstoqueDoProduto.Add(produtoestoque);
                            }
                        }
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (ItemImpostoFederalResponse imposto in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal impostofederal = _mapper.Map<ItemImpostoFederal>(imposto);
                                impostofederal.ItemImpostoFederalId = imposto.id;
                                impostofederal.id = null;
                                produtos.ItemImpostoFederal.Add(impostofederal);
                            }
                        }
                        _produtoRepositorio.Adicionar(produtos);
                    }
                    index += produto.count;
                } while (index < produto.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _secaoRepositorio.PegarUltimoValor(novoAssinante);
                SecaoResponse secao = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     secao = chamadaAPI.ProdutoSecao(auth.accessToken, index).Result;
                    foreach (ItemSecao item in secao.items)
                    {
                        Secao secoes = _mapper.Map<Secao>(item);
                        secoes.assinante = novoAssinante;
                        // Sections store the service id as a string. The group and subgroup
                        // requests below send that string back to the service.
                        secoes.idVarejoFacil = Convert.ToString(item.id);
                        // Sections, groups and subgroups are checked before insert, unlike the
                        // other entities. Running the step again therefore skips rows that are
                        // already stored.
                        if (_secaoRepositorio.ValidarId(secoes.idVarejoFacil, secoes.assinante))
                        {
                            _secaoRepositorio.Adicionar(secoes);
                        }
                    }
                    index += secao.count;
                } while (index < secao.total);

                // Loads every stored section for this client, including ones from earlier runs,
                // not only the ones added above. Groups are then requested for each of them, from
                // offset 0 every time.
                List<Secao> secoes1 = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == novoAssinante).ToList();
                foreach (Secao secoes in secoes1)
                {
                    // Group and subgroup paging always starts at 0. The duplicate check is what
                    // stops records that are already stored from being added again.
                    int paginacao = 0;
                    GrupoResponse grupo = null;
                    do
                    {
                         auth = ApiRoutes.auth(autenticacao, usuario, senha);
                         grupo = chamadaAPI.Grupo(auth.accessToken, secoes.idVarejoFacil, paginacao).Result;
                        foreach (ItemGrupo item in grupo.items)
                        {
                            Grupo grupos = _mapper.Map<Grupo>(item);
                            grupos.assinante = novoAssinante;
                            grupos.idVarejoFacil = Convert.ToString(item.id);
                            // The section id is part of the duplicate key. The same group id under
                            // two sections is stored twice.
                            if (_grupoRepositorio.ValidarId(grupos.idVarejoFacil, grupos.assinante, grupos.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupos);
                            }
                        }
                        paginacao += grupo.count;
                    } while (paginacao < grupo.total);
                }

                // Groups are loaded after the whole section loop has finished, so groups inserted
                // just above are included.
                List<Grupo> grupos1 = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == novoAssinante).ToList();
                foreach (Grupo item in grupos1)
                {
                    int paginacao = 0;
                    SubGrupoResponse subgrupo = null;
                    do
                    {
                        auth = ApiRoutes.auth(autenticacao, usuario, senha);
                         // A subgroup is addressed by its group and its section. Both are passed
                         // as strings.
                         subgrupo = chamadaAPI.SubGrupo(auth.accessToken, item.idVarejoFacil,Convert.ToString(item.secaoId), paginacao).Result;

                        foreach (ItemSubGrupo subitem in subgrupo.items)
                        {
                            SubGrupo subgrupos = _mapper.Map<SubGrupo>(subitem);
                            subgrupos.assinante = novoAssinante;
                            subgrupos.idVarejoFacil = Convert.ToString(subitem.id);
                            // Subgroup duplicates are checked against service id, client and
                            // section, not against the group.
                            if (_subGrupoRepositorio.ValidarId(subgrupos.idVarejoFacil, subgrupos.assinante, subgrupos.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subgrupos);
                            }
                        }
                        paginacao += subgrupo.count;
                    } while (paginacao < subgrupo.total);
                }



            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                var index = _vendaRepositorio.PegarUltimoValor(novoAssinante);
                VendaResponse venda = null;
                do
                {
                     auth = ApiRoutes.auth(autenticacao, usuario, senha);
                     // Sales are requested 250 per page. The offset advances by the count the
                     // service returns.
                     venda = chamadaAPI.VendaCuponFiscal(auth.accessToken, index,250).Result;
                    foreach (VendaItem item in venda.items)
                    {
                        Venda vendas = new Venda();
                        vendas.assinante = novoAssinante;
                        vendas.idVarejoFacil = item.id;
                        vendas.data = item.data;
                        vendas.lojaId = item.lojaId;
                        // Looks up the store's CNPJ among the stores of this client saved by the
                        // store step. Convert.ToInt64 fails on a value that is not numeric, and
                        // the exception ends the sales import at that point.
                        vendas.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, novoAssinante));
                        vendas.valor = item.valor;
                        vendas.acrescimo = item.acrescimo;
                        vendas.desconto = item.desconto;
                        vendas.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        vendas.valorItensCancelados = item.valorItensCancelados;
                        vendas.dataVenda = item.dataVenda;
                        vendas.hora = item.hora;
                        vendas.cancelada = item.cancelada;
                        // The client's CNPJ is copied onto every sale as a number. For a null
                        // account this line throws, and the sales import stops before its first
                        // insert.
                        vendas.assinanteCNPJ = Convert.ToInt64(novoAssinante.cnpj);
                        vendas.assinante = novoAssinante;
                        if (item.itensVenda != null)
                        {
                            foreach (ItemVendaResponse itemVendaResponse in item.itensVenda)
                            {
                                ItemVenda itemvenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                itemvenda.ItemVendaId = itemVendaResponse.id;
                                // Each item keeps the sale's service id, so items can be matched
                                // to their sale without the local key.
                                itemvenda.idVarejoFacilVenda = vendas.idVarejoFacil;
                                // Clearing the key lets the database number items on its own. The
                                // external item id stays in ItemVendaId.
                                itemvenda.id = 0;
                                vendas.itensVenda.Add(itemvenda);
                            }
                        }

                        // Each sale is added with its items in one call. Duplicates are held back
                        // only by the starting offset.
                        _vendaRepositorio.Adicionar(vendas);
                    }
                    index += venda.count;
                } while (index < venda.total);

            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }

    }
}
