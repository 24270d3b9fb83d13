using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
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
        [HttpGet("api/APIVarejoFacilSHOPPING_RIO_MAR_SE")]
        public ActionResult APIVarejoFacilSHOPPING_RIO_MAR_SE()
        {
            // Two clients share one interface. Client a is rooted at the API base and is used only
            // for authentication. Client b is rooted at the v1 path and is used for every data
            // call. Keep each call on its own client, or the relative routes resolve against the
            // wrong root.
            var a = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_MAR_SE"]);
            var b = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_MAR_SE"] + "v1");
            // This first token is only used implicitly. The subscriber call takes no token, and
            // every paged block below authenticates again before each request.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_RIO_MAR_SE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_RIO_MAR_SE"];
            AuthResponse authentication = Helpers.ApiRoutes.auth(a, usuario, senha);

            #region ASSINANTE
            // This is set by the subscriber block; if that block throws, no later block runs. The
            // same instance is reused as the owner of all records below, so they all point at one
            // tracked subscriber.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // Result blocks the request thread until the call completes. If the call fails,
                // the exception is wrapped in an AggregateException, which the catch below
                // answers with 400.
                AssinanteResponse assi = b.Assinante().Result;
                assinante = _mapper.Map<Assinante>(assi);
                assinante.idVarejoFacil = assi.id ;
                // The subscriber is added only when ValidarId accepts its remote id. Either way it
                // is then read back by CNPJ, so later blocks get the stored row rather than the
                // freshly mapped object.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (System.Exception Ex)
            {
                
                // A failure here ends the whole import with a 400 carrying the exception's
                // message. No later section runs.
                return BadRequest(Ex.Message);
            }
            #endregion

            #region DEVOLUCAO
            try
            {
                // PegarUltimoValor gives the offset to resume from, so earlier pages are not
                // requested again. Records are added here without a duplicate check, so this
                // offset is what keeps reruns from re-adding rows.
                int first = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse itemdevolucao = null;
                // The loop is do/while, so at least one page is always fetched, even when the
                // stored offset is already at or past the remote total. For example, with first at
                // 0, count at 500 and total at 1200, the offsets requested are 0, 500 and 1000.
                // The next value, 1500, ends the loop.
                do
                {
                    // A new token is fetched before every page, so a long run never reuses a token
                    // across requests.
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    itemdevolucao = b.FinanceiroMotivoDevolucao(authentication.accessToken, first).Result;
                    foreach (var item in itemdevolucao.items)
                    {
                        Devolucao a1 = _mapper.Map<Devolucao>(item);
                        a1.idVarejoFacil = item.id;
                        a1.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(a1);


                    }
                    // The offset advances by the number of items the page reports, not by a fixed
                    // size. A short last page therefore still moves the offset past the total.
                    first = first + itemdevolucao.count;
                } while (first < itemdevolucao.total);
            }
            catch (System.Exception Ex)
            {

                // Items added from pages before the failure stay added. The next run resumes from
                // PegarUltimoValor.
                erros.Add(Ex.Message);
            }
            #endregion

            #region FINANCEIRO CATEGORIA
            try
            {
                // Finance categories resume from their own stored offset, independent of the other
                // sections.
                int first = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse itemfinanceiro = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    itemfinanceiro = b.FinanceiroCategoria(authentication.accessToken, first).Result;
                    foreach (var item in itemfinanceiro.items)
                    {
                        CategoriaFinanceira a1 = _mapper.Map<CategoriaFinanceira>(item);
                        a1.assinante = assinante;
                        a1.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(a1);

                    }
                    // The offset advances by the page's reported count, the same way as in the
                    // other blocks.
                    first = first + itemfinanceiro.count;
                } while (first < itemfinanceiro.total);
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region PAGAMENTO
            try
            {
                // Payments resume from the count already stored for this subscriber.
                int first = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse itempagamento = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    // Payments are requested 500 at a time. The other sections pass no size and
                    // rely on the call's default.
                    itempagamento = b.PDVPagamento(authentication.accessToken, first, 500).Result;
                    foreach (var item in itempagamento.items)
                    {
                        // The payment is copied field by field instead of through the mapper.
                        // Because of this, a field added to both types is not carried over until a
                        // line is added here.
                        Pagamento a1 = new Pagamento();
                        a1.idVarejoFacil = item.id;
                        a1.assinante = assinante;
                        a1.autorizadorId = item.autorizadorId;
                        a1.codigoImpressora = item.codigoImpressora;
                        a1.contadorDocumento = item.contadorDocumento;
                        a1.coo = item.coo;
                        a1.data = item.data;
                        a1.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        a1.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        a1.funcionarioId = item.funcionarioId;
                        a1.hora = item.hora;
                        a1.idExterno = item.idExterno;
                        a1.lojaId = item.lojaId;
                        a1.numeroCaixa = item.numeroCaixa;
                        a1.numeroEquipamento = item.numeroEquipamento;
                        a1.sequencial = item.sequencial;
                        a1.sequencialOperador = item.sequencialOperador;
                        a1.serieEquipamento = item.serieEquipamento;
                        a1.valor = item.valor;
                        
                        // Coupon return ids arrive as bare values. Each one is wrapped in its own
                        // row so it can be stored as a child of the payment. A null list is
                        // skipped and leaves the collection empty.
                        if (item.devolucoesDeCupomIds != null) { 
                        foreach (var i in item.devolucoesDeCupomIds)
                        {
                                DevolucaoPagamento dp = new DevolucaoPagamento();
                                dp.IdDevolucao = i;
                                a1.devolucoesDeCupomIds.Add(dp);
                        }
                        }

                        if (item.finalizacoes != null)
                        {
                            foreach (FinalizacaoPagamentoResponse item4 in item.finalizacoes)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.FinalizacaoPagamento pg = _mapper.Map<FinalizacaoPagamento>(item4);

                                // The remote id is kept in its own column before the key is
                                // cleared.
                                pg.FinalizacaoPagamentoId = item4.id;

                                // The key is reset to 0 so the database assigns it when the
                                // payment graph is added. Keeping the remote id as the key could
                                // collide across payments.
                                pg.id = 0;

                                a1.finalizacoes.Add(pg);
                                
                            }
                        }

                        if (item.itensPagamento != null)
                        {
                            foreach (ItemPagamentoResponse item6 in item.itensPagamento)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.ItemPagamento ip = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemPagamento>(item6);
                                // Payment items keep whatever key the mapper gives them. Unlike
                                // the finalizations above, this key is not reset here.
                                a1.itensPagamento.Add(ip);
                            }
                        }
                        _pagamentoRepositorio.Adicionar(a1);


                    }
                    // The offset moves forward by the count of the page just stored.
                    first = first + itempagamento.count;
                } while (first < itempagamento.total); ;
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region RECEBIMENTO
            try
            {
                // Receipts resume from their own stored offset.
                int first = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse itempagamento = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    itempagamento = b.PDVRecebimento(authentication.accessToken, first).Result;
                    foreach (var item in itempagamento.items)
                    {
                        Recebimento a1 = new Recebimento();
                        a1.assinante = assinante;
                        // This is cleared explicitly, so the new receipt carries no link to
                        // another receipt.
                        a1.RecebimentoId = null; 
                        a1.idVarejoFacil = item.id;
                        a1.idExterno = item.idExterno;
                        a1.sequencial = item.sequencial;
                        a1.numeroCaixa = item.numeroCaixa;
                        a1.data = item.data;
                        a1.lojaId = item.lojaId;
                        a1.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        a1.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        a1.funcionarioId = item.funcionarioId;
                        a1.autorizadorId = item.autorizadorId;
                        a1.codigoImpressora = item.codigoImpressora;
                        a1.contadorDocumento = item.contadorDocumento;
                        a1.coo = item.coo;
                        a1.numeroEquipamento = item.numeroEquipamento;
                        a1.sequencialOperador = item.sequencialOperador;
                        a1.serieEquipamento = item.serieEquipamento;
                        a1.valor = item.valor;
                        if (item.finalizacoes != null)
                        {
                            foreach(FinalizacaoRecebimentoResponse finalizacao in item.finalizacoes)
                            {
                                FinalizacaoRecebimento fr = _mapper.Map<FinalizacaoRecebimento>(finalizacao);
                                // The remote id of the finalization goes to FinalizacaoRecebimentoId. The
                                // key is then zeroed so the database generates it.
                                fr.FinalizacaoRecebimentoId = finalizacao.id;
                                fr.id = 0;
                                a1.finalizacoes.Add(fr);
                            }
                        }

                        if (item.itensRecebimento != null)
                        { 
                        foreach(ItemRecebimentoResponse itemrecebimentoresponse in item.itensRecebimento)
                        { 
                            ItemRecebimento ir = _mapper.Map<ItemRecebimento>(itemrecebimentoresponse);
                                // The remote id is kept in ItemRecebimentoId, and the key is
                                // zeroed for the same reason as above.
                                ir.ItemRecebimentoId = itemrecebimentoresponse.id;
                                ir.id = 0;
                                a1.itensRecebimento.Add(ir);
                        }
                        }
                       
                        // The receipt and its child collections are handed to the repository
                        // together as one graph.
                        _recebimentoRepositorio.Adicionar(a1);


                    }
                    first = first + itempagamento.count;
                } while (first < itempagamento.total); ;
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region DEVOLUCAO CUPOM
            try
            {
                // Coupon returns resume from their own stored offset.
                int first = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse itemdevolucao = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    // Each page is requested with a fresh token and the current offset.
                    itemdevolucao = b.PDVTrocasDevolucaoCupon(authentication.accessToken, first).Result;
                    foreach (var item in itemdevolucao.items)
                    {
                        DevolucaoCupom a1 = _mapper.Map<DevolucaoCupom>(item);
                        a1.idVarejoFacil = item.id;
                        a1.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(a1);
                    }
                    first = first + itemdevolucao.count;
                } while (first < itemdevolucao.total);
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion

            #region LOJA
            try
            {
                // Stores resume from their own stored offset.
                int first = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaResponse = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    lojaResponse = b.Loja(authentication.accessToken, first).Result;
                    foreach (ItemLoja item in lojaResponse.items)
                    {
                        Loja a1 = new Loja();

                        // The list is checked for null here, like the id lists in the payment and
                        // product blocks. A store whose list is null is stored without location
                        // rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var locaisDaLoja in item.locaisDaLojaId)
                            {
                                // Each local id becomes a separate child row owned by the store.
                                LocaisDaLojaId l1 = new LocaisDaLojaId();
                                l1.idLoja = locaisDaLoja;
                                a1.locaisDaLojaId.Add(l1);
                            }
                        a1.assinante = assinante;
                        a1.idVarejoFacil = item.id;
                        a1.agenteValidacao = item.agenteValidacao;
                        a1.aliquotaTotal = item.aliquotaTotal;
                        a1.atividadeEconomicaEnum = item.atividadeEconomica;
                        a1.ativo = item.ativo;
                        a1.bairro = item.bairro;
                        a1.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        a1.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        a1.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        a1.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        a1.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        a1.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        a1.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        a1.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        a1.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        a1.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        a1.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        a1.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        a1.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        a1.cei = item.cei;
                        a1.cep = item.cep;
                        a1.chaveDoServer = item.chaveDoServer;
                        a1.codigoIbge = item.codigoIbge;
                        a1.codigoPais = item.codigoPais;
                        a1.codReceitaCOFINS = item.codReceitaCOFINS;
                        a1.codReceitaICMS = item.codReceitaICMS;
                        a1.codReceitaICMSST = item.codReceitaICMSST;
                        a1.codReceitaPIS = item.codReceitaPIS;
                        a1.codRecolherICMSST = item.codRecolherICMSST;
                        a1.cofins = item.cofins;
                        a1.complemento = item.complemento;
                        a1.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        a1.conciliadora = item.conciliadora;
                        a1.contaDeEmailId = item.contaDeEmailId;
                        a1.controlaCartao = item.controlaCartao;
                        a1.controlaValidade = item.controlaValidade;
                        a1.cpp = item.cpp;
                        a1.crt = item.crt;
                        a1.csll = item.csll;
                        a1.descricaoMunicipio = item.descricaoMunicipio;
                        a1.ecommerce = item.ecommerce;
                        a1.email = item.email;
                        a1.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        a1.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        a1.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        a1.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        a1.faixaFinal = item.faixaFinal;
                        a1.faixaInicial = item.faixaInicial;
                        a1.fantasia = item.fantasia;
                        a1.faturamedoInicial = item.faturamedoInicial;
                        a1.fax = item.fax;
                        a1.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        a1.holdingId = item.holdingId;
                        a1.homePage = item.homePage;
                        a1.icms = item.icms;
                        a1.idExterno = item.idExterno;
                        a1.inscricaoMunicipal = item.inscricaoMunicipal;
                        a1.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        a1.ip = item.ip;
                        a1.ipi = item.ipi;
                        a1.irpj = item.irpj;
                        a1.iss = item.iss;
                        a1.logradouro = item.logradouro;
                        a1.matriz = item.matriz;
                        a1.meses = item.meses;
                        a1.metroQuadrado = item.metroQuadrado;
                        a1.mix = item.mix;
                        a1.nome = item.nome;
                        a1.numero = item.numero;
                        a1.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        a1.numeroDoDocumento = item.numeroDoDocumento;
                        a1.orgaoExpedidor = item.orgaoExpedidor;
                        a1.perfilFiscal = item.perfilFiscal;
                        a1.pis = item.pis;
                        a1.pontoReferencia = item.pontoReferencia;
                        a1.porta = item.porta;
                        a1.precoAplicado = item.precoAplicado;
                        a1.ramoAtuacaoId = item.ramoAtuacaoId;
                        a1.redeSocial = item.redeSocial;
                        a1.regimeEstadual = item.regimeEstadual;
                        a1.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        a1.regimeFederal = item.regimeFederal;
                        a1.regimeMunicipal = item.regimeMunicipal;
                        a1.sigla = item.sigla;
                        a1.suframa = item.suframa;
                        a1.telefone1 = item.telefone1;
                        a1.telefone2 = item.telefone2;
                        a1.tipo = item.tipo;
                        a1.tipoContribuinte = item.tipoContribuinte;
                        a1.tokenBRWS = item.tokenBRWS;
                        a1.tokenNetpoints = item.tokenNetpoints;
                        a1.twitter = item.twitter;
                        a1.uf = item.uf;
                        a1.validarIcms = item.validarIcms;
                        a1.validarPisCofins = item.validarPisCofins;
                        a1.versaoDoPDV = item.versaoDoPDV;
                        a1.versaoDoServer = item.versaoDoServer;
                        a1.versaoNFe = item.versaoNFe;
                        
                        // Stores are added without ValidarId. Duplicates are kept out only by the
                        // resume offset.
                        _lojaRepositorio.Adicionar(a1);
                    }
                    first = first + lojaResponse.count;
                } while (first < lojaResponse.total);
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion

            #region PRECO
            try
            {
                // Prices resume from their own stored offset.
                int first = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoResponse = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    precoResponse = b.ProdutoPreco(authentication.accessToken, first).Result;

                    foreach (var item in precoResponse.items)
                    {
                        // The remote id is copied separately after mapping, so the local key and
                        // the remote id stay in different fields.
                        Preco a1 = _mapper.Map<Preco>(item);
                        a1.assinante = assinante;
                        a1.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(a1);
                    }
                    first = first + precoResponse.count;
                } while (first < precoResponse.total);
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region GENERO
            try
            {
                // Genres resume from their own stored offset.
                int first = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoResponse = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    generoResponse = b.ProdutoGenero(authentication.accessToken, first).Result;
                    foreach (var item in generoResponse.items)
                    {
                        Genero a1 = _mapper.Map<Genero>(item);
                        a1.idVarejoFacil = item.id;
                        a1.assinante = assinante;
                        _generoRepositorio.Adicionar(a1);
                    }
                    first = first + generoResponse.count;
                } while (first < generoResponse.total);
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region CUSTO
            try
            {
                // Costs resume from their own stored offset.
                int first = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoResponse = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    custoResponse = b.ProdutoCusto(authentication.accessToken, first).Result;
                    foreach (var item in custoResponse.items)
                    {
                        Custo a1 = _mapper.Map<Custo>(item);
                        a1.idVarejoFacil = item.id;
                        a1.assinante = assinante;
                        _custoRepositorio.Adicionar(a1);
                    }
                    first = first + custoResponse.count;
                } while (first < custoResponse.total);
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region PRODUTO
            try
            {
                // Products resume from their own stored offset.
                int first = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produto = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    produto = b.ProdutoProduto(authentication.accessToken, first).Result;
                    foreach (var item in produto.items)
                    {
                        // The product is copied field by field. A field present in both types is
                        // carried over only if it is listed here.
                        Produto a1 = new Produto();
                        a1.assinante = assinante;
                        a1.idVarejoFacil = item.id;
                        a1.altura = item.altura;
                        a1.ativoNoEcommerce = item.ativoNoEcommerce;
                        a1.atualizaFamilia = item.atualizaFamilia;
                        a1.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        a1.cest = item.cest;
                        a1.codigoANP = item.codigoANP;
                        a1.codigoInterno = item.codigoInterno;
                        a1.comissaoCapitacao = item.comissaoCapitacao;
                        a1.comissaoProducao = item.comissaoProducao;
                        a1.comissaoVenda = item.comissaoVenda;
                        a1.compoeTotalDaNota = item.compoeTotalDaNota;
                        a1.composicao = item.composicao;
                        a1.comprimento = item.comprimento;
                        a1.controlaEstoque = item.controlaEstoque;
                        a1.controlaNumeroSerie = item.controlaNumeroSerie;
                        a1.controlaValidade = item.controlaValidade;
                        a1.custoMedio = item.custoMedio;
                        a1.dataAlteracao = item.dataAlteracao;
                        a1.dataInclusao = item.dataInclusao;
                        a1.dataSaida = item.dataSaida;
                        a1.descontoMaximo1 = item.descontoMaximo1;
                        a1.descontoMaximo2 = item.descontoMaximo2;
                        a1.descontoMaximo3 = item.descontoMaximo3;
                        a1.descricao = item.descricao;
                        a1.descricaoReduzida = item.descricaoReduzida;
                        a1.descricaoVariavel = item.descricaoVariavel;
                        a1.diasDeSeguranca = item.diasDeSeguranca;
                        a1.endereco = item.endereco;
                        a1.enviaBalanca = item.enviaBalanca;
                        a1.fatorBonificacao = item.fatorBonificacao;
                        a1.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        a1.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        a1.finalidadeProduto = item.finalidadeProduto;
                        a1.foraDeLinha = item.foraDeLinha;
                        a1.fornecedorId = item.fornecedorId;
                        a1.frenteLoja = item.frenteLoja;
                        a1.funcionarioId = item.funcionarioId;
                        a1.generoId = item.generoId;
                        a1.grupoId = item.grupoId;
                        a1.identificadorDeOrigem = item.identificadorDeOrigem;
                        a1.idExterno = item.idExterno;
                        a1.imagem = item.imagem;
                        a1.incentivoZonaFranca = item.incentivoZonaFranca;
                        a1.incidenciaIPI = item.incidenciaIPI;
                        a1.indiceAT = item.indiceAT;
                        a1.ipi = item.ipi;
                        a1.itensEmbalagem = item.itensEmbalagem;
                        a1.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        a1.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        a1.largura = item.largura;
                        a1.localDeImpressaoId = item.localDeImpressaoId;
                        a1.marcaId = item.marcaId;
                        a1.medidaReferencial = item.medidaReferencial;
                        a1.mix = item.mix;
                        a1.modelo = item.modelo;
                        a1.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        a1.naturezaId = item.naturezaId;
                        a1.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        a1.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        a1.pagaComissao = item.pagaComissao;
                        a1.percentualPerda = item.percentualPerda;
                        a1.permiteDesconto = item.permiteDesconto;
                        a1.pesoBruto = item.pesoBruto;
                        a1.pesoLiquido = item.pesoLiquido;
                        a1.pesoVariavel = item.pesoVariavel;
                        a1.precoVariavel = item.precoVariavel;
                        a1.producao = item.producao;
                        a1.produtoDestinoId = item.produtoDestinoId;
                        a1.qtdMaximaVenda = item.qtdMaximaVenda;
                        a1.quantidadeComposto = item.quantidadeComposto;
                        a1.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        a1.secaoId = item.secaoId;
                        a1.situacaoFiscalId = item.situacaoFiscalId;
                        a1.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        a1.subgrupoId = item.subgrupoId;
                        a1.tabelaA = item.tabelaA;
                        a1.textoDaReceita = item.textoDaReceita;
                        a1.tipoAgregacao = item.tipoAgregacao;
                        a1.tipoBonificacao = item.tipoBonificacao;
                        a1.tipoFatorKit = item.tipoFatorKit;
                        a1.tipoIPI = item.tipoIPI;
                        a1.tributacaoId = item.tributacaoId;
                        a1.unidadeDeCompra = item.unidadeDeCompra;
                        a1.unidadeDeReferencia = item.unidadeDeReferencia;
                        a1.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        a1.unidadeDeVenda = item.unidadeDeVenda;
                        a1.validade = item.validade;
                        a1.validadeMinima = item.validadeMinima;
                        a1.valorAgregacao = item.valorAgregacao;
                        a1.associacao = item.associacao;
                        // Each id list is checked for null before it is expanded into one child
                        // row per value.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var aplic in item.aplicacoesIds)
                            {
                                AplicacoesIds aa = new AplicacoesIds();
                                aa.aplicacoesIds = aplic;
                                a1.AplicacoesIds.Add(aa);
                            }
                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var carac in item.caracteristicasIds)
                            {
                                CaracteristicasIds cc = new CaracteristicasIds();
                                cc.caracteristicasIds = carac;
                                a1.caracteristicasIds.Add(cc);
                            }
                        }

                        if (item.componentes != null)
                        {
                            foreach (var componente in item.componentes)
                            {
                                Componente c1 = _mapper.Map<Componente>(componente);
                                // The remote component id goes to ComponenteId, and the key is
                                // nulled so the database assigns it.
                                c1.ComponenteId = componente.id;
                                c1.id = null;
                                a1.Componentes.Add(c1);
                            }
                        }
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var regime in item.regimesDoProduto)
                            {
                                // Regimes, price lists and stock rows keep the keys the mapper
                                // gives them. Only components and federal tax items have their
                                // keys cleared.
                                RegimeEstadualProduto rp = _mapper.Map<RegimeEstadualProduto>(regime);
                                a1.RegimeEstadualProduto.Add(rp);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (var pauta in item.pautasDoProduto)
                            {
                                PautaDoProduto rp = _mapper.Map<PautaDoProduto>(pauta);
                                a1.PautaDoProduto.Add(rp);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var estoque in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto rp = _mapper.Map<EstoqueDoProduto>(estoque);
                                a1.EstoqueDoProduto.Add(rp);
                            }
                        }
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var impostos in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal rp = _mapper.Map<ItemImpostoFederal>(impostos);
                                // The remote id goes to ItemImpostoFederalId, and the key is
                                // nulled so the database assigns it.
                                rp.ItemImpostoFederalId = impostos.id;
                                rp.id = null;
                                a1.ItemImpostoFederal.Add(rp);
                            }
                        }
                        _produtoRepositorio.Adicionar(a1);
                    }
                    first = first + produto.count;
                } while (first < produto.total);
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion
            
            #region SECAO E SUBGRUPOS E GRUPOS
            try
            {
                // Sections resume from a stored offset. The groups and subgroups below always
                // restart at 0 for each parent, because their remote lists are read per parent
                // rather than as one stream.
                int first = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse itemSecaoResponse = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    itemSecaoResponse = b.ProdutoSecao(authentication.accessToken, first).Result;
                    foreach (var item in itemSecaoResponse.items)
                    {
                        Secao a1x = _mapper.Map<Secao>(item);
                        a1x.assinante = assinante;
                        // The remote id is stored as a string here. This same string is passed
                        // back as the section argument of the group call.
                        a1x.idVarejoFacil = Convert.ToString(item.id);
                        // Sections are added only when ValidarId accepts them. This is what
                        // prevents duplicates here when the group and subgroup passes below
                        // re-read everything.
                        if (_secaoRepositorio.ValidarId(a1x.idVarejoFacil, a1x.assinante))
                        {

                            _secaoRepositorio.Adicionar(a1x);
                        }

                    }
                    first = first + itemSecaoResponse.count;
                } while (first < itemSecaoResponse.total);
                // All stored sections for this subscriber are re-read, not only the ones added on
                // this run. Every known section therefore has its groups fetched again on each
                // run.
                List<Secao> secoes = _secaoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();

                foreach (var item in secoes)
                {
                    // The group offset restarts at 0 for each section.
                    int firstS = 0;
                    GrupoResponse itemgrupoResponse = null;
                    do
                    {
                        authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                        itemgrupoResponse = b.Grupo(authentication.accessToken, item.idVarejoFacil, firstS).Result;
                        foreach (var itemG in itemgrupoResponse.items)
                        {
                            Grupo a1x = _mapper.Map<Grupo>(itemG);
                            a1x.assinante = assinante;
                            a1x.idVarejoFacil = Convert.ToString(itemG.id);
                            // Groups are checked by remote id, subscriber and section. The same
                            // remote group id under another section counts as a different group.
                            if (_grupoRepositorio.ValidarId(a1x.idVarejoFacil, a1x.assinante, a1x.secaoId))
                            {
                                _grupoRepositorio.Adicionar(a1x);
                            }
                        }
                        firstS = firstS + itemgrupoResponse.count;
                    } while (firstS < itemgrupoResponse.total);

                }
                // This reads all stored groups for the subscriber after the group pass. Groups
                // added just above are included.
                List<Grupo> grupos = _grupoRepositorio.ObterTodos().Result.Where(x => x.assinante == assinante).ToList();
                foreach (var itemG in grupos)
                {
                    int firstG = 0;
                    SubGrupoResponse subGrupoResponse = null;
                    do
                    {
                        authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                        // A subgroup is addressed by both its group id and its section id. The
                        // section id is converted to text for the route.
                        subGrupoResponse = b.SubGrupo(authentication.accessToken, itemG.idVarejoFacil, Convert.ToString(itemG.secaoId), firstG).Result;
                        foreach (var itemsG in subGrupoResponse.items)
                        {
                            SubGrupo a1x = _mapper.Map<SubGrupo>(itemsG);
                            a1x.assinante = assinante;
                            a1x.idVarejoFacil = Convert.ToString(itemsG.id);
                            // Subgroups are checked by remote id, subscriber and section before
                            // they are added. Repeat passes therefore do not duplicate them.
                            if (_subGrupoRepositorio.ValidarId(a1x.idVarejoFacil, a1x.assinante, a1x.secaoId))
                            {

                                _subGrupoRepositorio.Adicionar(a1x);
                            }
                        }
                        // Each page advances the per-group offset by its reported count.
                        firstG = firstG + subGrupoResponse.count;
                    } while (firstG < subGrupoResponse.total);

                }

            }
            catch (System.Exception Ex)
            {

                // A failure anywhere in the section, group or subgroup passes ends all three for
                // this run. Rows already added stay.
                erros.Add(Ex.Message);
            }

            #endregion

            #region VENDA ITEMS
            try
            {
                // Sales resume from their own stored offset.
                int first = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaResponse = null;
                do
                {
                    authentication = Helpers.ApiRoutes.auth(a, usuario, senha);
                    // Sales are requested 250 at a time.
                    vendaResponse = b.VendaCuponFiscal(authentication.accessToken, first, 250).Result;
                    foreach (var item in vendaResponse.items)
                    {
                        Venda v1 = new Venda();
                        v1.assinante = assinante;
                        v1.idVarejoFacil = item.id;
                        v1.data = item.data;
                        v1.lojaId = item.lojaId;
                        // The store CNPJ is looked up from the stores stored earlier in this
                        // method. It must convert to a 64-bit integer. A null result becomes 0,
                        // while non-numeric text throws and ends the sales block.
                        v1.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        v1.valor = item.valor;
                        v1.acrescimo = item.acrescimo;
                        v1.desconto = item.desconto;
                        v1.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        v1.valorItensCancelados = item.valorItensCancelados;
                        v1.dataVenda = item.dataVenda;
                        v1.hora = item.hora;
                        v1.cancelada = item.cancelada;
                        // The subscriber CNPJ is converted the same way. It throws here if the
                        // subscriber was never loaded.
                        v1.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        v1.assinante = assinante;
                        if (item.itensVenda != null)
                        {
                            foreach(var itemVenda in item.itensVenda)
                            {
                                APICalsarex.Dominio.Entidades.VarejoFacil.ItemVenda iv = _mapper.Map<APICalsarex.Dominio.Entidades.VarejoFacil.ItemVenda>(itemVenda);
                                // The remote item id is kept in ItemVendaId. The parent's remote
                                // id is copied onto each item so items can be matched to their
                                // sale without the local key.
                                iv.ItemVendaId = itemVenda.id;
                                iv.idVarejoFacilVenda = v1.idVarejoFacil;
                                // The key is zeroed so the database generates one for each sale
                                // item.
                                iv.id = 0;
                                v1.itensVenda.Add(iv);
                            }
                        }
                        _vendaRepositorio.Adicionar(v1);
                    }
                    first = first + vendaResponse.count;
                } while (first < vendaResponse.total);
            }
            catch (System.Exception Ex)
            {

                erros.Add(Ex.Message);
            }
            #endregion

            // Ok is returned only when every section worked; otherwise 400 carries the messages of
            // the sections that failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    
    }
}
