/*
 * Pulls one client's records from a remote service into local repositories through a single GET
 * action on the partial controller. Configuration supplies a base address and credentials under
 * JOQUEI_CE keys, and from them the action builds two Refit clients: one for login and one for
 * data calls under a v1 path. The account record is stored first, and the variable holding it is
 * then attached to every record that later steps add. Most steps read a starting offset from their
 * repository; every paging loop logs in again before each page and stops once the offset reaches
 * the page's reported total. Some steps read what earlier ones stored: vendas look up store CNPJs
 * after the lojas step, and grupos and subgrupos are fetched for each stored seção and grupo.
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
        /// Runs every import for one client in a fixed order, one after another on the request
        /// thread. Each step sits in its own try block, so a step that throws ends only that step
        /// and the next one still runs. The endpoint answers 200 with an empty body when every
        /// step worked, else 400 with the messages of the steps that failed.
        /// </summary>
        [HttpGet("api/APIVarejoFacilJOQUEI_CE")]
        public ActionResult APIVarejoFacilJOQUEI_CE()
        {
            // The same configured address serves both clients. This one is used only for
            // ApiRoutes.auth, while clienteDados below makes every data call.
            IAPIVarejoFacil clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:JOQUEI_CE"]);
            // The suffix is joined as plain text with no separator added, so any slash before v1
            // has to be part of the configured value itself. Every data call then resolves against
            // that combined address.
            IAPIVarejoFacil clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:JOQUEI_CE"] + "v1");

            // The same user and password are sent on every login below, one login per requested
            // page, so they stay in these locals for the whole request.
            var usuario = _configuration["VarejoFacilUsuario:JOQUEI_CE"];
            var senha = _configuration["VarejoFacilSenha:JOQUEI_CE"];
            var auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);


            // Set by the account step below. If that step throws, the endpoint answers 400 and no
            // later step runs.
            Assinante novoAssinante = null;
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            // The account step comes first because every later step needs novoAssinante, both for
            // its starting offset and for the assinante field of each record it adds.
            try
            {
                // .Result blocks until the call completes. A failed call surfaces as an exception
                // that the catch below answers with 400.
                var assinanteResponse = clienteDados.Assinante().Result;
                // After mapping, the service's id is written into idVarejoFacil explicitly, and
                // ValidarId then checks that id against the mapped entity.
                novoAssinante = _mapper.Map<Assinante>(assinanteResponse);
                novoAssinante.idVarejoFacil = assinanteResponse.id;
                // Adicionar runs only when ValidarId returns true. When it returns false nothing
                // is added here, and the CNPJ lookup below still runs.
                if (_assinanteRepositorio.ValidarId(novoAssinante.idVarejoFacil, novoAssinante))
                {
                    _assinanteRepositorio.Adicionar(novoAssinante);
                }
                // The variable is reassigned from the repository in both cases. The Assinante
                // attached to records in later steps is therefore the one ObterPorCNPJ returns for
                // the mapped CNPJ, not the freshly mapped object.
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
                // The repository's value is the offset of the first request, and the loop moves it
                // by each page's count. For example, starting at 0 with a total of 1200 and pages
                // reporting counts of 500, 500 and 200, requests go out at 0, 500 and 1000, the
                // offset ends at 1200 and the loop stops.
                var index = _devolucaoRepositorio.PegarUltimoValor(novoAssinante);
                // The page is declared outside the do block so the while condition can read the
                // total from the last page fetched.
                DevolucaoResponse devolucaoPagina = null;
                // A do-while always sends one request, even when the starting offset already
                // equals the total. Starting at 1200 with a total of 1200, one page is fetched,
                // any items on it are added, and the check then ends the loop.
                do
                {
                     // A new login comes before each page, so every data call carries a token
                     // obtained just before it. The result replaces the auth shared by all steps.
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, index).Result;
                    // A page whose items is null makes this foreach throw, which ends the step
                    // through the catch below.
                    foreach (itemDevolucao item in devolucaoPagina.items)
                    {
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = novoAssinante;
                        // This step has no ValidarId check, so whether an item is added twice
                        // depends only on the offset the repository returned. Items added before
                        // an exception later in the loop are not undone by this method.
                        _devolucaoRepositorio.Adicionar(devolucao);
                    }
                    // The loop ends once the offset reaches total, and only count moves it
                    // forward. A count of 0 leaves the offset unchanged, so the next request asks
                    // for the same page.
                    index += devolucaoPagina.count;
                } while (index < devolucaoPagina.total);
            }
            catch (Exception e)
            {
                // Only e.Message is kept; the exception type and stack trace are dropped. Records
                // already passed to Adicionar before the failure stay as they are.
                erros.Add(e.Message);
            }
            try
            {
                // This uses the same offset-and-count paging as the step above, resumed from the
                // category repository's own value, so each resource keeps its own position
                // independent of the others.
                var index = _categoriaFinanceiraRepositorio.PegarUltimoValor(novoAssinante);
                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(auth.accessToken, index).Result;
                    foreach (itemFinanceiro item in categoriaFinanceiraPagina.items)
                    {
                        CategoriaFinanceira financeiro = _mapper.Map<CategoriaFinanceira>(item);
                        financeiro.assinante = novoAssinante;
                        financeiro.idVarejoFacil = item.id;
                        _categoriaFinanceiraRepositorio.Adicionar(financeiro);
                    }
                    index += categoriaFinanceiraPagina.count;
                } while (index < categoriaFinanceiraPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                // Payments resume from the payment repository's offset. Unlike the mapped steps,
                // the entity is filled field by field, so a field added to both types is stored
                // only once it is also copied below.
                var index = _pagamentoRepositorio.PegarUltimoValor(novoAssinante);
                PDVPagamentoResponse pagamentos = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     // This call takes a third argument, 500, that most other listings don't pass.
                     // The loop still advances by the count each page reports, not by that
                     // argument.
                     pagamentos = clienteDados.PDVPagamento(auth.accessToken, index, 500).Result;
                    foreach (PagamentoItemResponse item in pagamentos.items)
                    {
                        // Every scalar field comes one to one from the response item;
                        // idVarejoFacil takes item.id, and assinante is the only value set from
                        // outside the item.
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
                        // Each id in devolucoesDeCupomIds becomes its own DevolucaoPagamento row
                        // holding only IdDevolucao. When the list is null the payment is stored
                        // without such rows, and the null checks on finalizacoes and
                        // itensPagamento below work the same way.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = idDevolucao;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacaoResponse in item.finalizacoes)
                            {
                                // These are handled like the recebimento finalizações further
                                // down: the service id moves to FinalizacaoPagamentoId and id is
                                // reset to 0, so a mapped id does not end up as the local key.
                                FinalizacaoPagamento finalizacao = _mapper.Map<FinalizacaoPagamento>(finalizacaoResponse);
                                finalizacao.FinalizacaoPagamentoId = finalizacaoResponse.id;
                                finalizacao.id = 0;
                                pagamento.finalizacoes.Add(finalizacao);
                            }
                        }
                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Unlike finalizações, payment items are attached exactly as the
                                // mapper produced them; no id field is moved or cleared.
                                ItemPagamento itempagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                pagamento.itensPagamento.Add(itempagamento);
                            }
                        }
                        // Adicionar is called once per payment, with its nested lists already
                        // attached.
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
                // Receipts resume from the receipt repository's offset and, like payments, are
                // copied field by field. This call passes no third argument.
                var index = _recebimentoRepositorio.PegarUltimoValor(novoAssinante);
                PDVRecebimentoResponse recebimentos = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     recebimentos = clienteDados.PDVRecebimento(auth.accessToken, index).Result;
                    foreach (RecebimentoItem item in recebimentos.items)
                    {
                        Recebimento recebimento = new Recebimento();
                        recebimento.assinante = novoAssinante;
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
                                FinalizacaoRecebimento finalizacao = _mapper.Map<FinalizacaoRecebimento>(finalizacaoResponse);
                                // The service's id is copied into FinalizacaoRecebimentoId, and the local
                                // key is cleared to 0 so the database generates it.
                                finalizacao.FinalizacaoRecebimentoId = finalizacaoResponse.id;
                                finalizacao.id = 0;
                                recebimento.finalizacoes.Add(finalizacao);
                            }
                        }
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                ItemRecebimento itemrecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                // Receipt items get the same handling as the finalizações above:
                                // the service id goes to ItemRecebimentoId, and id is set to 0
                                // before the item is attached.
                                itemrecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemrecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemrecebimento);
                            }
                        }
                        // Adicionar receives the receipt with both nested lists. A null list on
                        // the response leaves the matching list untouched.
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
                // Coupon returns resume from their own repository's offset. They go through the
                // mapper like devoluções, with idVarejoFacil and assinante set after mapping.
                var index = _devolucaoCupomRepositorio.PegarUltimoValor(novoAssinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, index).Result;
                    foreach (itemDevolucaoCupom item in devolucaoCupomPagina.items)
                    {
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = novoAssinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }
                    index += devolucaoCupomPagina.count;
                } while (index < devolucaoCupomPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                // Stores resume from the store repository's offset. This step runs before the
                // vendas step, which asks _lojaRepositorio for a store's CNPJ by lojaId.
                var index = _lojaRepositorio.PegarUltimoValor(novoAssinante);
                LojaResponse lojaPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     lojaPagina = clienteDados.Loja(auth.accessToken, index).Result;
                    foreach (ItemLoja item in lojaPagina.items)
                    {

                        Loja loja = new Loja();
                        // This loop has a null check, like the nested lists in the other steps. If
                        // locaisDaLojaId is missing, the store is saved with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (int idLocal in item.locaisDaLojaId)
                            {
                                // Each location id becomes one LocaisDaLojaId row, with the id
                                // kept in idLoja.
                                LocaisDaLojaId locais = new LocaisDaLojaId();
                                locais.idLoja = idLocal;
                                loja.locaisDaLojaId.Add(locais);
                            }
                        // Every store field below is copied by hand from the response item,
                        // without the mapper, so a field is stored only if it appears in this
                        // list. Apart from idVarejoFacil, the only name that differs between the
                        // two sides is atividadeEconomica, stored in atividadeEconomicaEnum.
                        loja.assinante = novoAssinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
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
                        // There is no ValidarId check, so each item on each fetched page is passed
                        // to Adicionar.
                        _lojaRepositorio.Adicionar(loja);
                    }
                    index += lojaPagina.count;
                } while (index < lojaPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                // Prices, and the gêneros and custos below, use the shared pattern: an offset from
                // the matching repository, one login per page, the mapper plus idVarejoFacil and
                // assinante, and Adicionar for every item.
                var index = _precoRepositorio.PegarUltimoValor(novoAssinante);
                PrecoResponse precoPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     precoPagina = clienteDados.ProdutoPreco(auth.accessToken, index).Result;
                    foreach (itemPreco item in precoPagina.items)
                    {
                        Preco preco = _mapper.Map<Preco>(item);
                        preco.assinante = novoAssinante;
                        preco.idVarejoFacil = item.id;
                        _precoRepositorio.Adicionar(preco);
                    }
                    index += precoPagina.count;
                } while (index < precoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                // A failure here only records its message; the custos step and the ones after it
                // still run with the same novoAssinante.
                var index = _generoRepositorio.PegarUltimoValor(novoAssinante);
                GeneroResponse generoPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     generoPagina = clienteDados.ProdutoGenero(auth.accessToken, index).Result;
                    foreach (itemGenero item in generoPagina.items)
                    {
                        Genero genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = novoAssinante;
                        _generoRepositorio.Adicionar(genero);
                    }
                    index += generoPagina.count;
                } while (index < generoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                // Cost records resume from the cost repository's own offset, independent of where
                // the price step stopped.
                var index = _custoRepositorio.PegarUltimoValor(novoAssinante);
                CustoResponse custoPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     custoPagina = clienteDados.ProdutoCusto(auth.accessToken, index).Result;
                    foreach (itemCusto item in custoPagina.items)
                    {
                        Custo custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = novoAssinante;
                        _custoRepositorio.Adicionar(custo);
                    }
                    index += custoPagina.count;
                } while (index < custoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                // Products resume from the product repository's offset and are copied field by
                // field. Each nested list after the scalar fields is skipped when it is null on
                // the response.
                var index = _produtoRepositorio.PegarUltimoValor(novoAssinante);
                ProdutoResponse produtoPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     produtoPagina = clienteDados.ProdutoProduto(auth.accessToken, index).Result;
                    foreach (itemProduto item in produtoPagina.items)
                    {
                        Produto produto = new Produto();
                        produto.assinante = novoAssinante;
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
                        // aplicacoesIds and caracteristicasIds are lists of ints, and each value
                        // is wrapped in its own row object before it is attached to the product.
                        if (item.aplicacoesIds != null)
                        {
                            foreach (int aplicacaoId in item.aplicacoesIds)
                            {
                                AplicacoesIds aplicacoesIds = new AplicacoesIds();
                                aplicacoesIds.aplicacoesIds = aplicacaoId;
                                produto.AplicacoesIds.Add(aplicacoesIds);
                            }
                        }
                        if (item.caracteristicasIds != null)
                        {
                            foreach (int caracteristicaId in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = caracteristicaId;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }
                        // Components keep the service id in ComponenteId and clear id to null
                        // rather than 0, as the federal tax items do below; the payment, receipt
                        // and sale children use 0 instead.
                        if (item.componentes != null)
                        {
                            foreach (ComponenteProdutoResponse componenteResponse in item.componentes)
                            {
                                Componente componente = _mapper.Map<Componente>(componenteResponse);
                                componente.ComponenteId = componenteResponse.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }
                        }
                        if (item.regimesDoProduto != null)
                        {
                            foreach (RegimeEstadualProdutoResponse regime in item.regimesDoProduto)
                            {
                                // Regimes, pautas and estoque entries are attached exactly as
                                // mapped, with no id moved or cleared, unlike components and
                                // federal tax items.
                                RegimeEstadualProduto regimeEstadualProduto = _mapper.Map<RegimeEstadualProduto>(regime);
                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (PautaDoProdutoResponse pauta in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaproduto = _mapper.Map<PautaDoProduto>(pauta);
                                produto.PautaDoProduto.Add(pautaproduto);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (EstoqueDoProdutoResponse estoque in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto produtoestoque = _mapper.Map<EstoqueDoProduto>(estoque);
                                produto.EstoqueDoProduto.Add(produtoestoque);
                            }
                        }
                        if (item.itensImpostosFederais != null)
                        {
                            foreach (ItemImpostoFederalResponse imposto in item.itensImpostosFederais)
                            {
                                // The service id is kept in ItemImpostoFederalId and the local id
                                // is set to null, the same as for components.
                                ItemImpostoFederal impostofederal = _mapper.Map<ItemImpostoFederal>(imposto);
                                impostofederal.ItemImpostoFederalId = imposto.id;
                                impostofederal.id = null;
                                produto.ItemImpostoFederal.Add(impostofederal);
                            }
                        }
                        // One Adicionar call per product carries every nested list built above.
                        _produtoRepositorio.Adicionar(produto);
                    }
                    index += produtoPagina.count;
                } while (index < produtoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            try
            {
                // Only the seção listing resumes from a stored offset. The grupo and subgrupo
                // loops later in this step start at 0 on every run.
                var index = _secaoRepositorio.PegarUltimoValor(novoAssinante);
                SecaoResponse secaoPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     secaoPagina = clienteDados.ProdutoSecao(auth.accessToken, index).Result;
                    foreach (ItemSecao item in secaoPagina.items)
                    {
                        Secao secao = _mapper.Map<Secao>(item);
                        secao.assinante = novoAssinante;
                        // The numeric id from the service is stored as a string. ValidarId, the
                        // stored-seção loop and the grupo request all use this string form.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        // A seção is added only when ValidarId returns true for this id and
                        // account.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }
                    index += secaoPagina.count;
                } while (index < secaoPagina.total);

                // ObterTodos is waited on with .Result, and its whole result is filtered in memory
                // to this account. Seções stored by earlier runs are included as well as those
                // just added, and each one has its grupos fetched again.
                List<Secao> secoes = _secaoRepositorio.ObterTodos().Result.Where(secaoSalva => secaoSalva.assinante == novoAssinante).ToList();
                foreach (Secao secao in secoes)
                {
                    // Grupo paging starts at 0 for every seção. With three stored seções whose
                    // grupos each fit on one page, this loop makes three logins and three grupo
                    // requests per run.
                    int paginacao = 0;
                    GrupoResponse grupoPagina = null;
                    do
                    {
                         auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                         // The seção's stored idVarejoFacil string selects which grupos the
                         // service returns.
                         grupoPagina = clienteDados.Grupo(auth.accessToken, secao.idVarejoFacil, paginacao).Result;
                        foreach (ItemGrupo item in grupoPagina.items)
                        {
                            Grupo grupo = _mapper.Map<Grupo>(item);
                            grupo.assinante = novoAssinante;
                            grupo.idVarejoFacil = Convert.ToString(item.id);
                            // Because paging restarts at 0 on each run, grupos seen before come
                            // back again. ValidarId's answer for this id, account and secaoId
                            // decides whether Adicionar is called.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }
                        // The same count-and-total rule applies, but paginacao is local to this
                        // seção, so the next seção's listing starts again from 0.
                        paginacao += grupoPagina.count;
                    } while (paginacao < grupoPagina.total);
                }

                // Grupos are read back from the repository the same way after all seções are done,
                // so the subgrupo requests cover grupos added by this run and by earlier ones.
                List<Grupo> grupos = _grupoRepositorio.ObterTodos().Result.Where(grupoSalvo => grupoSalvo.assinante == novoAssinante).ToList();
                foreach (Grupo item in grupos)
                {
                    int paginacao = 0;
                    SubGrupoResponse subGrupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                         // The request takes the grupo's idVarejoFacil and its secaoId converted
                         // to a string; secaoId is the value the mapper set on the stored grupo.
                         subGrupoPagina = clienteDados.SubGrupo(auth.accessToken, item.idVarejoFacil,Convert.ToString(item.secaoId), paginacao).Result;

                        foreach (ItemSubGrupo subitem in subGrupoPagina.items)
                        {
                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(subitem);
                            subGrupo.assinante = novoAssinante;
                            subGrupo.idVarejoFacil = Convert.ToString(subitem.id);
                            // The same rule as for grupos applies: only subgrupos for which
                            // ValidarId returns true with this id, account and secaoId are added.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                        }
                        paginacao += subGrupoPagina.count;
                    } while (paginacao < subGrupoPagina.total);
                }



            }
            catch (Exception e)
            {
                // A failure anywhere in seções, grupos or subgrupos ends all three at once. For
                // example, an exception on the second seção's grupos skips the remaining seções
                // and every subgrupo request.
                erros.Add(e.Message);
            }
            try
            {
                // Sales run last and resume from the sales repository's offset.
                var index = _vendaRepositorio.PegarUltimoValor(novoAssinante);
                VendaResponse vendaPagina = null;
                do
                {
                     auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                     // The third argument here is 250. As with payments, the offset still advances
                     // by the count each page reports.
                     vendaPagina = clienteDados.VendaCuponFiscal(auth.accessToken, index,250).Result;
                    foreach (VendaItem item in vendaPagina.items)
                    {
                        Venda venda = new Venda();
                        venda.assinante = novoAssinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // There is one CNPJ lookup per sale, by lojaId and account.
                        // Convert.ToInt64 turns a null result into 0 and throws FormatException on
                        // text that is not a plain integer, such as a CNPJ written with dots or a
                        // slash; that exception ends the whole sales step.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, novoAssinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The account CNPJ goes through the same conversion for every sale, so a
                        // value that fails to parse stops the step at its first sale.
                        venda.assinanteCNPJ = Convert.ToInt64(novoAssinante.cnpj);
                        venda.assinante = novoAssinante;
                        if (item.itensVenda != null)
                        {
                            foreach (ItemVendaResponse itemVendaResponse in item.itensVenda)
                            {
                                // Each sale item keeps the service's id in ItemVendaId and the
                                // sale's service id in idVarejoFacilVenda. Its id is set to 0, as
                                // with the receipt and payment children.
                                ItemVenda itemvenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                itemvenda.ItemVendaId = itemVendaResponse.id;
                                itemvenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemvenda.id = 0;
                                venda.itensVenda.Add(itemvenda);
                            }
                        }

                        // Adicionar is called once per sale with its lines attached; a null
                        // itensVenda leaves the sale without lines.
                        _vendaRepositorio.Adicionar(venda);
                    }
                    index += vendaPagina.count;
                } while (index < vendaPagina.total);

            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            // erros holds messages in step order, so the first entry belongs to the earliest
            // failed step. A 400 here can still come after steps that added records.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }

    }
}
