using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilRequests;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Dominio.Contratos;
using AutoMapper;
using APICalsarex.Dominio.Entidades;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Refit;
using APICalsarex.Contratos.V1;
using APICalsarex.Helpers;
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        [Route("api/APIVarejoFacilNATAL_SHOPPING_RN")]
        [HttpGet]
        public ActionResult APIVarejoFacilNATAL_SHOPPING_RN()
        {
            // Two clients share one host. This one, at the API root, is used only for
            // authentication; the second adds the "v1" segment and serves every data feed.
            var ClientAPIVarejoFacil = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:NATAL_SHOPPING_RN"]);

            var ClientAPIVarejoFacil2 = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:NATAL_SHOPPING_RN"] + "v1");


            // This token is never used for the subscriber call below. Every feed further down
            // signs in again before each page request and replaces it.
            var usuario = _configuration["VarejoFacilUsuario:NATAL_SHOPPING_RN"];
            var senha = _configuration["VarejoFacilSenha:NATAL_SHOPPING_RN"];
            var token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);

            #region Assinante (FUNCIONADO)
            Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // `.Result` blocks the request thread until the call finishes. A failed call
                // surfaces as an `AggregateException`, which the catch below answers with 400.
                var assinante_response = ClientAPIVarejoFacil2.Assinante().Result;

                assinante = _mapper.Map<Assinante>(assinante_response);

                // The remote id is copied into its own field so the local primary key stays
                // separate from the point-of-sale id.
                assinante.idVarejoFacil = assinante_response.id;

                // The subscriber is added only when `ValidarId` returns true. When it returns
                // false, the existing row is reused through the CNPJ lookup below.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }



                // The subscriber is reloaded by CNPJ so later feeds attach the stored instance,
                // not the freshly mapped one. The Venda feed also parses `cnpj` as a number.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                // A failure here ends the endpoint with a 400 carrying the exception's message. No
                // feed below runs.
                return BadRequest(e.Message);
            }
            #endregion

            #region Motivo Devolucao (FUNCIONADO)
            try
            {
                // The starting offset comes from the repository for this subscriber, so a run
                // continues from where earlier runs stopped rather than from zero.
                int skip_v = _devolucaoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.DevolucaoResponse result;

                // This paging shape repeats in every feed. The loop always runs at least once,
                // even when the offset already equals the total, and it ends only when the offset
                // reaches `total`. Example: with `total` 1200 and pages of 500, the offset goes 0,
                // 500, 1000, 1200, and the loop stops after the third request.
                do
                {
                    // Each page request signs in again and uses that token, so a long run never
                    // relies on one token lasting across many pages.
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.FinanceiroMotivoDevolucao(token.accessToken, skip_v).Result;

                    foreach (var registro in result.items)
                    {
                        var objeto = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Devolucao>(registro);
                        objeto.idVarejoFacil = registro.id;

                        objeto.assinante = assinante;

                        _devolucaoRepositorio.Adicionar(objeto);
                    }

                    // The offset advances by the number of items actually returned, not by the
                    // requested page size, so a short page still lines up with the next request.
                    skip_v = skip_v + result.count;

                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Financeiro Categoria (FUNCIONADO)
            try
            {
                int skip_v = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.FinanceiroCategoriaResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.FinanceiroCategoria(token.accessToken, skip_v).Result;

                    foreach (var registro in result.items)
                    {
                        var objeto = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.CategoriaFinanceira>(registro);
                        objeto.assinante = assinante;
                        objeto.idVarejoFacil = registro.id;

                        _categoriaFinanceiraRepositorio.Adicionar(objeto);
                    }

                    skip_v = skip_v + result.count;

                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Pagamento (FUNCIONADO)
            try
            {
                // The Pagamento feed resumes from the stored offset and asks for pages of 500.
                int skip_v = _pagamentoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.PDVPagamentoResponse result;

                do
                {

                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    // The third argument is the page size. The offset below still grows by
                    // `result.count`, whatever the server returns.
                    result = ClientAPIVarejoFacil2.PDVPagamento(token.accessToken, skip_v, 500).Result;
                    foreach (var registro in result.items)
                    {
                        // This entity is filled field by field instead of through the mapper. Its
                        // child collections are built in the steps below.
                        var objeto = new APICalsarex.Dominio.Entidades.VarejoFacil.Pagamento();
                        objeto.idVarejoFacil = registro.id;
                        objeto.assinante = assinante;
                        objeto.autorizadorId = registro.autorizadorId;
                        objeto.codigoImpressora = registro.codigoImpressora;
                        objeto.contadorDocumento = registro.contadorDocumento;
                        objeto.coo = registro.coo;
                        objeto.data = registro.data;
                        objeto.dataHoraAberturaPagamento = registro.dataHoraAberturaPagamento;
                        objeto.dataHoraFechamentoPagamento = registro.dataHoraFechamentoPagamento;
                        objeto.funcionarioId = registro.funcionarioId;
                        objeto.hora = registro.hora;
                        objeto.idExterno = registro.idExterno;
                        objeto.lojaId = registro.lojaId;
                        objeto.numeroCaixa = registro.numeroCaixa;
                        objeto.numeroEquipamento = registro.numeroEquipamento;
                        objeto.sequencial = registro.sequencial;
                        objeto.sequencialOperador = registro.sequencialOperador;
                        objeto.serieEquipamento = registro.serieEquipamento;
                        objeto.valor = registro.valor;

                        // The collection may be absent in the response. Each coupon refund id is
                        // wrapped in its own child row.
                        if (registro.devolucoesDeCupomIds != null)
                        {
                            foreach (var devolucaointegererro in registro.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new APICalsarex.Dominio.Entidades.VarejoFacil.DevolucaoPagamento();

                                devolucaoPagamento.IdDevolucao = devolucaointegererro;

                                // `devolucoesDeCupomIds` must already be initialised by
                                // `Pagamento`. Otherwise `Add` throws and this whole feed stops at
                                // this record.
                                objeto.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }

                        if (registro.finalizacoes != null)
                        {
                            foreach (var finalizacao in registro.finalizacoes)
                            {
                                var item2 = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.FinalizacaoPagamento>(finalizacao);

                                // The remote finalisation id is kept in `FinalizacaoPagamentoId`
                                // before the key is cleared.
                                item2.FinalizacaoPagamentoId = finalizacao.id;

                                // The key is reset to 0 so Entity Framework treats the row as new
                                // and the store assigns the key. Without this, the remote id would
                                // be sent as the local key.
                                item2.id = 0;

                                objeto.finalizacoes.Add(item2);
                            }
                        }

                        if (registro.itensPagamento != null)
                        {
                            foreach (var item in registro.itensPagamento)
                            {
                                // Items are mapped as they come. No id is moved or cleared here,
                                // unlike the finalisations above.
                                var item2 = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemPagamento>(item);

                                objeto.itensPagamento.Add(item2);
                            }
                        }

                        _pagamentoRepositorio.Adicionar(objeto);
                    }

                    skip_v = skip_v + result.count;
                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Recebimento (FUNCIONADO)
            try
            {
                int skip_v = _recebimentoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.PDVRecebimentoResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.PDVRecebimento(token.accessToken, skip_v).Result;
                    foreach (var registro in result.items)
                    {
                        var objeto = new APICalsarex.Dominio.Entidades.VarejoFacil.Recebimento();
                        objeto.assinante = assinante;
                        // `RecebimentoId` is set to null explicitly on each new receipt before the
                        // other fields are copied.
                        objeto.RecebimentoId = null;
                        objeto.idVarejoFacil = registro.id;
                        objeto.idExterno = registro.idExterno;
                        objeto.sequencial = registro.sequencial;
                        objeto.numeroCaixa = registro.numeroCaixa;
                        objeto.data = registro.data;
                        objeto.lojaId = registro.lojaId;
                        objeto.dataHoraAberturaRecebimento = registro.dataHoraAberturaRecebimento;
                        objeto.dataHoraFechamentoRecebimento = registro.dataHoraFechamentoRecebimento;
                        objeto.funcionarioId = registro.funcionarioId;
                        objeto.autorizadorId = registro.autorizadorId;
                        objeto.codigoImpressora = registro.codigoImpressora;
                        objeto.contadorDocumento = registro.contadorDocumento;
                        objeto.coo = registro.coo;
                        objeto.numeroEquipamento = registro.numeroEquipamento;
                        objeto.sequencialOperador = registro.sequencialOperador;
                        objeto.serieEquipamento = registro.serieEquipamento;
                        objeto.valor = registro.valor;

                        if (registro.finalizacoes != null)
                        {
                            foreach (var finalziacoes in registro.finalizacoes)
                            {
                                var finalizacao = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.FinalizacaoRecebimento>(finalziacoes);

                                // The remote id lands in `FinalizacaoRecebimentoId` here. The Pagamento feed
                                // uses `FinalizacaoPagamentoId` for the same purpose.
                                finalizacao.FinalizacaoRecebimentoId = finalziacoes.id;

                                // Clearing the key lets the store generate it, as in the payment
                                // finalisations.
                                finalizacao.id = 0;

                                objeto.finalizacoes.Add(finalizacao);
                            }
                        }

                        if (registro.itensRecebimento != null)
                        {
                            foreach (var item in registro.itensRecebimento)
                            {
                                var itemRecebimento = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemRecebimento>(item);

                                itemRecebimento.ItemRecebimentoId = item.id;

                                // This is the same rule as above: the remote item id is kept in
                                // `ItemRecebimentoId` and the local key is left for the store.
                                itemRecebimento.id = 0;

                                objeto.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        _recebimentoRepositorio.Adicionar(objeto);
                    }

                    skip_v = skip_v + result.count;

                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Devolução Cupom (FUNCIONADO)
            try
            {
                // The coupon refunds feed resumes from the stored offset for this subscriber.
                int skip_v = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.DevolucaoCupomResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.PDVTrocasDevolucaoCupon(token.accessToken, skip_v).Result;

                    foreach (var objeto in result.items)
                    {
                        var item = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.DevolucaoCupom>(objeto);

                        item.idVarejoFacil = objeto.id;

                        item.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(item);
                    }

                    skip_v = skip_v + result.count;
                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Loja (FUNCIONADO)
            try
            {
                int skip_v = _lojaRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.LojaResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.Loja(token.accessToken, skip_v).Result;

                    foreach (var item in result.items)
                    {
                        var item2 = new APICalsarex.Dominio.Entidades.VarejoFacil.Loja();


                        // Like the other child lists, `locaisDaLojaId` is checked for null, so a
                        // store without it is saved with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var item3 in item.locaisDaLojaId)
                            {
                                var locaisDaLojaId = new APICalsarex.Dominio.Entidades.VarejoFacil.LocaisDaLojaId();

                                // Each location id from the source is stored in `idLoja` on its own
                                // row.
                                locaisDaLojaId.idLoja = item3;

                                item2.locaisDaLojaId.Add(locaisDaLojaId);
                            }

                        // All remaining fields are copied one by one. Note that the source
                        // property name differs from the local one on one line.
                        item2.assinante = assinante;
                        item2.idVarejoFacil = item.id;
                        item2.agenteValidacao = item.agenteValidacao;
                        item2.aliquotaTotal = item.aliquotaTotal;
                        item2.atividadeEconomicaEnum = item.atividadeEconomica;
                        item2.ativo = item.ativo;
                        item2.bairro = item.bairro;
                        item2.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        item2.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        item2.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        item2.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        item2.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        item2.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        item2.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        item2.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        item2.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        item2.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        item2.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        item2.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        item2.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        item2.cei = item.cei;
                        item2.cep = item.cep;
                        item2.chaveDoServer = item.chaveDoServer;
                        item2.codigoIbge = item.codigoIbge;
                        item2.codigoPais = item.codigoPais;
                        item2.codReceitaCOFINS = item.codReceitaCOFINS;
                        item2.codReceitaICMS = item.codReceitaICMS;
                        item2.codReceitaICMSST = item.codReceitaICMSST;
                        item2.codReceitaPIS = item.codReceitaPIS;
                        item2.codRecolherICMSST = item.codRecolherICMSST;
                        item2.cofins = item.cofins;
                        item2.complemento = item.complemento;
                        item2.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        item2.conciliadora = item.conciliadora;
                        item2.contaDeEmailId = item.contaDeEmailId;
                        item2.controlaCartao = item.controlaCartao;
                        item2.controlaValidade = item.controlaValidade;
                        item2.cpp = item.cpp;
                        item2.crt = item.crt;
                        item2.csll = item.csll;
                        item2.descricaoMunicipio = item.descricaoMunicipio;
                        item2.ecommerce = item.ecommerce;
                        item2.email = item.email;
                        item2.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        item2.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        item2.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        item2.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        item2.faixaFinal = item.faixaFinal;
                        item2.faixaInicial = item.faixaInicial;
                        item2.fantasia = item.fantasia;
                        item2.faturamedoInicial = item.faturamedoInicial;
                        item2.fax = item.fax;
                        item2.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        item2.holdingId = item.holdingId;
                        item2.homePage = item.homePage;
                        item2.icms = item.icms;
                        item2.idExterno = item.idExterno;
                        item2.inscricaoMunicipal = item.inscricaoMunicipal;
                        item2.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        item2.ip = item.ip;
                        item2.ipi = item.ipi;
                        item2.irpj = item.irpj;
                        item2.iss = item.iss;
                        item2.logradouro = item.logradouro;
                        item2.matriz = item.matriz;
                        item2.meses = item.meses;
                        item2.metroQuadrado = item.metroQuadrado;
                        item2.mix = item.mix;
                        item2.nome = item.nome;
                        item2.numero = item.numero;
                        item2.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        item2.numeroDoDocumento = item.numeroDoDocumento;
                        item2.orgaoExpedidor = item.orgaoExpedidor;
                        item2.perfilFiscal = item.perfilFiscal;
                        item2.pis = item.pis;
                        item2.pontoReferencia = item.pontoReferencia;
                        item2.porta = item.porta;
                        item2.precoAplicado = item.precoAplicado;
                        item2.ramoAtuacaoId = item.ramoAtuacaoId;
                        item2.redeSocial = item.redeSocial;
                        item2.regimeEstadual = item.regimeEstadual;
                        item2.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        item2.regimeFederal = item.regimeFederal;
                        item2.regimeMunicipal = item.regimeMunicipal;
                        item2.sigla = item.sigla;
                        item2.suframa = item.suframa;
                        item2.telefone1 = item.telefone1;
                        item2.telefone2 = item.telefone2;
                        item2.tipo = item.tipo;
                        item2.tipoContribuinte = item.tipoContribuinte;
                        item2.tokenBRWS = item.tokenBRWS;
                        item2.tokenNetpoints = item.tokenNetpoints;
                        item2.twitter = item.twitter;
                        item2.uf = item.uf;
                        item2.validarIcms = item.validarIcms;
                        item2.validarPisCofins = item.validarPisCofins;
                        item2.versaoDoPDV = item.versaoDoPDV;
                        item2.versaoDoServer = item.versaoDoServer;
                        item2.versaoNFe = item.versaoNFe;

                        _lojaRepositorio.Adicionar(item2);
                    }

                    skip_v = skip_v + result.count;
                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Preco (FUNCIONADO)
            try
            {
                int skip_v = _precoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.PrecoResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.ProdutoPreco(token.accessToken, skip_v).Result;

                    // The Preco feed, like Genero and Custo below, relies entirely on the mapper
                    // and only sets the subscriber and remote id afterwards.
                    foreach (var registro in result.items)
                    {
                        var objeto = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Preco>(registro);
                        objeto.assinante = assinante;
                        objeto.idVarejoFacil = registro.id;

                        _precoRepositorio.Adicionar(objeto);
                    }

                    skip_v = skip_v + result.count;

                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Genero(FUNCIONADO)
            try
            {
                int skip_v = _generoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.GeneroResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.ProdutoGenero(token.accessToken, skip_v).Result;

                    foreach (var registro in result.items)
                    {
                        var objeto = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Genero>(registro);
                        objeto.idVarejoFacil = registro.id;
                        objeto.assinante = assinante;

                        _generoRepositorio.Adicionar(objeto);
                    }

                    skip_v = skip_v + result.count;
                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Custo (FUNCIONADO)
            try
            {
                int skip_v = _custoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.CustoResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.ProdutoCusto(token.accessToken, skip_v).Result;

                    foreach (var registro in result.items)
                    {
                        var objeto = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Custo>(registro);
                        objeto.idVarejoFacil = registro.id;
                        objeto.assinante = assinante;

                        _custoRepositorio.Adicionar(objeto);
                    }

                    skip_v = skip_v + result.count;
                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Produto(FUNCIONADO)
            try
            {
                int skip_v = _produtoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.ProdutoResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.ProdutoProduto(token.accessToken, skip_v).Result;

                    foreach (var registro in result.items)
                    {
                        // Produto is filled by hand. Its child collections follow, each guarded
                        // against a null list in the response.
                        var objeto = new APICalsarex.Dominio.Entidades.VarejoFacil.Produto();

                        objeto.assinante = assinante;
                        objeto.idVarejoFacil = registro.id;
                        objeto.altura = registro.altura;
                        objeto.ativoNoEcommerce = registro.ativoNoEcommerce;
                        objeto.atualizaFamilia = registro.atualizaFamilia;
                        objeto.baixaNaVendaComposto = registro.baixaNaVendaComposto;
                        objeto.cest = registro.cest;
                        objeto.codigoANP = registro.codigoANP;
                        objeto.codigoInterno = registro.codigoInterno;
                        objeto.comissaoCapitacao = registro.comissaoCapitacao;
                        objeto.comissaoProducao = registro.comissaoProducao;
                        objeto.comissaoVenda = registro.comissaoVenda;
                        objeto.compoeTotalDaNota = registro.compoeTotalDaNota;
                        objeto.composicao = registro.composicao;
                        objeto.comprimento = registro.comprimento;
                        objeto.controlaEstoque = registro.controlaEstoque;
                        objeto.controlaNumeroSerie = registro.controlaNumeroSerie;
                        objeto.controlaValidade = registro.controlaValidade;
                        objeto.custoMedio = registro.custoMedio;
                        objeto.dataAlteracao = registro.dataAlteracao;
                        objeto.dataInclusao = registro.dataInclusao;
                        objeto.dataSaida = registro.dataSaida;
                        objeto.descontoMaximo1 = registro.descontoMaximo1;
                        objeto.descontoMaximo2 = registro.descontoMaximo2;
                        objeto.descontoMaximo3 = registro.descontoMaximo3;
                        objeto.descricao = registro.descricao;
                        objeto.descricaoReduzida = registro.descricaoReduzida;
                        objeto.descricaoVariavel = registro.descricaoVariavel;
                        objeto.diasDeSeguranca = registro.diasDeSeguranca;
                        objeto.endereco = registro.endereco;
                        objeto.enviaBalanca = registro.enviaBalanca;
                        objeto.fatorBonificacao = registro.fatorBonificacao;
                        objeto.fatorRendimentoCusto = registro.fatorRendimentoCusto;
                        objeto.fatorRendimentoUnidade = registro.fatorRendimentoUnidade;
                        objeto.finalidadeProduto = registro.finalidadeProduto;
                        objeto.foraDeLinha = registro.foraDeLinha;
                        objeto.fornecedorId = registro.fornecedorId;
                        objeto.frenteLoja = registro.frenteLoja;
                        objeto.funcionarioId = registro.funcionarioId;
                        objeto.generoId = registro.generoId;
                        objeto.grupoId = registro.grupoId;
                        objeto.identificadorDeOrigem = registro.identificadorDeOrigem;
                        objeto.idExterno = registro.idExterno;
                        objeto.imagem = registro.imagem;
                        objeto.incentivoZonaFranca = registro.incentivoZonaFranca;
                        objeto.incidenciaIPI = registro.incidenciaIPI;
                        objeto.indiceAT = registro.indiceAT;
                        objeto.ipi = registro.ipi;
                        objeto.itensEmbalagem = registro.itensEmbalagem;
                        objeto.itensEmbalagemTransferencia = registro.itensEmbalagemTransferencia;
                        objeto.itensEmbalagemVenda = registro.itensEmbalagemVenda;
                        objeto.largura = registro.largura;
                        objeto.localDeImpressaoId = registro.localDeImpressaoId;
                        objeto.marcaId = registro.marcaId;
                        objeto.medidaReferencial = registro.medidaReferencial;
                        objeto.mix = registro.mix;
                        objeto.modelo = registro.modelo;
                        objeto.naturezaDeImpostoFederalId = registro.naturezaDeImpostoFederalId;
                        objeto.naturezaId = registro.naturezaId;
                        objeto.nomeclaturaMercosulExcecaoId = registro.nomeclaturaMercosulExcecaoId;
                        objeto.nomeclaturaMercosulId = registro.nomeclaturaMercosulId;
                        objeto.pagaComissao = registro.pagaComissao;
                        objeto.percentualPerda = registro.percentualPerda;
                        objeto.permiteDesconto = registro.permiteDesconto;
                        objeto.pesoBruto = registro.pesoBruto;
                        objeto.pesoLiquido = registro.pesoLiquido;
                        objeto.pesoVariavel = registro.pesoVariavel;
                        objeto.precoVariavel = registro.precoVariavel;
                        objeto.producao = registro.producao;
                        objeto.produtoDestinoId = registro.produtoDestinoId;
                        objeto.qtdMaximaVenda = registro.qtdMaximaVenda;
                        objeto.quantidadeComposto = registro.quantidadeComposto;
                        objeto.quantidadeEtiqueta = registro.quantidadeEtiqueta;
                        objeto.secaoId = registro.secaoId;
                        objeto.situacaoFiscalId = registro.situacaoFiscalId;
                        objeto.situacaoFiscalSaidaId = registro.situacaoFiscalSaidaId;
                        objeto.subgrupoId = registro.subgrupoId;
                        objeto.tabelaA = registro.tabelaA;
                        objeto.textoDaReceita = registro.textoDaReceita;
                        objeto.tipoAgregacao = registro.tipoAgregacao;
                        objeto.tipoBonificacao = registro.tipoBonificacao;
                        objeto.tipoFatorKit = registro.tipoFatorKit;
                        objeto.tipoIPI = registro.tipoIPI;
                        objeto.tributacaoId = registro.tributacaoId;
                        objeto.unidadeDeCompra = registro.unidadeDeCompra;
                        objeto.unidadeDeReferencia = registro.unidadeDeReferencia;
                        objeto.unidadeDeTransferencia = registro.unidadeDeTransferencia;
                        objeto.unidadeDeVenda = registro.unidadeDeVenda;
                        objeto.validade = registro.validade;
                        objeto.validadeMinima = registro.validadeMinima;
                        objeto.valorAgregacao = registro.valorAgregacao;
                        objeto.associacao = registro.associacao;

                        if (registro.aplicacoesIds != null)
                        {
                            foreach (var aplicacao in registro.aplicacoesIds)
                            {
                                // Each application id becomes its own child row.
                                var item = new APICalsarex.Dominio.Entidades.VarejoFacil.AplicacoesIds();
                                item.aplicacoesIds = aplicacao;

                                objeto.AplicacoesIds.Add(item);
                            }
                        }

                        if (registro.caracteristicasIds != null)
                        {
                            foreach (var caracteristica in registro.caracteristicasIds)
                            {
                                var caractere = new APICalsarex.Dominio.Entidades.VarejoFacil.CaracteristicasIds();
                                caractere.caracteristicasIds = caracteristica;

                                objeto.caracteristicasIds.Add(caractere);
                            }
                        }

                        if (registro.componentes != null)
                        {
                            foreach (var componente in registro.componentes)
                            {
                                var item2 = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Componente>(componente);

                                // The remote component id is kept in `ComponenteId`.
                                item2.ComponenteId = componente.id;

                                // The key here is nullable, so clearing it uses null instead of 0.
                                // Either way, the store assigns the key.
                                item2.id = null;

                                objeto.Componentes.Add(item2);
                            }
                        }

                        if (registro.regimesDoProduto != null)
                        {
                            foreach (var regime in registro.regimesDoProduto)
                            {
                                // Regimes, tax rates and stock are mapped without touching ids, so
                                // any key the mapper copies is kept.
                                var item3 = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.RegimeEstadualProduto>(regime);

                                objeto.RegimeEstadualProduto.Add(item3);
                            }
                        }

                        if (registro.pautasDoProduto != null)
                        {
                            foreach (var pauta in registro.pautasDoProduto)
                            {
                                var item4 = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.PautaDoProduto>(pauta);

                                objeto.PautaDoProduto.Add(item4);
                            }
                        }

                        if (registro.estoqueDoProduto != null)
                        {
                            foreach (var estoque in registro.estoqueDoProduto)
                            {
                                var item5 = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.EstoqueDoProduto>(estoque);

                                objeto.EstoqueDoProduto.Add(item5);
                            }
                        }

                        if (registro.itensImpostosFederais != null)
                        {
                            foreach (var itensimpostosfederais in registro.itensImpostosFederais)
                            {
                                var item6 = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemImpostoFederal>(itensimpostosfederais);

                                // The remote federal tax item id is kept in
                                // `ItemImpostoFederalId`, and the key is cleared so the row is
                                // inserted as new.
                                item6.ItemImpostoFederalId = itensimpostosfederais.id;

                                item6.id = null;

                                objeto.ItemImpostoFederal.Add(item6);
                            }
                        }


                        _produtoRepositorio.Adicionar(objeto);
                    }

                    skip_v = skip_v + result.count;

                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Seção, Grupo e SubGrupo (FUNCIONADO)
            try
            {
                // Sections are fetched first. Groups and subgroups are requested per stored
                // section and per stored group, so they depend on this pass.
                int skip_v = _secaoRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.SecaoResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    result = ClientAPIVarejoFacil2.ProdutoSecao(token.accessToken, skip_v).Result;

                    foreach (var registro in result.items)
                    {
                        var objeto = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Secao>(registro);

                        objeto.assinante = assinante;

                        // The id is stored as a string because the group and subgroup calls take
                        // it as a string path value.
                        objeto.idVarejoFacil = Convert.ToString(registro.id);
                        
                        // The section is added only when `ValidarId` accepts this id for the
                        // subscriber, so reruns that fetch the same sections do not add them
                        // twice.
                        if (_secaoRepositorio.ValidarId(objeto.idVarejoFacil, objeto.assinante))
                        {
                            _secaoRepositorio.Adicionar(objeto);
                        }
                    }

                    skip_v = skip_v + result.count;

                } while (skip_v < result.total);


                // Groups are fetched for every section stored for this subscriber, not only the
                // ones added in this run. Because of that, groups are always re-read from offset
                // 0.
                var teste = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var secao in teste)
                {
                    // The group offset restarts at 0 for every section and does not come from a
                    // stored value.
                    int skip2 = 0;

                    APICalsarex.Contratos.V1.VarejoFacilResponses.GrupoResponse resultado;

                    do
                    {
                        token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                        resultado = ClientAPIVarejoFacil2.Grupo(token.accessToken, secao.idVarejoFacil, skip2).Result;

                        foreach (var registro in resultado.items)
                        {
                            var objeto = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.Grupo>(registro);

                            objeto.assinante = assinante;

                            objeto.idVarejoFacil = Convert.ToString(registro.id);
                            
                            // The duplicate check includes `secaoId`, so the same group id under
                            // another section counts as a separate group.
                            if (_grupoRepositorio.ValidarId(objeto.idVarejoFacil, objeto.assinante, objeto.secaoId))
                            {
                                _grupoRepositorio.Adicionar(objeto);
                            }
                        }

                        skip2 = skip2 + resultado.count;

                    } while (skip2 < resultado.total);
                }

                // This runs after all groups are saved, so subgroups are requested for every
                // stored group of the subscriber.
                var teste2 = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var grupo in teste2)
                {
                    int skip = 0;

                    APICalsarex.Contratos.V1.VarejoFacilResponses.SubGrupoResponse resultado;

                    do
                    {
                        token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                        // The subgroup request needs both the group id and its section id. The
                        // section id is converted to a string for the call.
                        resultado = ClientAPIVarejoFacil2.SubGrupo(token.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), skip).Result;

                        foreach (var registro in resultado.items)
                        {
                            var objeto = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.SubGrupo>(registro);

                            objeto.assinante = assinante;

                            objeto.idVarejoFacil = Convert.ToString(registro.id);

                            // Subgroups are deduplicated by id, subscriber and section, like
                            // groups.
                            if (_subGrupoRepositorio.ValidarId(objeto.idVarejoFacil, objeto.assinante, objeto.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(objeto);
                            }
                        }

                        skip = skip + resultado.count;

                    } while (skip < resultado.total);
                }
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion

            #region Venda (FUNCIONADO)

            try
            {
                int skip_v = _vendaRepositorio.PegarUltimoValor(assinante);

                APICalsarex.Contratos.V1.VarejoFacilResponses.VendaResponse result;

                do
                {
                    token = APICalsarex.Helpers.ApiRoutes.auth(ClientAPIVarejoFacil, usuario, senha);
                    // The Venda feed asks for pages of 250, smaller than the 500 used for
                    // payments.
                    result = ClientAPIVarejoFacil2.VendaCuponFiscal(token.accessToken, skip_v, 250).Result;

                    foreach (var objeto in result.items)
                    {
                        var venda = new APICalsarex.Dominio.Entidades.VarejoFacil.Venda();

                        venda.assinante = assinante;
                        venda.idVarejoFacil = objeto.id;
                        venda.data = objeto.data;
                        venda.lojaId = objeto.lojaId;
                        // The store's CNPJ is looked up locally for each sale, so the Loja feed
                        // must already have saved that store. `Convert.ToInt64` returns 0 for null
                        // and throws on text that is not a number, which stops this feed.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(objeto.lojaId, assinante));
                        venda.valor = objeto.valor;
                        venda.acrescimo = objeto.acrescimo;
                        venda.desconto = objeto.desconto;
                        venda.qtdUnidadesCanceladas = objeto.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = objeto.valorItensCancelados;
                        venda.dataVenda = objeto.dataVenda;
                        venda.hora = objeto.hora;
                        venda.cancelada = objeto.cancelada;
                        // The subscriber's CNPJ is parsed the same way. If `ObterPorCNPJ` found
                        // nothing and `assinante` is null, this line throws on the first sale.
                        venda.assinanteCNPJ =  Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (objeto.itensVenda != null)
                        {
                            foreach (var item in objeto.itensVenda)
                            {
                                var itemvenda = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemVenda>(item);

                                itemvenda.ItemVendaId = item.id;

                                // Each item carries the remote sale id, so items can be matched to
                                // their sale by source id as well as by the local relation.
                                itemvenda.idVarejoFacilVenda = venda.idVarejoFacil;

                                // The key is reset to 0 after the remote id is saved in
                                // `ItemVendaId`, so the store assigns it.
                                itemvenda.id = 0;

                                venda.itensVenda.Add(itemvenda);
                            }

                        }

                        _vendaRepositorio.Adicionar(venda);
                    }

                    skip_v = skip_v + result.count;
                } while (skip_v < result.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            #endregion


            // Once every feed has been tried, the endpoint returns 200 if none of them threw, or
            // else 400 with the messages of those that did.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
