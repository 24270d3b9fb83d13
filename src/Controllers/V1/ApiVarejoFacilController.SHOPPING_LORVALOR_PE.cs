using AutoMapper;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.InterfaceConsumoVarejoFacil;
using APICalsarex.Contratos.V1;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        
        /// <summary>
        /// Pulls every entity for one subscriber in a fixed order and returns 200 OK when no block
        /// failed, else 400 with the failures' messages. Each block has its own try/catch, so an
        /// exception in one block ends only that block and the next one still runs.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSHOPPING_LORVALOR_PE")]
        public ActionResult APIVarejoFacilSHOPPING_LORVALOR_PE()
        {
            // Two clients on the same host. The unversioned base is used only for authentication,
            // and every data call goes through the "/v1" client.
            var gitHubApi = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_LORVALOR_PE"]);
            var gitHubApiVersion = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_LORVALOR_PE"] + "v1");
            // This first token is never used for data. Every paging loop below signs in again
            // before each request.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_LORVALOR_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_LORVALOR_PE"];
            var variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);

            // Starts as null. If the subscriber block throws, the endpoint answers 400 and no later
            // block runs.
            Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // `.Result` blocks the request thread until the HTTP call finishes. A failed call
                // surfaces here wrapped in an AggregateException and is handled by the catch
                // below.
                var resultAssinante = gitHubApiVersion.Assinante().Result;
                assinante = _mapper.Map<Assinante>(resultAssinante);
                // The remote id is copied after mapping, so whatever AutoMapper put in
                // idVarejoFacil is replaced by the service's own id.
                assinante.idVarejoFacil = resultAssinante.id;

                // The subscriber is added only when ValidarId returns true for this remote id. On
                // a repeat run that check is what keeps the stored row from being duplicated.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // Reloads the subscriber by CNPJ whether or not it was just added. This way the
                // stored entity, not the freshly mapped copy, is the instance attached to every
                // record saved below.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }

            try
            {
                // The paging start comes from local state for this subscriber, so each run
                // continues where the stored data ends instead of starting again at zero.
                var pagina = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse resultado = null;

                // Paging rule shared by every loop below: the offset grows by the number of items
                // the service says it returned, and the loop repeats while the offset is still
                // below the reported total. For example, start 0, count 500, total 1200 gives
                // requests at 0, 500 and 1000, then stops at 1500. A do/while always makes at
                // least one request, even when the start is already at or past the total.
                do
                {
                    // Signing in again before every page means a long run never sends an expired
                    // token, at the cost of one extra sign-in per page.
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.FinanceiroMotivoDevolucao(variosAuth.accessToken, pagina).Result;
                    foreach (var res in resultado.items)
                    {
                        var dados = _mapper.Map<Devolucao>(res);

                        dados.idVarejoFacil = res.id;
                        dados.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(dados);
                    }

                    // Advances by the reported count, not by the page size, so a short last page
                    // still moves the offset by exactly what was stored.
                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Same incremental paging as the return reasons block, with the start taken from
                // the stored finance categories of this subscriber.
                var pagina = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse resultado = null;
                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.FinanceiroCategoria(variosAuth.accessToken, pagina).Result;
                    foreach (var res in resultado.items)
                    {
                        var dados = _mapper.Map<CategoriaFinanceira>(res);
                        dados.assinante = assinante;
                        dados.idVarejoFacil = res.id;
                        _categoriaFinanceiraRepositorio.Adicionar(dados);
                    }

                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            try
            {

                // Payments are fetched with an explicit page size of 500. The offset still
                // advances by `count`, so a smaller page returned by the service is handled the
                // same way.
                var pagina = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse resultado = null;
                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.PDVPagamento(variosAuth.accessToken, pagina, 500).Result;
                    foreach (var res in resultado.items)
                    {
                        // Built field by field instead of through AutoMapper. A new field on the
                        // response is therefore not stored until it is assigned here.
                        var dados = new Pagamento();



                        dados.idVarejoFacil = res.id;
                        dados.assinante = assinante;
                        dados.autorizadorId = res.autorizadorId;
                        dados.codigoImpressora = res.codigoImpressora;
                        dados.contadorDocumento = res.contadorDocumento;

                        dados.coo = res.coo;
                        dados.data = res.data;
                        dados.dataHoraAberturaPagamento = res.dataHoraAberturaPagamento;
                        dados.dataHoraFechamentoPagamento = res.dataHoraFechamentoPagamento;
                        dados.funcionarioId = res.funcionarioId;

                        dados.hora = res.hora;
                        dados.idExterno = res.idExterno;
                        dados.lojaId = res.lojaId;
                        dados.numeroCaixa = res.numeroCaixa;
                        dados.numeroEquipamento = res.numeroEquipamento;

                        dados.sequencial = res.sequencial;
                        dados.sequencialOperador = res.sequencialOperador;
                        dados.serieEquipamento = res.serieEquipamento;
                        dados.valor = res.valor;

                        // Each of the three child lists is optional in the response, and a null
                        // list simply adds no children. The children are attached to the payment
                        // and saved with it by the single Adicionar call.
                        if (res.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolucoesDeCupom in res.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();
                                // Each return id becomes its own DevolucaoPagamento row, and only
                                // IdDevolucao is set.
                                devolucaoPagamento.IdDevolucao = devolucoesDeCupom;
                                dados.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        if (res.finalizacoes != null)
                        {
                            foreach (var finalizacoes in res.finalizacoes)
                            {
                                var dadosFinalizacoes = _mapper.Map<FinalizacaoPagamento>(finalizacoes);
                                // The remote id is kept in FinalizacaoPagamentoId, and `id` is
                                // reset to 0. With that default key the row counts as new and gets
                                // a local key on save instead of reusing the service's id.
                                dadosFinalizacoes.FinalizacaoPagamentoId = finalizacoes.id;
                                dadosFinalizacoes.id = 0;
                                dados.finalizacoes.Add(dadosFinalizacoes);
                            }
                        }
                        if (res.itensPagamento!= null)
                        {
                            foreach (var itensPagamento in res.itensPagamento)
                            {
                                // Payment items are mapped as they come and keep whatever id the
                                // mapping gives them. Unlike the finalizations, their remote id is
                                // not moved to another field.
                                var dadosItensPagamento = _mapper.Map<ItemPagamento>(itensPagamento);
                                dados.itensPagamento.Add(dadosItensPagamento);
                            }
                        }

                        _pagamentoRepositorio.Adicionar(dados);
                    }

                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Despite its name, dataInicio holds an offset like `pagina` in the other blocks.
                // It starts from the stored receipts and is advanced by `count`.
                var dataInicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse resultado = null;
                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    // No page size is passed here, so the service decides how many receipts come
                    // back per page.
                    resultado = gitHubApiVersion.PDVRecebimento(variosAuth.accessToken, dataInicio).Result;
                    foreach (var res in resultado.items)
                    {
                        var dadosRecebimento = new Recebimento();
                        dadosRecebimento.assinante = assinante;
                        // RecebimentoId is set to null on purpose so that the new receipt carries
                        // no key from the service.
                        dadosRecebimento.RecebimentoId = null;
                        dadosRecebimento.idVarejoFacil = res.id;
                        dadosRecebimento.idExterno = res.idExterno;
                        dadosRecebimento.sequencial = res.sequencial;
                        dadosRecebimento.numeroCaixa = res.numeroCaixa;
                        dadosRecebimento.data = res.data;
                        dadosRecebimento.lojaId = res.lojaId;
                        dadosRecebimento.dataHoraAberturaRecebimento = res.dataHoraAberturaRecebimento;
                        dadosRecebimento.dataHoraFechamentoRecebimento = res.dataHoraFechamentoRecebimento;
                        dadosRecebimento.funcionarioId = res.funcionarioId;
                        dadosRecebimento.autorizadorId = res.autorizadorId;
                        dadosRecebimento.codigoImpressora = res.codigoImpressora;
                        dadosRecebimento.contadorDocumento = res.contadorDocumento;
                        dadosRecebimento.coo = res.coo;
                        dadosRecebimento.numeroEquipamento = res.numeroEquipamento;
                        dadosRecebimento.sequencialOperador = res.sequencialOperador;
                        dadosRecebimento.serieEquipamento = res.serieEquipamento;
                        dadosRecebimento.valor = res.valor;

                        if (res.finalizacoes != null)
                        {
                            foreach (var finalizacoes in res.finalizacoes)
                            {
                                var dadosFinalizacoes = _mapper.Map<FinalizacaoRecebimento>(finalizacoes);
                                // The remote finalization id goes into FinalizacaoRecebimentoId and the
                                // local id is zeroed, the same re-keying the payment finalizations
                                // use.
                                dadosFinalizacoes.FinalizacaoRecebimentoId = finalizacoes.id;
                                dadosFinalizacoes.id = 0;
                                dadosRecebimento.finalizacoes.Add(dadosFinalizacoes);
                            }
                        }
                        if (res.itensRecebimento != null)
                        {
                            foreach (var itensRecebimento in res.itensRecebimento)
                            {
                                var dadosItensRecebimento = _mapper.Map<ItemRecebimento>(itensRecebimento);
                                // Receipt items keep their remote id in ItemRecebimentoId, and
                                // `id` is zeroed so each item is inserted as a new row.
                                dadosItensRecebimento.ItemRecebimentoId = itensRecebimento.id;
                                dadosItensRecebimento.id = 0;
                                dadosRecebimento.itensRecebimento.Add(dadosItensRecebimento);
                            }
                        }

                        _recebimentoRepositorio.Adicionar(dadosRecebimento);
                    }

                    // Same stop rule as the other loops: the loop continues while the offset is
                    // below the reported total.
                    dataInicio = dataInicio + resultado.count;
                }
                while (dataInicio < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Voucher returns page from the stored offset for this subscriber, with a default
                // page size.
                var dataInicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse resultado = null;
                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.PDVTrocasDevolucaoCupon(variosAuth.accessToken, dataInicio).Result;
                    foreach (var res in resultado.items)
                    {
                        // Mapped whole by AutoMapper. Only the remote id and the subscriber are
                        // set by hand afterwards.
                        var dadosDevolucaoCupom = _mapper.Map<DevolucaoCupom>(res);
                        dadosDevolucaoCupom.idVarejoFacil = res.id;
                        dadosDevolucaoCupom.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(dadosDevolucaoCupom);
                    }

                    dataInicio = dataInicio + resultado.count;
                }
                while (dataInicio < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Stores must be loaded before the sales block, because each sale looks up its
                // store's CNPJ among the locally saved stores.
                var dataInicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse resultado = null;
                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.Loja(variosAuth.accessToken, dataInicio).Result;
                    foreach (var res in resultado.items)
                    {
                        var dadosLoja = new Loja();

                        // Each location id on the store becomes its own LocaisDaLojaId row
                        // attached to the store.
                        if (res.locaisDaLojaId != null)
                            foreach (var locaisDaLojaId in res.locaisDaLojaId)
                            {
                                var dadosLocaisId = new LocaisDaLojaId();
                                dadosLocaisId.idLoja = locaisDaLojaId;
                                dadosLoja.locaisDaLojaId.Add(dadosLocaisId);
                            }

                        dadosLoja.assinante = assinante;
                        dadosLoja.idVarejoFacil = res.id;
                        dadosLoja.agenteValidacao = res.agenteValidacao;
                        dadosLoja.aliquotaTotal = res.aliquotaTotal;
                        dadosLoja.atividadeEconomicaEnum = res.atividadeEconomica;
                        dadosLoja.ativo = res.ativo;
                        dadosLoja.bairro = res.bairro;
                        dadosLoja.categoriaFinanceiraDeAcrescimosEmComprasId = res.categoriaFinanceiraDeAcrescimosEmComprasId;
                        dadosLoja.categoriaFinanceiraDeAcrescimosEmVendasId = res.categoriaFinanceiraDeAcrescimosEmVendasId;
                        dadosLoja.categoriaFinanceiraDeDescontosConcedidosId = res.categoriaFinanceiraDeDescontosConcedidosId;
                        dadosLoja.categoriaFinanceiraDeEstornosDePagamentoId = res.categoriaFinanceiraDeEstornosDePagamentoId;
                        dadosLoja.categoriaFinanceiraDeEstornosDeRecebimentoId = res.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        dadosLoja.categoriaFinanceiraDeJurosPagosId = res.categoriaFinanceiraDeJurosPagosId;
                        dadosLoja.categoriaFinanceiraDeJurosRecebidosId = res.categoriaFinanceiraDeJurosRecebidosId;
                        dadosLoja.categoriaFinanceiraDeMultasPagasId = res.categoriaFinanceiraDeMultasPagasId;
                        dadosLoja.categoriaFinanceiraDeMultasRecebidasId = res.categoriaFinanceiraDeMultasRecebidasId;
                        dadosLoja.categoriaFinanceiraDePagamentosId = res.categoriaFinanceiraDePagamentosId;
                        dadosLoja.categoriaFinanceiraDeQuebraId = res.categoriaFinanceiraDeQuebraId;
                        dadosLoja.categoriaFinanceiraDeRecebimentosId = res.categoriaFinanceiraDeRecebimentosId;
                        dadosLoja.categoriaFinanceiraDeSobraId = res.categoriaFinanceiraDeSobraId;
                        dadosLoja.cei = res.cei;
                        dadosLoja.cep = res.cep;
                        dadosLoja.chaveDoServer = res.chaveDoServer;
                        dadosLoja.codigoIbge = res.codigoIbge;
                        dadosLoja.codigoPais = res.codigoPais;
                        dadosLoja.codReceitaCOFINS = res.codReceitaCOFINS;
                        dadosLoja.codReceitaICMS = res.codReceitaICMS;
                        dadosLoja.codReceitaICMSST = res.codReceitaICMSST;
                        dadosLoja.codReceitaPIS = res.codReceitaPIS;
                        dadosLoja.codRecolherICMSST = res.codRecolherICMSST;
                        dadosLoja.cofins = res.cofins;
                        dadosLoja.complemento = res.complemento;
                        dadosLoja.comunicadorDeMensagensInstantaneas = res.comunicadorDeMensagensInstantaneas;
                        dadosLoja.conciliadora = res.conciliadora;
                        dadosLoja.contaDeEmailId = res.contaDeEmailId;
                        dadosLoja.controlaCartao = res.controlaCartao;
                        dadosLoja.controlaValidade = res.controlaValidade;
                        dadosLoja.cpp = res.cpp;
                        dadosLoja.crt = res.crt;
                        dadosLoja.csll = res.csll;
                        dadosLoja.descricaoMunicipio = res.descricaoMunicipio;
                        dadosLoja.ecommerce = res.ecommerce;
                        dadosLoja.email = res.email;
                        dadosLoja.entradaDeNotaPorAtendimentoDePedido = res.entradaDeNotaPorAtendimentoDePedido;
                        dadosLoja.entradaDeNotaPorConferenciaDeMercadoria = res.entradaDeNotaPorConferenciaDeMercadoria;
                        dadosLoja.entradaDeNotaPorRecepcao = res.entradaDeNotaPorRecepcao;
                        dadosLoja.especializacaoSimplesNacional = res.especializacaoSimplesNacional;
                        dadosLoja.faixaFinal = res.faixaFinal;
                        dadosLoja.faixaInicial = res.faixaInicial;
                        dadosLoja.fantasia = res.fantasia;
                        dadosLoja.faturamedoInicial = res.faturamedoInicial;
                        dadosLoja.fax = res.fax;
                        dadosLoja.hashMd5DoSysPDV = res.hashMd5DoSysPDV;
                        dadosLoja.holdingId = res.holdingId;
                        dadosLoja.homePage = res.homePage;
                        dadosLoja.icms = res.icms;
                        dadosLoja.idExterno = res.idExterno;
                        dadosLoja.inscricaoMunicipal = res.inscricaoMunicipal;
                        dadosLoja.integracaoRmsAtiva = res.integracaoRmsAtiva;
                        dadosLoja.ip = res.ip;
                        dadosLoja.ipi = res.ipi;
                        dadosLoja.irpj = res.irpj;
                        dadosLoja.iss = res.iss;
                        dadosLoja.logradouro = res.logradouro;
                        dadosLoja.matriz = res.matriz;
                        dadosLoja.meses = res.meses;
                        dadosLoja.metroQuadrado = res.metroQuadrado;
                        dadosLoja.mix = res.mix;
                        dadosLoja.nome = res.nome;

                        dadosLoja.numero = res.numero;
                        dadosLoja.numeroDeIdentificacao = res.numeroDeIdentificacao;
                        dadosLoja.numeroDoDocumento = res.numeroDoDocumento;
                        dadosLoja.orgaoExpedidor = res.orgaoExpedidor;
                        dadosLoja.perfilFiscal = res.perfilFiscal;
                        dadosLoja.pis = res.pis;
                        dadosLoja.pontoReferencia = res.pontoReferencia;
                        dadosLoja.porta = res.porta;
                        dadosLoja.precoAplicado = res.precoAplicado;
                        dadosLoja.ramoAtuacaoId = res.ramoAtuacaoId;
                        dadosLoja.redeSocial = res.redeSocial;
                        dadosLoja.regimeEstadual = res.regimeEstadual;

                        dadosLoja.regimeEstadualTributarioId = res.regimeEstadualTributarioId;
                        dadosLoja.regimeFederal = res.regimeFederal;
                        dadosLoja.regimeMunicipal = res.regimeMunicipal;
                        dadosLoja.sigla = res.sigla;
                        dadosLoja.suframa = res.suframa;
                        dadosLoja.telefone1 = res.telefone1;
                        dadosLoja.telefone2 = res.telefone2;
                        dadosLoja.tipo = res.tipo;
                        dadosLoja.tipoContribuinte = res.tipoContribuinte;
                        dadosLoja.tokenBRWS = res.tokenBRWS;
                        dadosLoja.tokenNetpoints = res.tokenNetpoints;
                        dadosLoja.twitter = res.twitter;
                        dadosLoja.uf = res.uf;
                        dadosLoja.validarIcms = res.validarIcms;
                        dadosLoja.validarPisCofins = res.validarPisCofins;
                        dadosLoja.versaoDoPDV = res.versaoDoPDV;
                        dadosLoja.versaoDoServer = res.versaoDoServer;
                        dadosLoja.versaoNFe = res.versaoNFe;

                        // The store and its location rows are saved together by a single Adicionar
                        // call.
                        _lojaRepositorio.Adicionar(dadosLoja);

                    }

                    // The offset advances by the number of stores returned, under the same rule as
                    // the other loops.
                    dataInicio = dataInicio + resultado.count;
                }
                while (dataInicio < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Prices page from the stored offset. The local variable is named dadosGrupo, but
                // it holds a Preco.
                var pagina = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse resultado = null;
                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.ProdutoPreco(variosAuth.accessToken, pagina).Result;
                    foreach (var res in resultado.items)
                    {
                        var dadosGrupo = _mapper.Map<Preco>(res);
                        dadosGrupo.assinante = assinante;
                        dadosGrupo.idVarejoFacil = res.id;
                        _precoRepositorio.Adicionar(dadosGrupo);
                    }

                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Product types page from the stored offset for this subscriber.
                var pagina = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse resultado = null;

                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.ProdutoGenero(variosAuth.accessToken, pagina).Result;
                    foreach (var res in resultado.items)
                    {
                        var dadosGenero = _mapper.Map<Genero>(res);
                        dadosGenero.idVarejoFacil = res.id;
                        dadosGenero.assinante = assinante;
                        _generoRepositorio.Adicionar(dadosGenero);
                    }

                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Costs page from the stored offset for this subscriber.
                var pagina = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse resultado = null;

                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.ProdutoCusto(variosAuth.accessToken, pagina).Result;
                    foreach (var res in resultado.items)
                    {
                        var dadosCusto = _mapper.Map<Custo>(res);
                        dadosCusto.idVarejoFacil = res.id;
                        dadosCusto.assinante = assinante;
                        _custoRepositorio.Adicionar(dadosCusto);
                    }

                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            try
            {
                // Products page from the stored offset with a default page size. Every scalar
                // field is copied by hand below.
                var pagina = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse resultado = null;

                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.ProdutoProduto(variosAuth.accessToken, pagina).Result;
                    foreach (var res in resultado.items)
                    {
                        var dadosProdutos = new Produto();

                        dadosProdutos.assinante = assinante;
                        dadosProdutos.idVarejoFacil = res.id;
                        dadosProdutos.altura = res.altura;
                        dadosProdutos.ativoNoEcommerce = res.ativoNoEcommerce;
                        dadosProdutos.atualizaFamilia = res.atualizaFamilia;
                        dadosProdutos.baixaNaVendaComposto = res.baixaNaVendaComposto;
                        dadosProdutos.cest = res.cest;
                        dadosProdutos.codigoANP = res.codigoANP;
                        dadosProdutos.codigoInterno = res.codigoInterno;
                        dadosProdutos.comissaoCapitacao = res.comissaoCapitacao;
                        dadosProdutos.comissaoProducao = res.comissaoProducao;
                        dadosProdutos.comissaoVenda = res.comissaoVenda;
                        dadosProdutos.compoeTotalDaNota = res.compoeTotalDaNota;
                        dadosProdutos.composicao = res.composicao;
                        dadosProdutos.comprimento = res.comprimento;
                        dadosProdutos.controlaEstoque = res.controlaEstoque;
                        dadosProdutos.controlaNumeroSerie = res.controlaNumeroSerie;
                        dadosProdutos.controlaValidade = res.controlaValidade;
                        dadosProdutos.custoMedio = res.custoMedio;
                        dadosProdutos.dataAlteracao = res.dataAlteracao;
                        dadosProdutos.dataInclusao = res.dataInclusao;
                        dadosProdutos.dataSaida = res.dataSaida;
                        dadosProdutos.descontoMaximo1 = res.descontoMaximo1;
                        dadosProdutos.descontoMaximo2 = res.descontoMaximo2;
                        dadosProdutos.descontoMaximo3 = res.descontoMaximo3;
                        dadosProdutos.descricao = res.descricao;
                        dadosProdutos.descricaoReduzida = res.descricaoReduzida;
                        dadosProdutos.descricaoVariavel = res.descricaoVariavel;
                        dadosProdutos.diasDeSeguranca = res.diasDeSeguranca;
                        dadosProdutos.endereco = res.endereco;
                        dadosProdutos.enviaBalanca = res.enviaBalanca;
                        dadosProdutos.fatorBonificacao = res.fatorBonificacao;
                        dadosProdutos.fatorRendimentoCusto = res.fatorRendimentoCusto;
                        dadosProdutos.fatorRendimentoUnidade = res.fatorRendimentoUnidade;
                        dadosProdutos.finalidadeProduto = res.finalidadeProduto;
                        dadosProdutos.foraDeLinha = res.foraDeLinha;
                        dadosProdutos.fornecedorId = res.fornecedorId;
                        dadosProdutos.frenteLoja = res.frenteLoja;
                        dadosProdutos.funcionarioId = res.funcionarioId;
                        dadosProdutos.generoId = res.generoId;
                        dadosProdutos.grupoId = res.grupoId;
                        dadosProdutos.identificadorDeOrigem = res.identificadorDeOrigem;
                        dadosProdutos.idExterno = res.idExterno;
                        dadosProdutos.imagem = res.imagem;
                        dadosProdutos.incentivoZonaFranca = res.incentivoZonaFranca;
                        dadosProdutos.incidenciaIPI = res.incidenciaIPI;
                        dadosProdutos.indiceAT = res.indiceAT;
                        dadosProdutos.ipi = res.ipi;
                        dadosProdutos.itensEmbalagem = res.itensEmbalagem;
                        dadosProdutos.itensEmbalagemTransferencia = res.itensEmbalagemTransferencia;
                        dadosProdutos.itensEmbalagemVenda = res.itensEmbalagemVenda;
                        dadosProdutos.largura = res.largura;
                        dadosProdutos.localDeImpressaoId = res.localDeImpressaoId;
                        dadosProdutos.marcaId = res.marcaId;
                        dadosProdutos.medidaReferencial = res.medidaReferencial;
                        dadosProdutos.mix = res.mix;
                        dadosProdutos.modelo = res.modelo;
                        dadosProdutos.naturezaDeImpostoFederalId = res.naturezaDeImpostoFederalId;
                        dadosProdutos.naturezaId = res.naturezaId;
                        dadosProdutos.nomeclaturaMercosulExcecaoId = res.nomeclaturaMercosulExcecaoId;
                        dadosProdutos.nomeclaturaMercosulId = res.nomeclaturaMercosulId;
                        dadosProdutos.pagaComissao = res.pagaComissao;
                        dadosProdutos.percentualPerda = res.percentualPerda;
                        dadosProdutos.permiteDesconto = res.permiteDesconto;
                        dadosProdutos.pesoBruto = res.pesoBruto;
                        dadosProdutos.pesoLiquido = res.pesoLiquido;
                        dadosProdutos.pesoVariavel = res.pesoVariavel;
                        dadosProdutos.precoVariavel = res.precoVariavel;
                        dadosProdutos.producao = res.producao;
                        dadosProdutos.produtoDestinoId = res.produtoDestinoId;
                        dadosProdutos.qtdMaximaVenda = res.qtdMaximaVenda;
                        dadosProdutos.quantidadeComposto = res.quantidadeComposto;
                        dadosProdutos.quantidadeEtiqueta = res.quantidadeEtiqueta;
                        dadosProdutos.secaoId = res.secaoId;
                        dadosProdutos.situacaoFiscalId = res.situacaoFiscalId;
                        dadosProdutos.situacaoFiscalSaidaId = res.situacaoFiscalSaidaId;
                        dadosProdutos.subgrupoId = res.subgrupoId;
                        dadosProdutos.tabelaA = res.tabelaA;
                        dadosProdutos.textoDaReceita = res.textoDaReceita;
                        dadosProdutos.tipoAgregacao = res.tipoAgregacao;
                        dadosProdutos.tipoBonificacao = res.tipoBonificacao;
                        dadosProdutos.tipoFatorKit = res.tipoFatorKit;
                        dadosProdutos.tipoIPI = res.tipoIPI;
                        dadosProdutos.tributacaoId = res.tributacaoId;
                        dadosProdutos.unidadeDeCompra = res.unidadeDeCompra;
                        dadosProdutos.unidadeDeReferencia = res.unidadeDeReferencia;
                        dadosProdutos.unidadeDeTransferencia = res.unidadeDeTransferencia;
                        dadosProdutos.unidadeDeVenda = res.unidadeDeVenda;
                        dadosProdutos.validade = res.validade;
                        dadosProdutos.validadeMinima = res.validadeMinima;
                        dadosProdutos.valorAgregacao = res.valorAgregacao;
                        dadosProdutos.associacao = res.associacao;



                        // Application and characteristic ids arrive as plain values, so each one
                        // is wrapped in its own row to be stored as a child of the product.
                        if (res.aplicacoesIds != null)
                        {
                            foreach (var aplicacoesIds in res.aplicacoesIds)
                            {
                                var dadosAplicacaoIds = new AplicacoesIds();
                                dadosAplicacaoIds.aplicacoesIds = aplicacoesIds;
                                dadosProdutos.AplicacoesIds.Add(dadosAplicacaoIds);
                            }
                        }
                        if (res.caracteristicasIds != null)
                        {
                            foreach (var caracteristicas in res.caracteristicasIds)
                            {
                                var dadosCaracteristicasId = new CaracteristicasIds();
                                dadosCaracteristicasId.caracteristicasIds = caracteristicas;
                                dadosProdutos.caracteristicasIds.Add(dadosCaracteristicasId);
                            }
                        }
                        if(res.componentes != null)
                        {
                            foreach (var componente in res.componentes)
                            {
                                var dadosComponente = _mapper.Map<Componente>(componente);
                                // The remote component id moves to ComponenteId, and `id` is set
                                // to null so the component is treated as a new row.
                                dadosComponente.ComponenteId = componente.id;
                                dadosComponente.id = null;
                                dadosProdutos.Componentes.Add(dadosComponente);
                            }
                        }
                        if (res.regimesDoProduto != null)
                        {
                            foreach (var regimesDoProduto in res.regimesDoProduto)
                            {
                                // Regimes, tax schedules and stock entries are mapped as they
                                // come, and no id is re-keyed for them.
                                var dadosRegimeDoProduto = _mapper.Map<RegimeEstadualProduto>(regimesDoProduto);
                                dadosProdutos.RegimeEstadualProduto.Add(dadosRegimeDoProduto);
                            }
                        }
                        if (res.pautasDoProduto != null)
                        {
                            foreach (var pautasDoProduto in res.pautasDoProduto)
                            {
                                var dadosPautadoProduto = _mapper.Map<PautaDoProduto>(pautasDoProduto);
                                dadosProdutos.PautaDoProduto.Add(dadosPautadoProduto);
                            }
                        }
                        if (res.estoqueDoProduto != null)
                        {
                            foreach (var estoqueDoProduto in res.estoqueDoProduto)
                            {
                                var dadosEstoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueDoProduto);
                                dadosProdutos.EstoqueDoProduto.Add(dadosEstoqueDoProduto);
                            }
                        }
                        if(res.itensImpostosFederais != null)
                        {
                            foreach (var itensImpostosFederais in res.itensImpostosFederais)
                            {
                                var dadosItensImpostoFederal = _mapper.Map<ItemImpostoFederal>(itensImpostosFederais);
                                // The remote federal tax item id moves to ItemImpostoFederalId,
                                // and `id` is cleared to null.
                                dadosItensImpostoFederal.ItemImpostoFederalId = itensImpostosFederais.id;
                                dadosItensImpostoFederal.id = null;
                                dadosProdutos.ItemImpostoFederal.Add(dadosItensImpostoFederal);
                            }
                        }

                        // The product and all its child collections are saved by this one call.
                        _produtoRepositorio.Adicionar(dadosProdutos);
                    }

                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);

            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            try
            {
                // Sections, groups and subgroups share one try. A failure while loading sections
                // therefore also skips the group and subgroup passes.
                var pagina = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse resultado = null;

                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.ProdutoSecao(variosAuth.accessToken, pagina).Result;
                    foreach (var res in resultado.items)
                    {
                        var dadosSecao = _mapper.Map<Secao>(res);
                        dadosSecao.assinante = assinante;
                        // The remote id is stored as a string. Groups are later requested with
                        // this string value.
                        dadosSecao.idVarejoFacil = Convert.ToString(res.id);

                        // A section is added only when ValidarId passes for this id and
                        // subscriber, so running the sync again does not add the same section
                        // twice.
                        if (_secaoRepositorio.ValidarId(dadosSecao.idVarejoFacil, dadosSecao.assinante))
                        {
                            _secaoRepositorio.Adicionar(dadosSecao);
                        }
                    }

                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);

                // Uses every stored section of this subscriber, including ones from earlier runs,
                // not just the sections fetched in this run. `.Result` blocks until the repository
                // returns.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var secao in secoes)
                {
                    // Group paging always starts at 0 for each section. Groups have no stored
                    // offset, so every run requests them all and relies on ValidarId to skip those
                    // already stored.
                    int paginaGrupo = 0;
                    GrupoResponse resultadoGrupo = null;

                    do
                    {
                        variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                        resultadoGrupo = gitHubApiVersion.Grupo(variosAuth.accessToken, secao.idVarejoFacil, paginaGrupo).Result;
                        foreach (var res in resultadoGrupo.items)
                        {
                            var dadosGrupo = _mapper.Map<Grupo>(res);
                            dadosGrupo.assinante = assinante;
                            dadosGrupo.idVarejoFacil = Convert.ToString(res.id);

                            // The duplicate check for groups also takes the section id, so the
                            // same remote group id can exist under different sections.
                            if (_grupoRepositorio.ValidarId(dadosGrupo.idVarejoFacil, dadosGrupo.assinante, dadosGrupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(dadosGrupo);
                            }
                        }

                        paginaGrupo = paginaGrupo + resultadoGrupo.count;
                    }
                    while (paginaGrupo < resultadoGrupo.total);
                }

                // Subgroups are requested for every stored group of this subscriber, so groups
                // must be saved before this query runs.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var grupo in grupos)
                {
                    int paginaSubGrupo = 0;
                    SubGrupoResponse resultadoSubGrupo = null;

                    do
                    {
                        variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                        // A subgroup request needs both the group's remote id and its section id,
                        // the latter converted to a string for the call.
                        resultadoSubGrupo = gitHubApiVersion.SubGrupo(variosAuth.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), paginaSubGrupo).Result;
                        foreach (var res in resultadoSubGrupo.items)
                        {
                            var dadosSubGrupo = _mapper.Map<SubGrupo>(res);
                            dadosSubGrupo.assinante = assinante;
                            dadosSubGrupo.idVarejoFacil = Convert.ToString(res.id);
                            // As with groups, the duplicate check includes the section id along
                            // with the subscriber.
                            if (_subGrupoRepositorio.ValidarId(dadosSubGrupo.idVarejoFacil, dadosSubGrupo.assinante, dadosSubGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(dadosSubGrupo);
                            }
                        }

                        paginaSubGrupo = paginaSubGrupo + resultadoSubGrupo.count;
                    }
                    while (paginaSubGrupo < resultadoSubGrupo.total);
                }
            }
            catch(Exception ex)
            {
                erros.Add(ex.Message);
            }



            try
            {
                // Sales page 250 at a time from the stored offset for this subscriber.
                var pagina = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse resultado = null;

                do
                {
                    variosAuth = ApiRoutes.auth(gitHubApi, usuario, senha);
                    resultado = gitHubApiVersion.VendaCuponFiscal(variosAuth.accessToken, pagina,250).Result;
                    foreach (var res in resultado.items)
                    {
                        var dadosVnda = new Venda();

                        dadosVnda.assinante = assinante;
                        dadosVnda.idVarejoFacil = res.id;
                        dadosVnda.data = res.data;
                        dadosVnda.lojaId = res.lojaId;
                        // The store's CNPJ is read from the locally saved stores. Convert.ToInt64
                        // turns a null string into 0 and throws on non-numeric text. A throw here
                        // ends the whole sales block, and sales already added are kept.
                        dadosVnda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(res.lojaId, assinante));
                        dadosVnda.valor = res.valor;
                        dadosVnda.acrescimo = res.acrescimo;
                        dadosVnda.desconto = res.desconto;
                        dadosVnda.qtdUnidadesCanceladas = res.qtdUnidadesCanceladas;
                        dadosVnda.valorItensCancelados = res.valorItensCancelados;
                        dadosVnda.dataVenda = res.dataVenda;
                        dadosVnda.hora = res.hora;
                        dadosVnda.cancelada = res.cancelada;
                        // The subscriber's CNPJ string is converted the same way. If
                        // ObterPorCNPJ found no subscriber, `assinante` is null here and the first
                        // sale throws.
                        dadosVnda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        dadosVnda.assinante = assinante;

                        if (res.itensVenda != null)
                        {
                            foreach (var dadositensCupomFiscalResponseV1 in res.itensVenda)
                            {
                                var dadosItensVenda = _mapper.Map<ItemVenda>(dadositensCupomFiscalResponseV1);
                                dadosItensVenda.ItemVendaId = dadositensCupomFiscalResponseV1.id;
                                // Each item keeps its remote id in ItemVendaId and also copies the
                                // sale's remote id, so items can be matched to their sale without
                                // the local key.
                                dadosItensVenda.idVarejoFacilVenda = dadosVnda.idVarejoFacil;
                                // The local item id is zeroed so each item is inserted as a new
                                // row.
                                dadosItensVenda.id = 0;
                                dadosVnda.itensVenda.Add(dadosItensVenda);
                            }
                        }

                        _vendaRepositorio.Adicionar(dadosVnda);
                    }

                    pagina = pagina + resultado.count;
                }
                while (pagina < resultado.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            // Returns 200 OK unless a block was abandoned because of an exception; then 400 with
            // the messages.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
