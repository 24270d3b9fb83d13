/*
 * Copies one subscriber's records from a remote HTTP API into local repositories, using Refit
 * clients built from configuration. The subscriber row is resolved first, and that stored entity
 * is attached to each row saved afterwards. The sections run in a fixed sequence, so stores are
 * saved before sales look up a store CNPJ, and sections are saved before groups, which come before
 * subgroups. Most sections resume at the offset their repository returns, ask for pages until the
 * offset reaches the reported total, and fetch a new access token before each page. Records are
 * turned into entities either by the injected mapper or by copying fields one by one, and nested
 * child lists are rebuilt, some with their local keys cleared.
 */
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Refit;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Pulls every section for one subscriber in a fixed order and saves what it gets. Each
        /// section has its own try/catch, so a failure stops only that section and the run goes on
        /// to the next one. The endpoint returns 200 OK when no section fails, else 400 with the
        /// failures' messages.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSYREVEX_SHOPPING_PB")]
        public ActionResult APIVarejoFacilSYREVEX_SHOPPING_PB()
        {
            // The authentication client uses the configured base address. The data client uses the
            // same address with "v1" joined on by plain string concatenation, which adds no
            // separator. So the configured value must end exactly where "v1" should follow, for
            // example with a trailing slash.
            var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SYREVEX_SHOPPING_PB"]);
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SYREVEX_SHOPPING_PB"] + "v1");
            // The user name and password are read once here and reused for each token request in
            // the method.
            var usuario = _configuration["VarejoFacilUsuario:SYREVEX_SHOPPING_PB"];
            var senha = _configuration["VarejoFacilSenha:SYREVEX_SHOPPING_PB"];
            // This is the first token request, made before any data call. Each paged request below
            // calls ApiRoutes.auth again with the same credentials and passes that new
            // accessToken, so every page carries a token issued just before it.
            var responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
            // Set by the subscriber step. If that step fails, the endpoint answers 400 and no later
            // section runs.
            Assinante assinante = null;

            //Assinante
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // .Result blocks the request thread until the HTTP call finishes. Any failure
                // comes out as an AggregateException, and the catch below answers 400 with it.
                var assinanteResponse = clienteDados.Assinante().Result;
                // The response is mapped first, and then the remote id is copied into
                // idVarejoFacil explicitly. That explicit copy is the value ValidarId checks on
                // the next step.
                assinante = _mapper.Map<Assinante>(assinanteResponse);
                assinante.idVarejoFacil = assinanteResponse.id;

                // Adicionar runs only when ValidarId returns true for this remote id and entity.
                // Otherwise nothing is written, and the reload below picks up the row that is
                // already stored.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // The subscriber is reloaded by CNPJ, so assinante becomes the stored entity
                // rather than the freshly mapped copy. This holds whether that entity was just
                // added or saved by an earlier run. Every row saved by the later sections is
                // linked to this reloaded instance.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch(Exception e1)
            {
                // The exception's message is returned with a 400, and no later section runs.
                return BadRequest(e1.Message);
            }


            //Motivos dev
            try
            {
                // The return reasons resume at the offset that PegarUltimoValor gives for this
                // subscriber, instead of starting at 0. For example, if it returns 120 and the API
                // reports 250 in total, the first request starts at 120.
                var inicio_pag = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoPagina = null;
                // A do/while sends at least one request before the offset is checked against the
                // total. So even when the stored offset already equals the total, one page is
                // still requested.
                do
                {
                    // Here a new token is obtained for this page. The call sits inside the loop,
                    // so a run of many pages asks for as many tokens.
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(responseAuth.accessToken, inicio_pag).Result;
                    // Each record on the page is handed to Adicionar on its own, as soon as it is
                    // mapped. There is no batching across the page.
                    foreach (var item in devolucaoPagina.items)
                    {
                        var auxDevolucao = _mapper.Map<Devolucao>(item);
                        // The remote id and the subscriber are set after mapping, so these
                        // explicit values replace anything the mapper may have put in those two
                        // properties.
                        auxDevolucao.idVarejoFacil = item.id;
                        auxDevolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(auxDevolucao);
                    }
                    // The offset grows by the number of records the page actually returned, not by
                    // a fixed size. Tracing the example: 120 + 100 = 220, and 220 < 250 asks for
                    // another page; 220 + 30 = 250 ends the loop.
                    inicio_pag += devolucaoPagina.count;
                } while (inicio_pag < devolucaoPagina.total);
            }
            catch(Exception e1)
            {
                // The section stops at the failing page or item. Records already passed to
                // Adicionar are not undone by this method. The next section still runs with the
                // same assinante, and a later run resumes from whatever PegarUltimoValor then
                // reports.
                erros.Add(e1.Message);
            }


            //Categoria Financeiro
            try
            {
                // The financial categories use the same offset-resume scheme as the return
                // reasons.
                var inicio_pag = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                // The response variable is declared outside the loop because the while condition
                // reads its total after the body has run.
                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(responseAuth.accessToken, inicio_pag).Result;
                    foreach (var item in categoriaFinanceiraPagina.items)
                    {
                        var auxCategoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
                        // As with the return reasons, the subscriber and the remote id are set
                        // after mapping, so they take precedence over the mapper's output.
                        auxCategoriaFinanceira.assinante = assinante;
                        auxCategoriaFinanceira.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(auxCategoriaFinanceira);
                    }
                    // The offset advances by the count on the page, so a short final page ends the
                    // loop exactly at the total.
                    inicio_pag += categoriaFinanceiraPagina.count;
                } while (inicio_pag < categoriaFinanceiraPagina.total);
            }
            catch(Exception e1)
            {
                // Failures in the category fetch are recorded, and the payment section runs next
                // regardless.
                erros.Add(e1.Message);
            }
            

            //Pagamentos
            try
            {
                // The payments resume from their own repository's offset, which is independent of
                // the other sections' offsets.
                var inicio_pag = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // This call takes a third argument of 500, and the sales call takes 250. The
                    // other paged calls pass only the token and the offset. Because the offset
                    // grows by count, a page holding fewer records than that argument does not
                    // skip anything.
                    pagamentoPagina = clienteDados.PDVPagamento(responseAuth.accessToken,
                    inicio_pag, 500).Result;

                    foreach (var item in pagamentoPagina.items)
                    {
                        // Payments are built field by field, not through the mapper. A field added
                        // to the response is stored only if a line for it is added here.
                        var auxPagamento = new Pagamento();
                        auxPagamento.idVarejoFacil = item.id;
                        auxPagamento.assinante = assinante;
                        auxPagamento.autorizadorId = item.autorizadorId;
                        auxPagamento.codigoImpressora = item.codigoImpressora;
                        auxPagamento.contadorDocumento = item.contadorDocumento;
                        auxPagamento.coo = item.coo;
                        auxPagamento.data = item.data;
                        auxPagamento.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        auxPagamento.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        auxPagamento.funcionarioId = item.funcionarioId;
                        auxPagamento.hora = item.hora;
                        auxPagamento.idExterno = item.idExterno;
                        auxPagamento.lojaId = item.lojaId;
                        auxPagamento.numeroCaixa = item.numeroCaixa;
                        auxPagamento.numeroEquipamento = item.numeroEquipamento;
                        auxPagamento.sequencial = item.sequencial;
                        auxPagamento.sequencialOperador = item.sequencialOperador;
                        auxPagamento.serieEquipamento = item.serieEquipamento;
                        auxPagamento.valor = item.valor;

                        // Each child list is checked for null before use. A null list and an empty
                        // list both leave the payment with no children of that kind.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var subItem in item.devolucoesDeCupomIds)
                            {
                                // Each returned coupon-return id is wrapped in its own
                                // DevolucaoPagamento row. Repeated ids become separate rows.
                                var auxDevolucaoPagamento = new DevolucaoPagamento();
                                auxDevolucaoPagamento.IdDevolucao = subItem;

                                // The child collections of a new Pagamento are used at once
                                // without being created here. Pagamento must therefore create them
                                // when it is constructed.
                                auxPagamento.devolucoesDeCupomIds.Add(auxDevolucaoPagamento);
                            }
                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var subItem in item.finalizacoes)
                            {
                                var auxFinalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(subItem);
                                // The remote finalisation id is kept in FinalizacaoPagamentoId,
                                // and id is cleared to 0. This is the same scheme used for receipt
                                // finalisations further down.
                                auxFinalizacaoPagamento.FinalizacaoPagamentoId = subItem.id;
                                auxFinalizacaoPagamento.id = 0;
                                auxPagamento.finalizacoes.Add(auxFinalizacaoPagamento);
                            }
                        }
                        if (item.itensPagamento != null)
                        {
                            foreach (var subItem in item.itensPagamento)
                            {
                                // Payment items are added exactly as the mapper returns them. No
                                // remote id is copied and no key is reset here, unlike the
                                // finalisations above.
                                var auxItemPagamento = _mapper.Map<ItemPagamento>(subItem);
                                auxPagamento.itensPagamento.Add(auxItemPagamento);
                            }
                        }
                        // The payment goes to Adicionar with all its child collections already
                        // attached, so they are handed over together with their parent.
                        _pagamentoRepositorio.Adicionar(auxPagamento);
                    }
                    // The offset advances by this page's count, as in the other sections.
                    inicio_pag += pagamentoPagina.count;
                } while (inicio_pag < pagamentoPagina.total);
            }
            catch(Exception e1)
            {
                erros.Add(e1.Message);
            }
            

            //PDV Recebimento
            try
            {
                // Receipts resume from their repository's offset for this subscriber.
                var inicio_pag = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse recebimentoPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    recebimentoPagina = clienteDados.PDVRecebimento(responseAuth.accessToken, inicio_pag
                        ).Result;
                    foreach (var item in recebimentoPagina.items)
                    {
                        var auxRecebimento = new Recebimento();
                        auxRecebimento.assinante = assinante;
                        // RecebimentoId is cleared to null explicitly, while the remote id goes
                        // into idVarejoFacil on the next line.
                        auxRecebimento.RecebimentoId = null;
                        auxRecebimento.idVarejoFacil = item.id;
                        auxRecebimento.idExterno = item.idExterno;
                        auxRecebimento.sequencial = item.sequencial;
                        auxRecebimento.numeroCaixa = item.numeroCaixa;
                        auxRecebimento.data = item.data;
                        auxRecebimento.lojaId = item.lojaId;
                        auxRecebimento.dataHoraAberturaRecebimento = item.dataHoraAberturaRecebimento;
                        auxRecebimento.dataHoraFechamentoRecebimento = item.dataHoraFechamentoRecebimento;
                        auxRecebimento.funcionarioId = item.funcionarioId;
                        auxRecebimento.autorizadorId = item.autorizadorId;
                        auxRecebimento.codigoImpressora = item.codigoImpressora;
                        auxRecebimento.contadorDocumento = item.contadorDocumento;
                        auxRecebimento.coo = item.coo;
                        auxRecebimento.numeroEquipamento = item.numeroEquipamento;
                        auxRecebimento.sequencialOperador = item.sequencialOperador;
                        auxRecebimento.serieEquipamento = item.serieEquipamento;
                        auxRecebimento.valor = item.valor;
                        if (item.finalizacoes != null)
                        {
                            foreach (var subitem in item.finalizacoes)
                            {
                                var auxFinalizacao = _mapper.Map<FinalizacaoRecebimento>(subitem);
                                // The remote finalisation id goes into FinalizacaoRecebimentoId. The key is
                                // reset to 0, so the database generates it.
                                auxFinalizacao.FinalizacaoRecebimentoId = subitem.id;
                                auxFinalizacao.id = 0;
                                auxRecebimento.finalizacoes.Add(auxFinalizacao);
                            }
                        }
                        // Receipt items follow the same pattern as the finalisations: the remote
                        // id is moved into ItemRecebimentoId and the local key is cleared to 0.
                        if (item.itensRecebimento != null)
                        {
                            foreach (var subitem in item.itensRecebimento)
                            {
                                var auxItemRecebimento = _mapper.Map<ItemRecebimento>(subitem);
                                auxItemRecebimento.ItemRecebimentoId = subitem.id;
                                auxItemRecebimento.id = 0;
                                auxRecebimento.itensRecebimento.Add(auxItemRecebimento);
                            }
                        }
                        // The receipt is stored together with its finalisations and items.
                        _recebimentoRepositorio.Adicionar(auxRecebimento);

                    }
                    // The offset grows by the page count.
                    inicio_pag += recebimentoPagina.count;
                } while (inicio_pag < recebimentoPagina.total);
            }
            catch(Exception e1)
            {
                erros.Add(e1.Message);
            }


            //Devolução Cupom
            try
            {
                // Coupon returns resume from their own offset and are mapped entirely by the
                // mapper, apart from the id and the subscriber.
                var inicio_pag = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // A new token is obtained for each coupon-return page, and the same offset
                    // scheme applies.
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(responseAuth.accessToken, inicio_pag).Result;
                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        var auxDevolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        auxDevolucaoCupom.idVarejoFacil = item.id;
                        auxDevolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(auxDevolucaoCupom);
                    }
                    inicio_pag += devolucaoCupomPagina.count;
                } while (inicio_pag < devolucaoCupomPagina.total);
            }
            catch(Exception e)
            {
                // Failures are recorded under the exception variable e here, with no other
                // difference from the other catches.
                erros.Add(e.Message);
            }


            //Loja
            try
            {
                // Stores resume from their repository's offset. The sales section later reads the
                // stores saved here when it looks up each sale's store CNPJ.
                var inicio_pag = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    lojaPagina = clienteDados.Loja(responseAuth.accessToken,
                        inicio_pag).Result;
                    foreach (var item in lojaPagina.items)
                    {
                        // Stores are copied field by field. Any response field not listed below is
                        // not stored.
                        var auxLoja = new Loja();
                        // This list is checked for null, like the child lists elsewhere. A store
                        // without it is stored with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var subitem in item.locaisDaLojaId)
                            {
                                // Each location id returned for the store becomes a LocaisDaLojaId
                                // row, with the value held in idLoja.
                                var auxLocaisDaLoja = new LocaisDaLojaId();
                                auxLocaisDaLoja.idLoja = subitem;
                                auxLoja.locaisDaLojaId.Add(auxLocaisDaLoja);
                            }
                        auxLoja.assinante = assinante;
                        auxLoja.idVarejoFacil = item.id;
                        auxLoja.agenteValidacao = item.agenteValidacao;
                        auxLoja.aliquotaTotal = item.aliquotaTotal;
                        // The response's atividadeEconomica goes into atividadeEconomicaEnum. It
                        // is the only copied scalar field whose target name differs from its
                        // source.
                        auxLoja.atividadeEconomicaEnum = item.atividadeEconomica;
                        auxLoja.ativo = item.ativo;
                        auxLoja.bairro = item.bairro;
                        auxLoja.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        auxLoja.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;
                        auxLoja.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;
                        auxLoja.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;
                        auxLoja.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;
                        auxLoja.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;
                        auxLoja.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;
                        auxLoja.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        auxLoja.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;
                        auxLoja.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;
                        auxLoja.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;
                        auxLoja.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;
                        auxLoja.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;
                        auxLoja.cei = item.cei;
                        auxLoja.cep = item.cep;
                        auxLoja.chaveDoServer = item.chaveDoServer;
                        auxLoja.codigoIbge = item.codigoIbge;
                        auxLoja.codigoPais = item.codigoPais;
                        auxLoja.codReceitaCOFINS = item.codReceitaCOFINS;
                        auxLoja.codReceitaICMS = item.codReceitaICMS;
                        auxLoja.codReceitaICMSST = item.codReceitaICMSST;
                        auxLoja.codReceitaPIS = item.codReceitaPIS;
                        auxLoja.codRecolherICMSST = item.codRecolherICMSST;
                        auxLoja.cofins = item.cofins;
                        auxLoja.complemento = item.complemento;
                        auxLoja.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;
                        auxLoja.conciliadora = item.conciliadora;
                        auxLoja.contaDeEmailId = item.contaDeEmailId;
                        auxLoja.controlaCartao = item.controlaCartao;
                        auxLoja.controlaValidade = item.controlaValidade;
                        auxLoja.cpp = item.cpp;
                        auxLoja.crt = item.crt;
                        auxLoja.csll = item.csll;
                        auxLoja.descricaoMunicipio = item.descricaoMunicipio;
                        auxLoja.ecommerce = item.ecommerce;
                        auxLoja.email = item.email;
                        auxLoja.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;
                        auxLoja.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;
                        auxLoja.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;
                        auxLoja.especializacaoSimplesNacional = item.especializacaoSimplesNacional;
                        auxLoja.faixaFinal = item.faixaFinal;
                        auxLoja.faixaInicial = item.faixaInicial;
                        auxLoja.fantasia = item.fantasia;
                        auxLoja.faturamedoInicial = item.faturamedoInicial;
                        auxLoja.fax = item.fax;
                        auxLoja.hashMd5DoSysPDV = item.hashMd5DoSysPDV;
                        auxLoja.holdingId = item.holdingId;
                        auxLoja.homePage = item.homePage;
                        auxLoja.icms = item.icms;
                        auxLoja.idExterno = item.idExterno;
                        auxLoja.inscricaoMunicipal = item.inscricaoMunicipal;
                        auxLoja.integracaoRmsAtiva = item.integracaoRmsAtiva;
                        auxLoja.ip = item.ip;
                        auxLoja.ipi = item.ipi;
                        auxLoja.irpj = item.irpj;
                        auxLoja.iss = item.iss;
                        auxLoja.logradouro = item.logradouro;
                        auxLoja.matriz = item.matriz;
                        auxLoja.meses = item.meses;
                        auxLoja.metroQuadrado = item.metroQuadrado;
                        auxLoja.mix = item.mix;
                        auxLoja.nome = item.nome;
                        auxLoja.numero = item.numero;
                        auxLoja.numeroDeIdentificacao = item.numeroDeIdentificacao;
                        auxLoja.numeroDoDocumento = item.numeroDoDocumento;
                        auxLoja.orgaoExpedidor = item.orgaoExpedidor;
                        auxLoja.perfilFiscal = item.perfilFiscal;
                        auxLoja.pis = item.pis;
                        auxLoja.pontoReferencia = item.pontoReferencia;
                        auxLoja.porta = item.porta;
                        auxLoja.precoAplicado = item.precoAplicado;
                        auxLoja.ramoAtuacaoId = item.ramoAtuacaoId;
                        auxLoja.redeSocial = item.redeSocial;
                        auxLoja.regimeEstadual = item.regimeEstadual;
                        auxLoja.regimeEstadualTributarioId = item.regimeEstadualTributarioId;
                        auxLoja.regimeFederal = item.regimeFederal;
                        auxLoja.regimeMunicipal = item.regimeMunicipal;
                        auxLoja.sigla = item.sigla;
                        auxLoja.suframa = item.suframa;
                        auxLoja.telefone1 = item.telefone1;
                        auxLoja.telefone2 = item.telefone2;
                        auxLoja.tipo = item.tipo;
                        auxLoja.tipoContribuinte = item.tipoContribuinte;
                        auxLoja.tokenBRWS = item.tokenBRWS;
                        auxLoja.tokenNetpoints = item.tokenNetpoints;
                        auxLoja.twitter = item.twitter;
                        auxLoja.uf = item.uf;
                        auxLoja.validarIcms = item.validarIcms;
                        auxLoja.validarPisCofins = item.validarPisCofins;
                        auxLoja.versaoDoPDV = item.versaoDoPDV;
                        auxLoja.versaoDoServer = item.versaoDoServer;
                        auxLoja.versaoNFe = item.versaoNFe;
                        // Each store is stored as soon as it is built, so stores from earlier
                        // pages already exist when later pages are processed.
                        _lojaRepositorio.Adicionar(auxLoja);
                    }
                    // The offset advances by the page count.
                    inicio_pag += lojaPagina.count;
                } while (inicio_pag < lojaPagina.total);
            }
            catch(Exception e1)
            {
                // If the store section fails, the sales section still runs. Its CNPJ lookups then
                // see only the stores that were stored.
                erros.Add(e1.Message);
            }
            

            //Preco
            try
            {
                // Prices resume from their own offset, and each record is mapped whole before the
                // subscriber and remote id are set.
                var inicio_pag = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    precoPagina = clienteDados.ProdutoPreco(responseAuth.accessToken,
                        inicio_pag).Result;
                    foreach (var item in precoPagina.items)
                    {
                        var auxPreco = _mapper.Map<Preco>(item);
                        auxPreco.assinante = assinante;
                        auxPreco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(auxPreco);
                    }
                    // The loop ends once the offset reaches the reported price total.
                    inicio_pag += precoPagina.count;
                } while (inicio_pag < precoPagina.total);
            }
            catch(Exception e1)
            {
                erros.Add(e1.Message);
            }
            

            //Genero
            try
            {
                // Genres follow the same resume, map and store steps as prices.
                var inicio_pag = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    generoPagina = clienteDados.ProdutoGenero(responseAuth.accessToken,
                        inicio_pag).Result;
                    foreach (var item in generoPagina.items)
                    {
                        var auxGenero = _mapper.Map<Genero>(item);
                        auxGenero.idVarejoFacil = item.id;
                        auxGenero.assinante = assinante;
                        _generoRepositorio.Adicionar(auxGenero);
                    }
                    inicio_pag += generoPagina.count;
                } while (inicio_pag < generoPagina.total);
            }
            catch(Exception e1)
            {
                erros.Add(e1.Message);
            }

            //Custo
            try
            {
                // Costs follow the same resume, map and store steps as prices.
                var inicio_pag = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    custoPagina = clienteDados.ProdutoCusto(responseAuth.accessToken,
                        inicio_pag).Result;
                    foreach (var item in custoPagina.items)
                    {
                        var auxCusto = _mapper.Map<Custo>(item);
                        auxCusto.idVarejoFacil = item.id;
                        auxCusto.assinante = assinante;
                        _custoRepositorio.Adicionar(auxCusto);
                    }
                    inicio_pag += custoPagina.count;
                } while (inicio_pag < custoPagina.total);
            }
            catch(Exception e1)
            {
                erros.Add(e1.Message);
            }
            

            //Produto
            try
            {
                // Products resume from their own offset. Each product is built field by field, and
                // its nested lists are added after the scalar fields.
                var inicio_pag = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    produtoPagina = clienteDados.ProdutoProduto(responseAuth.accessToken,
                        inicio_pag).Result;
                    foreach (var item in produtoPagina.items)
                    {
                        // Scalar product fields are copied one by one. A field left off this list
                        // is not stored.
                        var auxProduto = new Produto();

                        auxProduto.assinante = assinante;
                        auxProduto.idVarejoFacil = item.id;
                        auxProduto.altura = item.altura;
                        auxProduto.ativoNoEcommerce = item.ativoNoEcommerce;
                        auxProduto.atualizaFamilia = item.atualizaFamilia;
                        auxProduto.baixaNaVendaComposto = item.baixaNaVendaComposto;
                        auxProduto.cest = item.cest;
                        auxProduto.codigoANP = item.codigoANP;
                        auxProduto.codigoInterno = item.codigoInterno;
                        auxProduto.comissaoCapitacao = item.comissaoCapitacao;
                        auxProduto.comissaoProducao = item.comissaoProducao;
                        auxProduto.comissaoVenda = item.comissaoVenda;
                        auxProduto.compoeTotalDaNota = item.compoeTotalDaNota;
                        auxProduto.composicao = item.composicao;
                        auxProduto.comprimento = item.comprimento;
                        auxProduto.controlaEstoque = item.controlaEstoque;
                        auxProduto.controlaNumeroSerie = item.controlaNumeroSerie;
                        auxProduto.controlaValidade = item.controlaValidade;
                        auxProduto.custoMedio = item.custoMedio;
                        auxProduto.dataAlteracao = item.dataAlteracao;
                        auxProduto.dataInclusao = item.dataInclusao;
                        auxProduto.dataSaida = item.dataSaida;
                        auxProduto.descontoMaximo1 = item.descontoMaximo1;
                        auxProduto.descontoMaximo2 = item.descontoMaximo2;
                        auxProduto.descontoMaximo3 = item.descontoMaximo3;
                        auxProduto.descricao = item.descricao;
                        auxProduto.descricaoReduzida = item.descricaoReduzida;
                        auxProduto.descricaoVariavel = item.descricaoVariavel;
                        auxProduto.diasDeSeguranca = item.diasDeSeguranca;
                        auxProduto.endereco = item.endereco;
                        auxProduto.enviaBalanca = item.enviaBalanca;
                        auxProduto.fatorBonificacao = item.fatorBonificacao;
                        auxProduto.fatorRendimentoCusto = item.fatorRendimentoCusto;
                        auxProduto.fatorRendimentoUnidade = item.fatorRendimentoUnidade;
                        auxProduto.finalidadeProduto = item.finalidadeProduto;
                        auxProduto.foraDeLinha = item.foraDeLinha;
                        auxProduto.fornecedorId = item.fornecedorId;
                        auxProduto.frenteLoja = item.frenteLoja;
                        auxProduto.funcionarioId = item.funcionarioId;
                        auxProduto.generoId = item.generoId;
                        auxProduto.grupoId = item.grupoId;
                        auxProduto.identificadorDeOrigem = item.identificadorDeOrigem;
                        auxProduto.idExterno = item.idExterno;
                        auxProduto.imagem = item.imagem;
                        auxProduto.incentivoZonaFranca = item.incentivoZonaFranca;
                        auxProduto.incidenciaIPI = item.incidenciaIPI;
                        auxProduto.indiceAT = item.indiceAT;
                        auxProduto.ipi = item.ipi;
                        auxProduto.itensEmbalagem = item.itensEmbalagem;
                        auxProduto.itensEmbalagemTransferencia = item.itensEmbalagemTransferencia;
                        auxProduto.itensEmbalagemVenda = item.itensEmbalagemVenda;
                        auxProduto.largura = item.largura;
                        auxProduto.localDeImpressaoId = item.localDeImpressaoId;
                        auxProduto.marcaId = item.marcaId;
                        auxProduto.medidaReferencial = item.medidaReferencial;
                        auxProduto.mix = item.mix;
                        auxProduto.modelo = item.modelo;
                        auxProduto.naturezaDeImpostoFederalId = item.naturezaDeImpostoFederalId;
                        auxProduto.naturezaId = item.naturezaId;
                        auxProduto.nomeclaturaMercosulExcecaoId = item.nomeclaturaMercosulExcecaoId;
                        auxProduto.nomeclaturaMercosulId = item.nomeclaturaMercosulId;
                        auxProduto.pagaComissao = item.pagaComissao;
                        auxProduto.percentualPerda = item.percentualPerda;
                        auxProduto.permiteDesconto = item.permiteDesconto;
                        auxProduto.pesoBruto = item.pesoBruto;
                        auxProduto.pesoLiquido = item.pesoLiquido;
                        auxProduto.pesoVariavel = item.pesoVariavel;
                        auxProduto.precoVariavel = item.precoVariavel;
                        auxProduto.producao = item.producao;
                        auxProduto.produtoDestinoId = item.produtoDestinoId;
                        auxProduto.qtdMaximaVenda = item.qtdMaximaVenda;
                        auxProduto.quantidadeComposto = item.quantidadeComposto;
                        auxProduto.quantidadeEtiqueta = item.quantidadeEtiqueta;
                        auxProduto.secaoId = item.secaoId;
                        auxProduto.situacaoFiscalId = item.situacaoFiscalId;
                        auxProduto.situacaoFiscalSaidaId = item.situacaoFiscalSaidaId;
                        auxProduto.subgrupoId = item.subgrupoId;
                        auxProduto.tabelaA = item.tabelaA;
                        auxProduto.textoDaReceita = item.textoDaReceita;
                        auxProduto.tipoAgregacao = item.tipoAgregacao;
                        auxProduto.tipoBonificacao = item.tipoBonificacao;
                        auxProduto.tipoFatorKit = item.tipoFatorKit;
                        auxProduto.tipoIPI = item.tipoIPI;
                        auxProduto.tributacaoId = item.tributacaoId;
                        auxProduto.unidadeDeCompra = item.unidadeDeCompra;
                        auxProduto.unidadeDeReferencia = item.unidadeDeReferencia;
                        auxProduto.unidadeDeTransferencia = item.unidadeDeTransferencia;
                        auxProduto.unidadeDeVenda = item.unidadeDeVenda;
                        auxProduto.validade = item.validade;
                        auxProduto.validadeMinima = item.validadeMinima;
                        auxProduto.valorAgregacao = item.valorAgregacao;
                        auxProduto.associacao = item.associacao;

                        // The application ids and characteristic ids are each wrapped in one row
                        // per value, in the order the API returns them.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (int subitem in item.aplicacoesIds)
                            {
                                var auxProdutoAplicacaoIds = new AplicacoesIds();
                                auxProdutoAplicacaoIds.aplicacoesIds = subitem;
                                auxProduto.AplicacoesIds.Add(auxProdutoAplicacaoIds);
                            }
                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (int subitem in item.caracteristicasIds)
                            {
                                var auxProdutoCaracteristicaIds = new CaracteristicasIds();
                                auxProdutoCaracteristicaIds.caracteristicasIds = subitem;
                                auxProduto.caracteristicasIds.Add(auxProdutoCaracteristicaIds);
                            }
                        }
                        if (item.componentes != null)
                        {
                            foreach (var subitem in item.componentes)
                            {
                                // Each component keeps its remote id in ComponenteId, and id is
                                // set to null so the mapped value does not become the local key.
                                // This assignment needs a nullable key on Componente.
                                var auxProdutoComponente = _mapper.Map<Componente>(subitem);
                                auxProdutoComponente.ComponenteId = subitem.id;
                                auxProdutoComponente.id = null;
                                auxProduto.Componentes.Add(auxProdutoComponente);
                            }
                        }
                        if (item.regimesDoProduto != null)
                        {
                            foreach (var subitem in item.regimesDoProduto)
                            {
                                // State regimes, price lists and stock entries are added as the
                                // mapper returns them, with no id moved or reset here.
                                var auxProdutoRegimeEstadual = _mapper.Map<RegimeEstadualProduto>(subitem);
                                auxProduto.RegimeEstadualProduto.Add(auxProdutoRegimeEstadual);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (var subitem in item.pautasDoProduto)
                            {
                                var auxProdutoPauta = _mapper.Map<PautaDoProduto>(subitem);
                                auxProduto.PautaDoProduto.Add(auxProdutoPauta);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (var subitem in item.estoqueDoProduto)
                            {
                                var auxProdutoEstoque = _mapper.Map<EstoqueDoProduto>(subitem);
                                auxProduto.EstoqueDoProduto.Add(auxProdutoEstoque);
                            }
                        }
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (var subitem in item.itensImpostosFederais)
                            {
                                var auxProdutoImpostoFederal = _mapper.Map<ItemImpostoFederal>(subitem);
                                // Federal tax items keep their remote id in ItemImpostoFederalId,
                                // and id is set to null, the same way as components.
                                auxProdutoImpostoFederal.ItemImpostoFederalId = subitem.id;
                                auxProdutoImpostoFederal.id = null;
                                auxProduto.ItemImpostoFederal.Add(auxProdutoImpostoFederal);
                            }
                        }
                        // The product is stored with all of its child collections attached.
                        _produtoRepositorio.Adicionar(auxProduto);
                    }
                    // The offset grows by the page count.
                    inicio_pag += produtoPagina.count;
                } while (inicio_pag < produtoPagina.total);
            }
            catch(Exception e1)
            {
                erros.Add(e1.Message);
            }
            

            //Secao Grupo Subgrupo
            try
            {
                // Sections resume from their own offset. The groups and subgroups below share this
                // try block, so a failure in any of the three ends all of them.
                var inicio_pag = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    secaoPagina = clienteDados.ProdutoSecao(responseAuth.accessToken,
                        inicio_pag).Result;
                    foreach (var item in secaoPagina.items)
                    {
                        var auxSecao = _mapper.Map<Secao>(item);
                        auxSecao.assinante = assinante;
                        // For sections, groups and subgroups the remote id is stored as text
                        // through Convert.ToString. For example, id 15 becomes "15".
                        auxSecao.idVarejoFacil = Convert.ToString(item.id);
                        // Unlike most sections in this method, which add every record, sections
                        // are added only when ValidarId returns true for the remote id and the
                        // subscriber.
                        if (_secaoRepositorio.ValidarId(auxSecao.idVarejoFacil, auxSecao.assinante))
                        {
                            _secaoRepositorio.Adicionar(auxSecao);
                        }
                    }
                    inicio_pag += secaoPagina.count;
                } while (inicio_pag < secaoPagina.total);
                // When paging is done, ObterTodos loads the sections and keeps those belonging to
                // this subscriber. Groups are then requested for each of those sections, including
                // ones that earlier runs saved.
                var listSecao = _secaoRepositorio.ObterTodos().Result
                    .Where(secao => secao.assinante == assinante)
                    .ToList();
                foreach (var secao in listSecao)
                {
                    // Group paging starts at 0 for each section, with no stored offset. So each
                    // run requests every group of every listed section, and ValidarId decides
                    // which ones are added.
                    int inicio_pag_grupo = 0;
                    GrupoResponse grupoPagina = null;

                    do
                    {
                        responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The section's stored remote id, a string, tells the API which section's
                        // groups to return.
                        grupoPagina = clienteDados.Grupo(responseAuth.accessToken,
                            secao.idVarejoFacil, inicio_pag_grupo).Result;
                        foreach (var item in grupoPagina.items)
                        {
                            var auxGrupo = _mapper.Map<Grupo>(item);
                            auxGrupo.assinante = assinante;
                            auxGrupo.idVarejoFacil = Convert.ToString(item.id);
                            // A group is checked by its remote id, its subscriber and the secaoId
                            // the mapper set, and it is added only when ValidarId returns true.
                            if (_grupoRepositorio.ValidarId(auxGrupo.idVarejoFacil, auxGrupo.assinante, auxGrupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(auxGrupo);
                            }
                        }
                        inicio_pag_grupo += grupoPagina.count;
                    } while (inicio_pag_grupo < grupoPagina.total);
                }

                // The groups are loaded back the same way as the sections, so subgroups are
                // requested for each stored group of this subscriber, including ones from earlier
                // runs.
                var listGrupo = _grupoRepositorio.ObterTodos().Result
                    .Where(grupo => grupo.assinante == assinante)
                    .ToList();

                foreach (var grupo in listGrupo)
                {
                    // Subgroup paging also starts at 0 for each group. With 4 sections and 12
                    // groups, each answered in one page, that comes to 4 group requests and 12
                    // subgroup requests, each preceded by its own token request.
                    int inicio_pag_subgrupo = 0;
                    SubGrupoResponse subGrupoPagina = null;

                    do
                    {
                        responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The group's numeric secaoId is converted to text for the call; for
                        // example, 7 becomes "7". It is sent together with the group's remote id.
                        subGrupoPagina = clienteDados.SubGrupo(responseAuth.accessToken,
                            grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicio_pag_subgrupo).Result;
                        foreach (var item in subGrupoPagina.items)
                        {
                            var auxSubGrupo = _mapper.Map<SubGrupo>(item);
                            auxSubGrupo.assinante = assinante;
                            auxSubGrupo.idVarejoFacil = Convert.ToString(item.id);
                            // A subgroup is added only when ValidarId returns true for its remote
                            // id, its subscriber and its secaoId.
                            if (_subGrupoRepositorio.ValidarId(auxSubGrupo.idVarejoFacil, auxSubGrupo.assinante, auxSubGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(auxSubGrupo);
                            }
                        }
                        inicio_pag_subgrupo += subGrupoPagina.count;
                    } while (inicio_pag_subgrupo < subGrupoPagina.total);
                }

            }
            catch (Exception e1)
            {
                // The message recorded here can come from the sections, the groups or the
                // subgroups, and it does not say which of them failed.
                erros.Add(e1.Message);
            }
            

            //Venda
            try
            {
                // Sales resume from their own offset and run after the store section, so the CNPJ
                // lookup below can find stores that this same run just added.
                var inicio_pag = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaPagina = null;
                do
                {
                    responseAuth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The third argument here is 250, compared with 500 for payments.
                    vendaPagina = clienteDados.VendaCuponFiscal(responseAuth.accessToken,
                        inicio_pag, 250).Result;
                    foreach (var item in vendaPagina.items)
                    {
                        // Each sale is built field by field, with two extra CNPJ fields that the
                        // API record does not carry.
                        var auxVenda = new Venda();
                        auxVenda.assinante = assinante;
                        auxVenda.idVarejoFacil = item.id;
                        auxVenda.data = item.data;
                        auxVenda.lojaId = item.lojaId;
                        // The store's CNPJ is read from the stores saved for this subscriber and
                        // passed through Convert.ToInt64. A null result gives 0. Text that is not
                        // a plain integer throws FormatException, which ends the sales section at
                        // this item.
                        auxVenda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        auxVenda.valor = item.valor;
                        auxVenda.acrescimo = item.acrescimo;
                        auxVenda.desconto = item.desconto;
                        auxVenda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        auxVenda.valorItensCancelados = item.valorItensCancelados;
                        auxVenda.dataVenda = item.dataVenda;
                        auxVenda.hora = item.hora;
                        auxVenda.cancelada = item.cancelada;
                        // The subscriber's cnpj goes through the same conversion: null gives 0,
                        // and a value that is not a plain integer throws and ends the section.
                        auxVenda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        auxVenda.assinante = assinante;

                        if (item.itensVenda != null)
                        {
                            foreach (var subitem in item.itensVenda)
                            {
                                var auxItemVenda = _mapper.Map<ItemVenda>(subitem);
                                auxItemVenda.ItemVendaId = subitem.id;
                                // Each sale item keeps its own remote id in ItemVendaId and the
                                // parent sale's remote id in idVarejoFacilVenda, and id is cleared
                                // to 0.
                                auxItemVenda.idVarejoFacilVenda = auxVenda.idVarejoFacil;
                                auxItemVenda.id = 0;
                                auxVenda.itensVenda.Add(auxItemVenda);
                            }
                        }

                        // The sale is stored with its items attached.
                        _vendaRepositorio.Adicionar(auxVenda);
                    }
                    // The offset grows by the page count, and the loop ends once it reaches the
                    // reported sales total.
                    inicio_pag += vendaPagina.count;
                } while (inicio_pag < vendaPagina.total);
            }
            catch(Exception e1)
            {
                // This is the last section, so the list holds every failure from the return
                // reasons onward when the response is built.
                erros.Add(e1.Message);
            }

            // The response is 200 OK only when every section worked; otherwise 400 with the
            // messages of the sections that failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
