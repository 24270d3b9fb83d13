/*
 * Imports one configured VarejoFacil instance's data into local repositories in one blocking GET
 * request. It first authenticates and resolves the subscriber (assinante). Every later section
 * then pages through one remote endpoint, starting at the offset that section's repository reports
 * for this subscriber, fetching a fresh token before each page and passing each mapped item to the
 * matching repository with the subscriber attached. Each section has its own try/catch, so a
 * failure ends only that section and adds its message to a list. The next section still runs. The
 * order matters: the sales section looks up a CNPJ through the store repository filled earlier,
 * and groups and subgroups are fetched for the sections and groups already stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
       
        /// <summary>
        /// Takes no parameters and waits on every remote call with .Result, so the request stays
        /// open until all sections finish. It answers 400 with a single message if the subscriber
        /// step fails, 400 with the collected list if any later section fails, and 200 with no body
        /// otherwise.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSHOPPING_BELA_VISTA")]
        public ActionResult APIVarejoFacilSHOPPING_BELA_VISTA()
        {
            // Both Refit clients use the same configured base address. Data calls go through the
            // second one, whose address is the configured string with "v1" appended by plain
            // concatenation, so the configured value must end where "v1" can follow directly, for
            // example with a trailing slash.
            var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_BELA_VISTA"]);
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_BELA_VISTA"] + "v1");
            // The same user and password read here are reused for every re-authentication below.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_BELA_VISTA"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_BELA_VISTA"];
            // ApiRoutes.auth returns an object whose accessToken is the value passed to each data
            // call; every paging loop below assigns auth again before using it.
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);



            // Stays null until the subscriber step below succeeds; that step returns from the
            // method on any exception, so every later section runs with the subscriber loaded
            // there.
            Assinante assinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            #region Assinante
            // This is the only step whose failure ends the request at once, because every later
            // section tags its rows with this subscriber and starts from an offset computed for
            // it.
            try
            {
                // The subscriber call takes no token, unlike every data call below; .Result
                // blocks, and a failed call surfaces here as an exception wrapped by the task.
                var assinanteResult = clienteDados.Assinante().Result;
                assinante = _mapper.Map<Assinante>(assinanteResult);
                // The remote id is copied into idVarejoFacil explicitly after mapping, the same
                // pattern most sections below use for their own entities.
                assinante.idVarejoFacil = assinanteResult.id;
                // Adicionar runs only when ValidarId returns true for this remote id and
                // subscriber.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // Reloads the subscriber by CNPJ whether it was just added or was already stored,
                // so later sections attach the repository's instance and not the freshly mapped
                // object.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);

            }
            catch (Exception e)
            {
                // Returns only the exception's message as the 400 body; none of the import
                // sections below run.
                return BadRequest(e.Message);
                ;
            }
            #endregion
            #region Devolucao
            try
            {
                // The paging pattern shared by every section: inicio starts at the repository's
                // PegarUltimoValor for this subscriber, so a later run resumes instead of
                // restarting. Each page reports count and total, inicio grows by count, and the
                // loop stops once inicio reaches total. Example: start 0, total 1200, pages of 500
                // gives requests at 0, 500 and 1000, then inicio becomes 1200 and the loop ends.
                // With total 0 the do-while still makes one request, adds 0 and stops.
                int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoResponse = null;
                do
                {
                    // A new token is requested before every page, so each request carries a
                    // freshly issued token; this costs one extra authentication call per page.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // This call passes only token and offset, so the page size is whatever the
                    // client interface or server applies by default.
                    devolucaoResponse = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, inicio).Result;
                    // If a page comes back with items set to null, the foreach throws, and the
                    // catch below ends this section.
                    foreach (itemDevolucao item in devolucaoResponse.items)
                    {
                        // The mapper fills the fields; id and subscriber are set by hand right
                        // after.
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);



                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // The loop relies on each page's count being positive until total is reached,
                    // since count is the only thing that moves inicio forward.
                    inicio = (inicio + devolucaoResponse.count);


                } while (inicio < devolucaoResponse.total);


            }
            catch (Exception e)
            {
                // Only the message is kept and the section stops at the failing page; items
                // already passed to Adicionar on earlier pages are not undone here, and the next
                // section still runs.
                erros.Add(e.Message);
                ;
            }


            #endregion
            #region FinanceiroCategoria

            try
            {
                // Same resume-and-page scheme as the section above, against the financial category
                // endpoint and its own repository offset.
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse financeiroCategoriaPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // No page size is passed, so the default applies.
                    financeiroCategoriaPagina = clienteDados.FinanceiroCategoria(auth.accessToken, inicio).Result;
                    foreach (itemFinanceiro item in financeiroCategoriaPagina.items)
                    {
                        // Mapped by the mapper, then the subscriber and the remote id are set by
                        // hand.
                        CategoriaFinanceira financeiroCategoria = _mapper.Map<CategoriaFinanceira>(item);
                        financeiroCategoria.assinante = assinante;
                        financeiroCategoria.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(financeiroCategoria);
                    }

                    // Advances by the number of items actually returned, not by a fixed page size.
                    inicio = (inicio + financeiroCategoriaPagina.count);


                } while (inicio < financeiroCategoriaPagina.total);
            }
            catch (Exception e)
            {
                // A failure here leaves categories partly imported and moves on to payments.
                erros.Add(e.Message);
                ;
            }
            #endregion
            #region PDVPagamento

            try
            {
                // Payments resume from the payment repository's own offset for this subscriber.
                int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pdvPagamento = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Asks for pages of 500 explicitly. Example: with a resume offset of 1000 and
                    // total 2300, requests go at 1000, 1500 and 2000, and the last page returns
                    // 300, which brings inicio to 2300.
                    pdvPagamento = clienteDados.PDVPagamento(auth.accessToken, inicio, 500).Result;

                    foreach (PagamentoItemResponse item in pdvPagamento.items)
                    {
                        // Payments are built field by field instead of through the mapper, so a
                        // new field in the response needs its own line here. The child collections
                        // get Add calls right after construction, so Pagamento must create them
                        // itself.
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
                        // Each returned coupon-return id is wrapped in its own DevolucaoPagamento
                        // row; a null list adds nothing.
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
                            foreach (var itemfinalizacao in item.finalizacoes)
                            {
                                // The remote id of each finalization is moved into
                                // FinalizacaoPagamentoId, and id is reset to 0 so the remote value
                                // is not used as this row's own id.
                                FinalizacaoPagamento finalizacao = _mapper.Map<FinalizacaoPagamento>(itemfinalizacao);
                                finalizacao.FinalizacaoPagamentoId = itemfinalizacao.id;
                                finalizacao.id = 0;
                                pagamento.finalizacoes.Add(finalizacao);
                            }
                        }
                        if (item.itensPagamento != null)
                        {
                            foreach (var itemItemPagamento in item.itensPagamento)
                            {
                                // Payment items are added as mapped, with no id reset, unlike the
                                // finalizations above.
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(itemItemPagamento);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
                        // The payment goes to the repository with its child collections already
                        // attached.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }

                    // A failure anywhere in this page, including in the nested loops, ends the
                    // payment section.
                    inicio = (inicio + pdvPagamento.count);

                } while (inicio < pdvPagamento.total);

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
                // Receipts resume from the receipt repository's offset; no page size is passed.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse pdvRecebimento = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    pdvRecebimento = clienteDados.PDVRecebimento(auth.accessToken, inicio).Result;

                    foreach (RecebimentoItem item in pdvRecebimento.items)
                    {
                        // Built by hand like payments; the receipt's child collections also get
                        // Add calls right after construction.
                        Recebimento recebimento = new Recebimento();
                        recebimento.assinante = assinante;

                        // RecebimentoId is cleared explicitly, and the remote id goes into
                        // idVarejoFacil.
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
                                // Same handling as payment finalizations: the remote id moves to
                                // FinalizacaoRecebimentoId and id becomes 0.
                                FinalizacaoRecebimento finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(itemfinalizacao);
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = itemfinalizacao.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemitemRecebimento in item.itensRecebimento)
                            {
                                // Receipt items, unlike payment items, also keep their remote id
                                // in ItemRecebimentoId and have id reset to 0.
                                ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(itemitemRecebimento);
                                itemRecebimento.ItemRecebimentoId = itemitemRecebimento.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }


                        }

                        // Each receipt goes to the repository as soon as its children are
                        // attached.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    inicio = (inicio + pdvRecebimento.count);

                } while (inicio < pdvRecebimento.total);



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
                // Coupon returns use their own repository offset and default page size.
                int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;


                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, inicio).Result;

                    foreach (var itemdevolucaoCupom in devolucaoCupomPagina.items)
                    {

                        // Mapped directly, then the remote id and subscriber are set by hand.
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(itemdevolucaoCupom);
                        devolucaoCupom.idVarejoFacil = itemdevolucaoCupom.id;
                        devolucaoCupom.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }

                    // Same termination rule: the loop ends once the accumulated count reaches the
                    // reported total.
                    inicio = (inicio + devolucaoCupomPagina.count);
                } while (inicio < devolucaoCupomPagina.total);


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
                // Stores resume from the store repository's offset; the sales section later reads
                // CNPJs through this same repository.
                int inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina = null;
                do
                {

                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    lojaPagina = clienteDados.Loja(auth.accessToken,inicio).Result;

                    foreach (ItemLoja item in lojaPagina.items)
                    {
                        // Stores are copied field by field; the response field atividadeEconomica
                        // lands in atividadeEconomicaEnum, and every other field keeps its name.
                        Loja lojaDoBancoDeDados = new Loja();

                        // Each local-place id becomes its own LocaisDaLojaId row; a null list adds
                        // none.
                        if (item.locaisDaLojaId != null)
                            foreach (var itemlocaisDaLojaId in item.locaisDaLojaId)
                            {
                                LocaisDaLojaId locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = itemlocaisDaLojaId;
                                lojaDoBancoDeDados.locaisDaLojaId.Add(locaisDaLojaId);
                            }

                        lojaDoBancoDeDados.assinante = assinante;
                        lojaDoBancoDeDados.idVarejoFacil = item.id;
                        lojaDoBancoDeDados.agenteValidacao = item.agenteValidacao;
                        lojaDoBancoDeDados.aliquotaTotal = item.aliquotaTotal;
                        lojaDoBancoDeDados.atividadeEconomicaEnum = item.atividadeEconomica;
                        lojaDoBancoDeDados.ativo = item.ativo;
                        lojaDoBancoDeDados.bairro = item.bairro;
                        lojaDoBancoDeDados.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        lojaDoBancoDeDados.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        lojaDoBancoDeDados.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        lojaDoBancoDeDados.cei = item.cei;
                        lojaDoBancoDeDados.cep = item.cep;
                        lojaDoBancoDeDados.chaveDoServer = item.chaveDoServer;
                        lojaDoBancoDeDados.codigoIbge = item.codigoIbge;
                        lojaDoBancoDeDados.codigoPais = item.codigoPais;
                        lojaDoBancoDeDados.codReceitaCOFINS = item.codReceitaCOFINS;
                        lojaDoBancoDeDados.codReceitaICMS = item.codReceitaICMS;
                        lojaDoBancoDeDados.codReceitaICMSST = item.codReceitaICMSST;
                        lojaDoBancoDeDados.codReceitaPIS = item.codReceitaPIS;
                        lojaDoBancoDeDados.codRecolherICMSST = item.codRecolherICMSST;
                        lojaDoBancoDeDados.cofins = item.cofins;
                        lojaDoBancoDeDados.complemento = item.complemento;
                        lojaDoBancoDeDados.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        lojaDoBancoDeDados.conciliadora = item.conciliadora;
                        lojaDoBancoDeDados.contaDeEmailId = item.contaDeEmailId;
                        lojaDoBancoDeDados.controlaCartao = item.controlaCartao;
                        lojaDoBancoDeDados.controlaValidade = item.controlaValidade;
                        lojaDoBancoDeDados.cpp = item.cpp;
                        lojaDoBancoDeDados.crt = item.crt;
                        lojaDoBancoDeDados.csll = item.csll;
                        lojaDoBancoDeDados.descricaoMunicipio = item.descricaoMunicipio;
                        lojaDoBancoDeDados.ecommerce = item.ecommerce;
                        lojaDoBancoDeDados.email = item.email;
                        lojaDoBancoDeDados.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        lojaDoBancoDeDados.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        lojaDoBancoDeDados.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        lojaDoBancoDeDados.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        lojaDoBancoDeDados.faixaFinal = item.faixaFinal;
                        lojaDoBancoDeDados.faixaInicial = item.faixaInicial;
                        lojaDoBancoDeDados.fantasia = item.fantasia;
                        lojaDoBancoDeDados.faturamedoInicial = item.faturamedoInicial;
                        lojaDoBancoDeDados.fax = item.fax;
                        lojaDoBancoDeDados.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        lojaDoBancoDeDados.holdingId = item.holdingId;
                        lojaDoBancoDeDados.homePage = item.homePage;
                        lojaDoBancoDeDados.icms = item.icms;
                        lojaDoBancoDeDados.idExterno = item.idExterno;
                        lojaDoBancoDeDados.inscricaoMunicipal = item.inscricaoMunicipal;
                        lojaDoBancoDeDados.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        lojaDoBancoDeDados.ip = item.ip;
                        lojaDoBancoDeDados.ipi = item.ipi;
                        lojaDoBancoDeDados.irpj = item.irpj;
                        lojaDoBancoDeDados.iss = item.iss;
                        lojaDoBancoDeDados.logradouro = item.logradouro;
                        lojaDoBancoDeDados.matriz = item.matriz;
                        lojaDoBancoDeDados.meses = item.meses;
                        lojaDoBancoDeDados.metroQuadrado = item.metroQuadrado;
                        lojaDoBancoDeDados.mix = item.mix;
                        lojaDoBancoDeDados.nome = item.nome;
                        lojaDoBancoDeDados.numero = item.numero;
                        lojaDoBancoDeDados.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        lojaDoBancoDeDados.numeroDoDocumento = item.numeroDoDocumento;
                        lojaDoBancoDeDados.orgaoExpedidor = item.orgaoExpedidor;
                        lojaDoBancoDeDados.perfilFiscal = item.perfilFiscal;
                        lojaDoBancoDeDados.pis = item.pis;
                        lojaDoBancoDeDados.pontoReferencia = item.pontoReferencia;
                        lojaDoBancoDeDados.porta = item.porta;
                        lojaDoBancoDeDados.precoAplicado = item.precoAplicado;
                        lojaDoBancoDeDados.ramoAtuacaoId = item.ramoAtuacaoId;
                        lojaDoBancoDeDados.redeSocial = item.redeSocial;
                        lojaDoBancoDeDados.regimeEstadual = item.regimeEstadual;
                        lojaDoBancoDeDados.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        lojaDoBancoDeDados.regimeFederal = item.regimeFederal;
                        lojaDoBancoDeDados.regimeMunicipal = item.regimeMunicipal;
                        lojaDoBancoDeDados.sigla = item.sigla;
                        lojaDoBancoDeDados.suframa = item.suframa;
                        lojaDoBancoDeDados.telefone1 = item.telefone1;
                        lojaDoBancoDeDados.telefone2 = item.telefone2;
                        lojaDoBancoDeDados.tipo = item.tipo;
                        lojaDoBancoDeDados.tipoContribuinte = item.tipoContribuinte;
                        lojaDoBancoDeDados.tokenBRWS = item.tokenBRWS;
                        lojaDoBancoDeDados.tokenNetpoints = item.tokenNetpoints;
                        lojaDoBancoDeDados.twitter = item.twitter;
                        lojaDoBancoDeDados.uf = item.uf;
                        lojaDoBancoDeDados.validarIcms = item.validarIcms;
                        lojaDoBancoDeDados.validarPisCofins = item.validarPisCofins;
                        lojaDoBancoDeDados.versaoDoPDV = item.versaoDoPDV;
                        lojaDoBancoDeDados.versaoDoServer = item.versaoDoServer;
                        lojaDoBancoDeDados.versaoNFe = item.versaoNFe;

                        // Only stores added here, or in an earlier run, can supply the CNPJ the
                        // sales section looks up.
                        _lojaRepositorio.Adicionar(lojaDoBancoDeDados);
                    }

                    inicio = (inicio + lojaPagina.count);
                } while (inicio < lojaPagina.total);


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
                // Prices use their own repository offset; a failure here does not stop the genre,
                // cost or product imports.
                int inicio = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPagina = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Default page size; each price is mapped and then tagged with subscriber and
                    // remote id.
                    precoPagina = clienteDados.ProdutoPreco(auth.accessToken, inicio).Result;
                    foreach (itemPreco item in precoPagina.items)
                    {
                        Preco precoDoBancoDeDados = _mapper.Map<Preco>(item);

                        precoDoBancoDeDados.assinante = assinante;
                        precoDoBancoDeDados.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(precoDoBancoDeDados);
                    }

                    inicio = (inicio + precoPagina.count);

                } while (inicio < precoPagina.total);


            }

            catch (Exception e)
            {
                erros.Add(e.Message);

            }


            #endregion
            #region ProdutoGenero

            try
            {

                // Genres follow the same resume-and-page scheme with their own repository.
                int inicio = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Each genre is added without the ValidarId gate the section and group imports
                    // use.
                    generoPagina = clienteDados.ProdutoGenero(auth.accessToken, inicio).Result;
                    foreach (itemGenero item in generoPagina.items)
                    {
                        Genero generoDoBancoDeDados = _mapper.Map<Genero>(item);
                        generoDoBancoDeDados.idVarejoFacil = item.id;
                        generoDoBancoDeDados.assinante = assinante;
                        _generoRepositorio.Adicionar(generoDoBancoDeDados);

                    }

                    inicio = (inicio + generoPagina.count);

                } while (inicio < generoPagina.total);

            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }
            #endregion
            #region ProdutoCusto


            try
            {
                // Costs resume from the cost repository's offset.
                int inicio = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Each cost item is mapped and added directly with the subscriber and remote
                    // id.
                    custoPagina = clienteDados.ProdutoCusto(auth.accessToken, inicio).Result;
                    foreach (itemCusto item in custoPagina.items)
                    {
                        Custo custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;
                        _custoRepositorio.Adicionar(custo);
                    }


                    inicio = (inicio + custoPagina.count);

                } while (inicio < custoPagina.total);


            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }

            #endregion
            #region Produto

            try
            {
                // Products resume from the product repository's offset and use the default page
                // size.
                int inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    produtoPagina = clienteDados.ProdutoProduto(auth.accessToken, inicio).Result;

                    foreach (itemProduto item in produtoPagina.items)
                    {
                        // Products are copied field by field; every collection filled below gets
                        // Add calls right after construction, so Produto must create them itself.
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


                        // Application ids and characteristic ids are plain values, each wrapped in
                        // its own row; null lists add nothing.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (var itemaplicacoesIds in item.aplicacoesIds)
                            {
                                AplicacoesIds aplicacoesIds = new AplicacoesIds();

                                aplicacoesIds.aplicacoesIds = itemaplicacoesIds;
                                produtoDoBancoDeDados.AplicacoesIds.Add(aplicacoesIds);
                            }

                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (var itemcaracteristicasIds in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = itemcaracteristicasIds;
                                produtoDoBancoDeDados.caracteristicasIds.Add(caracteristicasIds);
                            }

                        }

                        if (item.componentes != null)
                        {
                            foreach (var itemcomponente in item.componentes)
                            {
                                // Components keep their remote id in ComponenteId, and id is set
                                // to null so it is not reused as this row's own id.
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
                                // Regimes, pautas and stock entries are added exactly as mapped,
                                // with no id handling.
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
                                // Federal tax items get the same treatment as components: the
                                // remote id goes to ItemImpostoFederalId and id becomes null.
                                ItemImpostoFederal itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(itemitensImpostosFederais);

                                itemImpostoFederal.ItemImpostoFederalId = itemitensImpostosFederais.id;
                                itemImpostoFederal.id = null;
                                produtoDoBancoDeDados.ItemImpostoFederal.Add(itemImpostoFederal);
                            }

                        }

                        // The product and all its child rows go to the repository in one Adicionar
                        // call.
                        _produtoRepositorio.Adicionar(produtoDoBancoDeDados);
                    }

                    inicio = (inicio + produtoPagina.count);

                } while (inicio < produtoPagina.total);




            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }

            #endregion
            #region ProdutoSecao
            try
            {
                // Sections come first because the group and subgroup loops below read back what is
                // stored for this subscriber.
                int inicio = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    secaoPagina = clienteDados.ProdutoSecao(auth.accessToken, inicio).Result;
                    foreach (ItemSecao item in secaoPagina.items)
                    {
                        Secao secaoDoBancoDeDados = _mapper.Map<Secao>(item);

                        secaoDoBancoDeDados.assinante = assinante;
                        // The numeric remote id is stored as a string, and Adicionar runs only
                        // when ValidarId returns true for that string and the subscriber.
                        secaoDoBancoDeDados.idVarejoFacil = Convert.ToString(item.id);

                        if (_secaoRepositorio.ValidarId(secaoDoBancoDeDados.idVarejoFacil, secaoDoBancoDeDados.assinante))
                        {
                            _secaoRepositorio.Adicionar(secaoDoBancoDeDados);
                        }
                    }

                    inicio = (inicio + secaoPagina.count);

                } while (inicio < secaoPagina.total);

                // After paging, all sections are read back with ObterTodos and filtered in memory
                // to this subscriber, so sections stored in earlier runs are walked too.
                var listSecao = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();
                foreach (var secao in listSecao)
                {
                    // Group paging starts at 0 for every section and is not resumed from a
                    // repository offset, so each run requests every section's groups again; the
                    // ValidarId check decides which ones get added.
                    int inicioGrupo = 0;
                    GrupoResponse grupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Groups are requested per section using the section's string remote id.
                        grupoPagina = clienteDados.Grupo(auth.accessToken, secao.idVarejoFacil, inicioGrupo).Result;

                        foreach (ItemGrupo item in grupoPagina.items)
                        {
                            Grupo grupoDOBancoDeDados = _mapper.Map<Grupo>(item);

                            grupoDOBancoDeDados.assinante = assinante;
                            grupoDOBancoDeDados.idVarejoFacil = Convert.ToString(item.id);

                            // The group check also takes the secaoId the mapper filled from the
                            // response item.
                            if (_grupoRepositorio.ValidarId(grupoDOBancoDeDados.idVarejoFacil, grupoDOBancoDeDados.assinante, grupoDOBancoDeDados.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupoDOBancoDeDados);
                            }

                        }

                        inicioGrupo = (inicioGrupo + grupoPagina.count);

                    } while (inicioGrupo < grupoPagina.total);
                }

                // Subgroups are fetched for every stored group of this subscriber, again starting
                // at offset 0 each time.
                var ListaGrupo = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();
                foreach (var itemGrupo in ListaGrupo)
                {


                    int inicioSubGrupo = 0;
                    SubGrupoResponse subGrupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Each subgroup request passes the group's remote id and that group's
                        // secaoId converted to string.
                        subGrupoPagina = clienteDados.SubGrupo(auth.accessToken, itemGrupo.idVarejoFacil, Convert.ToString(itemGrupo.secaoId), inicioSubGrupo).Result;

                        foreach (ItemSubGrupo item in subGrupoPagina.items)
                        {
                            SubGrupo subGrupoDoBancoDeDados = _mapper.Map<SubGrupo>(item);

                            subGrupoDoBancoDeDados.assinante = assinante;
                            subGrupoDoBancoDeDados.idVarejoFacil = Convert.ToString(item.id);
                            // Adicionar runs only when ValidarId returns true for the subgroup's
                            // id, subscriber and secaoId.
                            if (_subGrupoRepositorio.ValidarId(subGrupoDoBancoDeDados.idVarejoFacil, subGrupoDoBancoDeDados.assinante, subGrupoDoBancoDeDados.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupoDoBancoDeDados);
                            }


                        }

                        inicioSubGrupo = (inicioSubGrupo + subGrupoPagina.count);

                    } while (inicioSubGrupo < subGrupoPagina.total);



                }

            }
            catch (Exception e)
            {
                // One catch covers sections, groups and subgroups, so a failure in any of them
                // skips whatever remains of all three.
                erros.Add(e.Message);

            }
            #endregion
            #region VendaCuponFiscal

            try
            {
                // Sales resume from the sales repository's offset and ask for pages of 250.
                // Example: offset 500 and total 900 gives requests at 500 and 750.
                int inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaCupomfiscal = null;
                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    vendaCupomfiscal = clienteDados.VendaCuponFiscal(auth.accessToken, inicio,250).Result;
                    foreach (VendaItem item in vendaCupomfiscal.items)
                    {
                        Venda vendaDoBanco = new Venda();
                        vendaDoBanco.assinante = assinante;
                        vendaDoBanco.idVarejoFacil = item.id;
                        vendaDoBanco.data = item.data;
                        vendaDoBanco.lojaId = item.lojaId;
                        // The store's CNPJ comes from the store repository by the sale's lojaId
                        // and subscriber, so it depends on the store import above. It must convert
                        // to a 64-bit integer; text that does not convert throws and ends the
                        // sales section.
                        vendaDoBanco.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId,assinante));
                        vendaDoBanco.valor = item.valor;
                        vendaDoBanco.acrescimo = item.acrescimo;
                        vendaDoBanco.desconto = item.desconto;
                        vendaDoBanco.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        vendaDoBanco.valorItensCancelados = item.valorItensCancelados;
                        vendaDoBanco.dataVenda = item.dataVenda;
                        vendaDoBanco.hora = item.hora;
                        vendaDoBanco.cancelada = item.cancelada;
                        // The subscriber's CNPJ is converted the same way for every sale, for
                        // example "12345678000190" becomes 12345678000190.
                        vendaDoBanco.assinanteCNPJ = (Convert.ToInt64(assinante.cnpj));
                        vendaDoBanco.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var itemitensVenda in item.itensVenda)
                            {
                           
                                    ItemVenda itemVenda = _mapper.Map<ItemVenda>(itemitensVenda);
                               
                               // Each sale item keeps its remote id in ItemVendaId and the parent
                               // sale's remote id in idVarejoFacilVenda, and id is reset to 0.
                               itemVenda.ItemVendaId = itemitensVenda.id;
                                itemVenda.idVarejoFacilVenda = vendaDoBanco.idVarejoFacil;
                                itemVenda.id = 0;
                                vendaDoBanco.itensVenda.Add(itemVenda);
                            }

                        }
                        // The sale goes to the repository with all its items attached.
                        _vendaRepositorio.Adicionar(vendaDoBanco);
                    }

                    inicio = (inicio + vendaCupomfiscal.count);

                } while (inicio < vendaCupomfiscal.total);



            }
            catch (Exception e)
            {
                erros.Add(e.Message);

            }


            #endregion

            // Any message collected from the sections turns the whole answer into a 400 listing
            // them, even though the other sections may have imported their data.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
      
    
    }
}
