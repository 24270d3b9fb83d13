/*
 * Pulls one configured store's data from a remote retail API through Refit clients and writes it
 * through the controller's repositories, all inside one synchronous GET request. The subscriber
 * comes first: it is fetched, stored if ValidarId allows it, and reloaded by CNPJ, and every later
 * section links its rows to that reloaded object. Each later section reads a starting offset from
 * its own repository, then requests page after page, logging in again before each page, and maps
 * each item to an entity and adds it until the offset reaches the total that the page reports. The
 * sections run in a fixed order: the sales section looks up store CNPJs stored by the store
 * section, and the subgroup pass walks the groups stored by the group pass. A failed section only
 * adds its message to the error list, and the sections after it still run.
 */
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;

using Microsoft.AspNetCore.Mvc;

using Refit;

using System;
using System.Collections.Generic;
using System.Linq;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Every remote call below is awaited by blocking on .Result, one page at a time. The
        /// request therefore lasts as long as every page of every section takes, and pages are
        /// never fetched in parallel.
        /// </summary>
        [HttpGet]
        [Route("api/APIVarejoFacilSHOPPING_GUARARAPES_PE")]
        public ActionResult APIVarejoFacilSHOPPING_GUARARAPES_PE()
        {
            // Both clients come from the same configured address. This one uses the address as is
            // and serves the login calls made through ApiRoutes.auth.
            var clienteAutenticacao = RestService.For<InterfaceConsumoVarejoFacil.IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_GUARARAPES_PE"]);
            // "v1" is appended to the configured text with no separator, so whether it becomes its
            // own path segment depends on how the configured value ends.
            var clienteDados = RestService.For<InterfaceConsumoVarejoFacil.IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_GUARARAPES_PE"] + "v1");
            // User and password are read from keys with the same store suffix and are passed to
            // ApiRoutes.auth again before every page request below.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_GUARARAPES_PE"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_GUARARAPES_PE"];
            // resposta holds the latest login result. Each page request below overwrites it with a
            // fresh login and reads its accessToken.
            var resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            // Set by the block below. If fetching or saving the subscriber fails, the endpoint
            // answers 400 and no later section runs.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // The subscriber is requested without a token argument, unlike every page call
                // further down, which passes resposta.accessToken.
                var assinanteResponse = clienteDados.Assinante().Result;

                assinante = _mapper.Map<Assinante>(assinanteResponse);
                // The remote id is copied into idVarejoFacil by hand, and that copy is the value
                // ValidarId checks on the next step.
                assinante.idVarejoFacil = assinanteResponse.id;

                // Adicionar runs only when ValidarId returns true for this remote id. When it
                // returns false, nothing in this method updates the stored subscriber with the
                // fresh data.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // The mapped object is replaced with whatever ObterPorCNPJ returns for its CNPJ.
                // Later sections link their rows to that returned object, whether it was just
                // added or already stored.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception ex)
            {
                // Any failure here, including an exception wrapped by ".Result", ends the sync: the
                // answer is 400 with its message.
                return BadRequest(ex.Message);
            }


            try
            {
                // This is the paging pattern every section repeats. The offset starts at the value
                // PegarUltimoValor returns for this subscriber and grows by each page's count.
                // Starting from 0, with pages of 100 and a total of 250, requests go out at 0, 100
                // and 200, and the loop stops at 250.
                var ultimoRegistro_devolucao = _devolucaoRepositorio.PegarUltimoValor(assinante);
                // This is declared outside the loop because the while condition reads the total
                // from the last page fetched.
                DevolucaoResponse devolucaoPagina = null;
                do
                {
                    // Each page gets a new login, and only its accessToken goes to the data call.
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(resposta.accessToken, ultimoRegistro_devolucao).Result;

                    foreach (var item in devolucaoPagina.items)
                    {
                        // Return reasons are mapped and then added with no ValidarId check, unlike
                        // the subscriber and the section hierarchy.
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);

                        devolucao.idVarejoFacil = item.id;

                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }
                    // The offset advances by the count field of the page just read, not by a fixed
                    // page size.
                    ultimoRegistro_devolucao = ultimoRegistro_devolucao + devolucaoPagina.count;

                }
                while (ultimoRegistro_devolucao < devolucaoPagina.total);
            }
            catch (Exception ex)
            {
                // The message is kept and the next section still runs. Items already passed to
                // Adicionar before the failure are not undone by this code.
                erros.Add(ex.Message);
            }

            #region FinanceiroCategoria
            try
            {
                // Each section keeps its own offset in its own repository, so a failure in one
                // section does not move the starting point of another.
                var ultimoRegistro_FinanceiroCategoria = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(resposta.accessToken, ultimoRegistro_FinanceiroCategoria).Result;

                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        // Categories follow the same shape as return reasons: they are mapped,
                        // tied to the subscriber and given the remote id, then added with no
                        // existence check.
                        var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }
                    ultimoRegistro_FinanceiroCategoria += categoriaFinanceiraPagina.count;

                } while (ultimoRegistro_FinanceiroCategoria < categoriaFinanceiraPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region PDVPagamento
            try
            {
                // Payments resume from the payment repository's value for this subscriber.
                var ultimoRegistro_PDVPagamento = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The third argument, 500, is passed only here. The sales call passes 250, and
                    // the other page calls pass no such argument.
                    pagamentoPagina = clienteDados.PDVPagamento(resposta.accessToken, ultimoRegistro_PDVPagamento, 500).Result;

                    foreach (var item in pagamentoPagina.items)
                    {
                        // Payments are built field by field instead of through the mapper, so a
                        // field added to the response type is not stored until it is copied here.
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

                        // Each id in devolucoesDeCupomIds becomes its own DevolucaoPagamento child
                        // holding only that id. A null list adds no children, and the same null
                        // check guards finalizations and items below.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devolucao = new DevolucaoPagamento();
                                devolucao.IdDevolucao = idDevolucao;
                                pagamento.devolucoesDeCupomIds.Add(devolucao);
                            }
                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacaoResponse in item.finalizacoes)
                            {
                                var finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacaoResponse);

                                // The remote finalization id is kept in FinalizacaoPagamentoId,
                                // and id is then set to 0 so the remote value does not stay in the
                                // local id field.
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacaoResponse.id;
                                finalizacaoPagamento.id = 0;
                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }
                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are added with whatever id the mapper gives them.
                                // Nothing is reset here, unlike finalizations just above.
                                var itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }

                        // The payment is added only after all three child lists are attached, so
                        // it reaches the repository together with its children.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    ultimoRegistro_PDVPagamento += pagamentoPagina.count;

                } while (ultimoRegistro_PDVPagamento < pagamentoPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region PDVRecebimento
            try
            {
                // Receipts follow the payment layout: scalar fields are copied by hand, and the
                // finalization and item children are nested before a single Adicionar call.
                var ultimoRegistro_PDVRecebimento = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse recebimentoPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    recebimentoPagina = clienteDados.PDVRecebimento(resposta.accessToken, ultimoRegistro_PDVRecebimento).Result;

                    foreach (var item in recebimentoPagina.items)
                    {
                        Recebimento recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is cleared explicitly, and the remote id goes into
                        // idVarejoFacil on the next line.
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
                            foreach (var finalizacaoResponse in item.finalizacoes)
                            {
                                var finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(finalizacaoResponse);
                                // The remote finalization id is stored as FinalizacaoRecebimentoId before
                                // the local key is zeroed.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = finalizacaoResponse.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                var itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                // Unlike payment items, receipt items also move their remote id
                                // into ItemRecebimentoId and reset id to 0.
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        // A receipt whose two child lists are both null is still added, just
                        // without children.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    ultimoRegistro_PDVRecebimento += recebimentoPagina.count;

                } while (ultimoRegistro_PDVRecebimento < recebimentoPagina.total);
            }

            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region PDVTrocasDevolucao
            try
            {
                // Coupon returns have their own repository and offset, even though their shape
                // matches the return-reason section.
                var ultimoRegistro_devolucao_cupom = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Only the endpoint differs here: PDVTrocasDevolucaoCupon is called with the
                    // current offset and the fresh token.
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(resposta.accessToken, ultimoRegistro_devolucao_cupom).Result;

                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        // Each coupon return is mapped, given the remote id and the subscriber,
                        // then added with no existence check.
                        DevolucaoCupom devolucao = _mapper.Map<DevolucaoCupom>(item);

                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucao);
                    }
                    ultimoRegistro_devolucao_cupom = ultimoRegistro_devolucao_cupom + devolucaoCupomPagina.count;

                } while (ultimoRegistro_devolucao_cupom < devolucaoCupomPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region Loja
            try
            {
                // Stores are added here, before the sales section. That later section reads each
                // sale's store CNPJ back through this same repository.
                var ultimoRegistro_Loja = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    lojaPagina = clienteDados.Loja(resposta.accessToken, ultimoRegistro_Loja).Result;

                    foreach (var item in lojaPagina.items)
                    {
                        // The store entity is filled by hand. The locaisDaLojaId list is handled
                        // first, and a null list leaves it empty.
                        Loja loja = new Loja();

                        if (item.locaisDaLojaId != null)
                            foreach (var localDaLojaId in item.locaisDaLojaId)
                            {
                                // Each id in the list becomes a LocaisDaLojaId whose idLoja holds
                                // that value.
                                LocaisDaLojaId locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = localDaLojaId;
                                loja.locaisDaLojaId.Add(locaisDaLojaId);
                            }


                        // The subscriber link and the remote id are set before the copied fields,
                        // the same as in the other hand-built entities.
                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // Here the target name differs from the source: atividadeEconomica is
                        // stored in atividadeEconomicaEnum.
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

                        // One Adicionar call per store, after the location list and all fields are
                        // set.
                        _lojaRepositorio.Adicionar(loja);
                    }
                    ultimoRegistro_Loja += lojaPagina.count;

                } while (ultimoRegistro_Loja < lojaPagina.total);
            }

            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region ProdutoPreco 
            try
            {
                // Prices resume from the price repository's value for this subscriber and follow
                // the mapper-based pattern.
                var ultimoRegistro_ProdutoPreco = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    precoPagina = clienteDados.ProdutoPreco(resposta.accessToken, ultimoRegistro_ProdutoPreco).Result;

                    foreach (var item in precoPagina.items)
                    {
                        // Each price is mapped, tied to the subscriber and given its remote id,
                        // then added with no existence check.
                        Preco preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }
                    ultimoRegistro_ProdutoPreco += precoPagina.count;

                } while (ultimoRegistro_ProdutoPreco < precoPagina.total);
            }

            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region ProdutoGenero
            try
            {
                // Genres follow the same mapper-based pattern with their own repository and
                // offset.
                var ultimoRegistro_ProdutoGenero = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoPagina = clienteDados.ProdutoGenero(resposta.accessToken, ultimoRegistro_ProdutoGenero).Result;

                    foreach (var item in generoPagina.items)
                    {
                        Genero genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }
                    ultimoRegistro_ProdutoGenero += generoPagina.count;

                } while (ultimoRegistro_ProdutoGenero < generoPagina.total);
            }

            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region ProdutoCusto
            try
            {
                // Costs follow the same mapper-based pattern with their own repository and offset.
                var ultimoRegistro_ProdutoCusto = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoPagina = clienteDados.ProdutoCusto(resposta.accessToken, ultimoRegistro_ProdutoCusto).Result;

                    foreach (var item in custoPagina.items)
                    {
                        Custo custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        _custoRepositorio.Adicionar(custo);
                    }
                    ultimoRegistro_ProdutoCusto += custoPagina.count;

                } while (ultimoRegistro_ProdutoCusto < custoPagina.total);
            }

            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region ProdutoProduto
            try
            {
                // Each product combines hand-copied scalar fields with seven child lists. Each
                // list is guarded by a null check and attached before the single Adicionar call.
                var ultimoRegistro_ProdutoProduto = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoPagina = clienteDados.ProdutoProduto(resposta.accessToken, ultimoRegistro_ProdutoProduto).Result;

                    foreach (var item in produtoPagina.items)
                    {
                        // As with payments, a field on the response is only stored if it is copied
                        // below.
                        Produto produto = new Produto();
                        produto.assinante = assinante;
                        produto.idVarejoFacil = item.id;
                        produto.altura = item.altura;
                        produto.ativoNoEcommerce = item.ativoNoEcommerce;
                        produto.atualizaFamilia = item.atualizaFamilia;
                        produto.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        produto.cest = item.cest;
                        produto.codigoANP = item.codigoANP;
                        produto.codigoInterno = item.codigoInterno;
                        produto.comissaoCapitacao = item.comissaoCapitacao;
                        produto.comissaoProducao = item.comissaoProducao;
                        produto.comissaoVenda = item.comissaoVenda;
                        produto.compoeTotalDaNota = item.compoeTotalDaNota;
                        produto.composicao = item.composicao;
                        produto.comprimento = item.comprimento;
                        produto.controlaEstoque = item.controlaEstoque;
                        produto.controlaNumeroSerie = item.controlaNumeroSerie;
                        produto.controlaValidade = item.controlaValidade;
                        produto.custoMedio = item.custoMedio;
                        produto.dataAlteracao = item.dataAlteracao;
                        produto.dataInclusao = item.dataInclusao;
                        produto.dataSaida = item.dataSaida;
                        produto.descontoMaximo1 = item.descontoMaximo1;
                        produto.descontoMaximo2 = item.descontoMaximo2;
                        produto.descontoMaximo3 = item.descontoMaximo3;
                        produto.descricao = item.descricao;
                        produto.descricaoReduzida = item.descricaoReduzida;
                        produto.descricaoVariavel = item.descricaoVariavel;
                        produto.diasDeSeguranca = item.diasDeSeguranca;
                        produto.endereco = item.endereco;
                        produto.enviaBalanca = item.enviaBalanca;
                        produto.fatorBonificacao = item.fatorBonificacao;
                        produto.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        produto.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        produto.finalidadeProduto = item.finalidadeProduto;
                        produto.foraDeLinha = item.foraDeLinha;
                        produto.fornecedorId = item.fornecedorId;
                        produto.frenteLoja = item.frenteLoja;
                        produto.funcionarioId = item.funcionarioId;
                        produto.generoId = item.generoId;
                        produto.grupoId = item.grupoId;
                        produto.identificadorDeOrigem = item.identificadorDeOrigem;
                        produto.idExterno = item.idExterno;
                        produto.imagem = item.imagem;
                        produto.incentivoZonaFranca = item.incentivoZonaFranca;
                        produto.incidenciaIPI = item.incidenciaIPI;
                        produto.indiceAT = item.indiceAT;
                        produto.ipi = item.ipi;
                        produto.itensEmbalagem = item.itensEmbalagem;
                        produto.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        produto.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        produto.largura = item.largura;
                        produto.localDeImpressaoId = item.localDeImpressaoId;
                        produto.marcaId = item.marcaId;
                        produto.medidaReferencial = item.medidaReferencial;
                        produto.mix = item.mix;
                        produto.modelo = item.modelo;
                        produto.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        produto.naturezaId = item.naturezaId;
                        produto.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        produto.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        produto.pagaComissao = item.pagaComissao;
                        produto.percentualPerda = item.percentualPerda;
                        produto.permiteDesconto = item.permiteDesconto;
                        produto.pesoBruto = item.pesoBruto;
                        produto.pesoLiquido = item.pesoLiquido;
                        produto.pesoVariavel = item.pesoVariavel;
                        produto.precoVariavel = item.precoVariavel;
                        produto.producao = item.producao;
                        produto.produtoDestinoId = item.produtoDestinoId;
                        produto.qtdMaximaVenda = item.qtdMaximaVenda;
                        produto.quantidadeComposto = item.quantidadeComposto;
                        produto.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        produto.secaoId = item.secaoId;
                        produto.situacaoFiscalId = item.situacaoFiscalId;
                        produto.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        produto.subgrupoId = item.subgrupoId;
                        produto.tabelaA = item.tabelaA;
                        produto.textoDaReceita = item.textoDaReceita;
                        produto.tipoAgregacao = item.tipoAgregacao;
                        produto.tipoBonificacao = item.tipoBonificacao;
                        produto.tipoFatorKit = item.tipoFatorKit;
                        produto.tipoIPI = item.tipoIPI;
                        produto.tributacaoId = item.tributacaoId;
                        produto.unidadeDeCompra = item.unidadeDeCompra;
                        produto.unidadeDeReferencia = item.unidadeDeReferencia;
                        produto.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        produto.unidadeDeVenda = item.unidadeDeVenda;
                        produto.validade = item.validade;
                        produto.validadeMinima = item.validadeMinima;
                        produto.valorAgregacao = item.valorAgregacao;
                        produto.associacao = item.associacao;

                        if (item.aplicacoesIds != null)
                        {
                            // Each application id is wrapped in an AplicacoesIds child, and
                            // characteristic ids get the same treatment just below.
                            foreach (var aplicacaoId in item.aplicacoesIds)
                            {
                                AplicacoesIds aplicacao = new AplicacoesIds();
                                aplicacao.aplicacoesIds = aplicacaoId;
                                produto.AplicacoesIds.Add(aplicacao);
                            }
                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var caracteristicaId in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = caracteristicaId;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }
                        if (item.componentes != null)
                        {
                            foreach (var componenteResponse in item.componentes)
                            {
                                var componente = _mapper.Map<Componente>(componenteResponse);
                                // The remote component id is kept in ComponenteId, and id is set
                                // to null rather than 0. Federal tax items do the same further
                                // down.
                                componente.ComponenteId = componenteResponse.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }
                        }
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var regimeEstadualProdutoResponse in item.regimesDoProduto)
                            {
                                // Regimes, pautas and stock entries are mapped and attached as
                                // they are, with no id moved or reset.
                                var regimesDoProduto = _mapper.Map<RegimeEstadualProduto>(regimeEstadualProdutoResponse);
                                produto.RegimeEstadualProduto.Add(regimesDoProduto);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (var pautaDoProdutoResponse in item.pautasDoProduto)
                            {
                                var pautaDoProduto = _mapper.Map<PautaDoProduto>(pautaDoProdutoResponse);
                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var estoqueDoProdutoResponse in item.estoqueDoProduto)
                            {
                                var estoqueDoProduto = _mapper.Map<EstoqueDoProduto>(estoqueDoProdutoResponse);
                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var itemImpostoFederalResponse in item.itensImpostosFederais)
                            {
                                var impostosFederais = _mapper.Map<ItemImpostoFederal>(itemImpostoFederalResponse);
                                // The remote tax item id goes into ItemImpostoFederalId before id
                                // is cleared to null.
                                impostosFederais.ItemImpostoFederalId = itemImpostoFederalResponse.id;
                                impostosFederais.id = null;
                                produto.ItemImpostoFederal.Add(impostosFederais);
                            }
                        }
                        // The product is added once, carrying every child list built above.
                        _produtoRepositorio.Adicionar(produto);
                    }
                    ultimoRegistro_ProdutoProduto += produtoPagina.count;

                } while (ultimoRegistro_ProdutoProduto < produtoPagina.total);
            }

            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region ProdutoGrupo
            try
            {
                // This block holds three passes: sections, then groups per section, then subgroups
                // per group. All three share one try, so a failure in any pass skips the passes
                // after it and reports a single message. Only the section pass resumes from a
                // stored offset.
                var ultimoRegistro_ProdutoSecao = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoPagina = clienteDados.ProdutoSecao(resposta.accessToken, ultimoRegistro_ProdutoSecao).Result;

                    foreach (var item in secaoPagina.items)
                    {
                        Secao secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // Remote ids in this hierarchy are stored as text, and the group and
                        // subgroup requests later pass them back as strings.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        // A section is added only when ValidarId accepts its remote id for this
                        // subscriber.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }
                    ultimoRegistro_ProdutoSecao += secaoPagina.count;

                } while (ultimoRegistro_ProdutoSecao < secaoPagina.total);

                // Every stored section is loaded and then filtered in memory to this subscriber.
                // So sections stored in earlier runs are walked too, not just the ones added
                // above.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();

                foreach (var itemsecao in secoes)
                {
                    // Group paging restarts at 0 for every section, so each run re-reads every
                    // group and relies on ValidarId to skip stored ones. For example, 3 sections
                    // with 2 pages each make 6 group requests, each after its own login.
                    var ultimoRegistro_ProdutoGrupo = 0;
                    GrupoResponse grupoPagina = null;
                    do
                    {
                        resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The section's stored remote id, already text, tells the API which
                        // section's groups to return.
                        grupoPagina = clienteDados.Grupo(resposta.accessToken, itemsecao.idVarejoFacil, ultimoRegistro_ProdutoGrupo).Result;

                        foreach (var item in grupoPagina.items)
                        {
                            Grupo grupo = _mapper.Map<Grupo>(item);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(item.id);
                            // The check also receives the secaoId that came from the mapped group,
                            // besides the remote id and the subscriber.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }                     
                        }
                        ultimoRegistro_ProdutoGrupo += grupoPagina.count;

                    } while (ultimoRegistro_ProdutoGrupo < grupoPagina.total);
                }

                // As with sections, all stored groups are loaded and filtered in memory to this
                // subscriber before the subgroup pass.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();

                foreach (var itemgrupo in grupos)
                {
                    // Subgroup paging also restarts at 0 for each group.
                    var ultimoRegistro_ProdutoSubGrupo = 0;
                    SubGrupoResponse subGrupoPagina = null;
                    do
                    {
                        resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Each request names the group by its remote id and its section by secaoId
                        // converted to text.
                        subGrupoPagina = clienteDados.SubGrupo(resposta.accessToken, itemgrupo.idVarejoFacil, Convert.ToString(itemgrupo.secaoId), ultimoRegistro_ProdutoSubGrupo).Result;

                        foreach (var item in subGrupoPagina.items)
                        {
                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(item);
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(item.id);
                            // A subgroup is added only when ValidarId accepts its id, subscriber
                            // and secaoId.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }
                        ultimoRegistro_ProdutoSubGrupo += subGrupoPagina.count;

                    } while (ultimoRegistro_ProdutoSubGrupo < subGrupoPagina.total);
                }
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }
            #endregion

            #region VendaCuponFiscal
            try
            {
                // Sales resume from the sales repository's value for this subscriber.
                var ultimoRegistro_Venda = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPagina = null;
                do
                {
                    resposta = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Sales pass 250 as the extra argument, where payments pass 500.
                    vendaPagina = clienteDados.VendaCuponFiscal(resposta.accessToken, ultimoRegistro_Venda, 250).Result;

                    foreach (var item in vendaPagina.items)
                    {
                        Venda venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store CNPJ comes from stores stored in this subscriber's store
                        // section. If the lookup yields null, Convert.ToInt64 gives 0, and any
                        // exception from the lookup or the conversion ends the sales section.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's CNPJ is converted to a number for every sale. A
                        // conversion failure lands in the catch below like any other error in this
                        // section.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in item.itensVenda)
                            {
                                var itensVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                itensVenda.ItemVendaId = itemVendaResponse.id;
                                // Each sale item keeps its parent's remote id in
                                // idVarejoFacilVenda and its own remote id in ItemVendaId, and id
                                // is reset to 0.
                                itensVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itensVenda.id = 0;
                                venda.itensVenda.Add(itensVenda);
                            }
                        }
                        // The sale is added with its items attached. A sale whose item list is
                        // null is added with no items.
                        _vendaRepositorio.Adicionar(venda);
                    }
                    ultimoRegistro_Venda += vendaPagina.count;

                } while (ultimoRegistro_Venda < vendaPagina.total);
            }

            catch (Exception ex)
            {
                // The last section works like the others here: its message joins the list returned
                // below.
                erros.Add(ex.Message);
            }
            #endregion
            // Returns 200 when every section worked; otherwise 400 with the message of each
            // failure caught above.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
