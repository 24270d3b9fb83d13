/*
 * Copies data from a remote REST API, reached through Refit clients, into local repositories for
 * one configured source, EXTRA_PARALELA. The GET action first reads the account (Assinante),
 * stores it when ValidarId returns true, and reloads it by CNPJ. It then runs a fixed chain of
 * paged imports: Devolucao, CategoriaFinanceira, Pagamento, Recebimento, DevolucaoCupom, Loja,
 * Preco, Genero, Custo, Produto, then Secao with its Grupo and SubGrupo, and last Venda. Each
 * paged import starts from an offset its repository returns, fetches a new token before every page
 * and adds every mapped item. If the account step fails, the request ends at once; if a later step
 * fails, its message is collected, the remaining steps still run, and the messages come back at
 * the end.
 */
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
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
        /// GET endpoint that runs the whole import inside one request. Every remote call blocks on
        /// .Result, so the response is sent only after all steps finish. It answers BadRequest with
        /// one message if the account step fails, BadRequest with the collected messages if any
        /// later step fails, and Ok with no body otherwise.
        /// </summary>
        [HttpGet("api/APIVarejoFacilEXTRA_PARALELA")]
        public ActionResult APIVarejoFacilEXTRA_PARALELA()
        {

            // Authentication goes to the configured base address itself. Data requests use the
            // same string with "v1" appended directly, with no separator added, so the configured
            // value decides where that path segment lands.
            IAPIVarejoFacil clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:EXTRA_PARALELA"]);
            IAPIVarejoFacil clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:EXTRA_PARALELA"] + "v1");


            // The credentials are kept in locals because each paged step calls ApiRoutes.auth with
            // them again before every page request.
            var usuario = _configuration["VarejoFacilUsuario:EXTRA_PARALELA"];
            var senha = _configuration["VarejoFacilSenha:EXTRA_PARALELA"];
            // This first token is replaced before any page request reads it. The Assinante request
            // below takes no token argument.
            AuthResponse auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            // Stays null until the account step succeeds. Every later step links its records to it
            // and passes it to the repositories, which is why a failure in the account step
            // returns at once instead of being collected.
            Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // .Result blocks on the Refit task. A failed request surfaces as an
                // AggregateException, and its Message is what reaches BadRequest here or erros in
                // the steps below.
                AssinanteResponse assinanteResponse = clienteDados.Assinante().Result;
                assinante = _mapper.Map<Assinante>(assinanteResponse);
                // The remote id is copied onto idVarejoFacil by hand after mapping, because
                // ValidarId on the next line is given that value.
                assinante.idVarejoFacil = assinanteResponse.id;
                // Adicionar runs only when ValidarId returns true for this remote id and account.
                // Otherwise nothing is added, and the lookup below still finds the stored record.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }

                // Replaces the mapped object with the repository's record for the same CNPJ. Every
                // entity added in the steps below is linked to that returned instance, not to the
                // copy built from the response.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception e)
            {
                // Ends the action before any paged step runs, because none of them can proceed
                // without a loaded assinante.
                return BadRequest(e.Message);
            }

            /////DEVOLUÇÕES

            try
            {
                // Paging rule shared by every step below. Start at the offset PegarUltimoValor
                // returns for this assinante, fetch a page, add its items, advance by the page's
                // count, and repeat while the offset is below total. Example: start 200, total
                // 350, pages of 100 then 50 items give requests at 200 and 300; inicio then
                // becomes 350 and the loop stops. Because this is a do-while, one request is
                // always sent, even when the start already equals total.
                int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoPagina = null;

                do
                {
                    // A fresh token is requested before every page, so each page call carries a
                    // token obtained just before it. An authentication failure throws here and
                    // ends this step like any other error.
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    devolucaoPagina = clienteDados.FinanceiroMotivoDevolucao(auth.accessToken, inicio).Result;
                    // Every item on the page is added without a duplicate check in this step.
                    // Which rows get fetched again depends only on the starting offset.
                    foreach (var item in devolucaoPagina.items)
                    {
                        // The mapper fills the scalar fields. The remote id and the owning account
                        // are then set by hand, because neither is taken from the mapping.
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;

                        _devolucaoRepositorio.Adicionar(devolucao);
                    }

                    // Advances by the number of items the page reports, not by a fixed page size,
                    // so the next request starts right after the last item received.
                    inicio = inicio + devolucaoPagina.count;

                } while (inicio < devolucaoPagina.total);
            }
            catch (Exception ex)
            {
                // Only the message is kept. Items from pages added before the failure stay added,
                // the step stops at the failing page, and the next section still runs.
                erros.Add(ex.Message);
            }



            //CATEGORIA FINANCEIRO
            try
            {
                // Same resume-and-page loop as the Devolucao step. It is driven by this
                // repository's own offset, so each resource resumes independently of the others.
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse financeiroCategoria = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The token goes in as the first argument and the offset as the second. No
                    // page size is passed for this resource.
                    financeiroCategoria = clienteDados.FinanceiroCategoria(auth.accessToken, inicio).Result;
                    foreach (var itemfin in financeiroCategoria.items)
                    {
                        CategoriaFinanceira categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(itemfin);
                        categoriaFinanceira.assinante = assinante;
                        categoriaFinanceira.idVarejoFacil = itemfin.id;
                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    inicio = inicio + financeiroCategoria.count;

                } while (inicio < financeiroCategoria.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }




            //PDV PAGAMENTO
            try
            {
                // Payments resume from their own repository offset. Unlike most steps, this one
                // passes an explicit page size of 500 to the request.
                int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pdvPagamento = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Third argument is the page size. The loop still advances by the count the
                    // page returns, not by 500.
                    pdvPagamento = clienteDados.PDVPagamento(auth.accessToken, inicio, 500).Result;
                    foreach (var pdvpag in pdvPagamento.items)
                    {
                        // Built by hand, field by field, instead of through the mapper. The three
                        // nested lists are filled afterwards, and each is skipped when the
                        // response leaves it null.
                        var pagamento = new Pagamento();
                        pagamento.idVarejoFacil = pdvpag.id;
                        pagamento.assinante = assinante;
                        pagamento.autorizadorId = pdvpag.autorizadorId;
                        pagamento.codigoImpressora = pdvpag.codigoImpressora;
                        pagamento.contadorDocumento = pdvpag.contadorDocumento;
                        pagamento.coo = pdvpag.coo;
                        pagamento.data = pdvpag.data;
                        pagamento.dataHoraAberturaPagamento = pdvpag.dataHoraAberturaPagamento;
                        pagamento.dataHoraFechamentoPagamento = pdvpag.dataHoraFechamentoPagamento;
                        pagamento.funcionarioId = pdvpag.funcionarioId;
                        pagamento.hora = pdvpag.hora;
                        pagamento.idExterno = pdvpag.idExterno;
                        pagamento.lojaId = pdvpag.lojaId;
                        pagamento.numeroCaixa = pdvpag.numeroCaixa;
                        pagamento.numeroEquipamento = pdvpag.numeroEquipamento;
                        pagamento.sequencial = pdvpag.sequencial;
                        pagamento.sequencialOperador = pdvpag.sequencialOperador;
                        pagamento.serieEquipamento = pdvpag.serieEquipamento;
                        pagamento.valor = pdvpag.valor;

                        // Each bare id in devolucoesDeCupomIds is wrapped in its own
                        // DevolucaoPagamento object, with IdDevolucao set, and added to the
                        // payment's list.
                        if(pdvpag.devolucoesDeCupomIds != null)
                        {
                            foreach (var item in pdvpag.devolucoesDeCupomIds)
                            {
                                var devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = item;

                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }
                        }
                        

                        if (pdvpag.finalizacoes != null)
                        {
                            foreach (var item in pdvpag.finalizacoes)
                            {
                                var finalizacaopag = _mapper.Map<FinalizacaoPagamento>(item);
                                // The remote id moves to FinalizacaoPagamentoId and id is set to
                                // 0. This way the child's own id no longer holds the value the
                                // mapper copied from the response.
                                finalizacaopag.FinalizacaoPagamentoId = item.id;
                                finalizacaopag.id = 0;

                                pagamento.finalizacoes.Add(finalizacaopag);
                            }
                        }


                        if (pdvpag.itensPagamento != null)
                        {
                            foreach (var item in pdvpag.itensPagamento)
                            {
                                // Mapped as returned. Unlike the finalizacoes above, no id field
                                // is changed on these items.
                                var itemPagamento = _mapper.Map<ItemPagamento>(item);

                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
                        // One Adicionar call per payment, carrying the child lists built above.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    inicio = inicio + pdvPagamento.count;

                } while (inicio < pdvPagamento.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            //PDV RECEBIMENTO
            try
            {
                // Receipts follow the payment pattern. No page size argument is passed on this
                // request.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse pdvRecebimento = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Same offset and token flow as the payment step, with its own repository
                    // offset and total.
                    pdvRecebimento = clienteDados.PDVRecebimento(auth.accessToken, inicio).Result;
                    foreach (var pdvrec in pdvRecebimento.items)
                    {
                        var recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is set to null explicitly. The remote id goes only into
                        // idVarejoFacil.
                        recebimento.RecebimentoId = null;
                        recebimento.idVarejoFacil = pdvrec.id;
                        recebimento.idExterno = pdvrec.idExterno;
                        recebimento.sequencial = pdvrec.sequencial;
                        recebimento.numeroCaixa = pdvrec.numeroCaixa;
                        recebimento.data = pdvrec.data;
                        recebimento.lojaId = pdvrec.lojaId;
                        recebimento.dataHoraAberturaRecebimento = pdvrec.dataHoraAberturaRecebimento;
                        recebimento.dataHoraFechamentoRecebimento = pdvrec.dataHoraFechamentoRecebimento;
                        recebimento.funcionarioId = pdvrec.funcionarioId;
                        recebimento.autorizadorId = pdvrec.autorizadorId;
                        recebimento.codigoImpressora = pdvrec.codigoImpressora;
                        recebimento.contadorDocumento = pdvrec.contadorDocumento;
                        recebimento.coo = pdvrec.coo;
                        recebimento.numeroEquipamento = pdvrec.numeroEquipamento;
                        recebimento.sequencialOperador = pdvrec.sequencialOperador;
                        recebimento.serieEquipamento = pdvrec.serieEquipamento;
                        recebimento.valor = pdvrec.valor;

                        if (pdvrec.finalizacoes != null)
                        {
                            foreach (var item in pdvrec.finalizacoes)
                            {
                                var finalizacaorec = _mapper.Map<FinalizacaoRecebimento>(item);
                                // The remote id is kept in FinalizacaoRecebimentoId and id is set
                                // to 0, the same as the payment finalizacoes.
                                finalizacaorec.FinalizacaoRecebimentoId = item.id;
                                finalizacaorec.id = 0;

                                recebimento.finalizacoes.Add(finalizacaorec);
                            }
                        }


                        if (pdvrec.itensRecebimento != null)
                        {
                            foreach (var item in pdvrec.itensRecebimento)
                            {
                                var itemRecebimento = _mapper.Map<ItemRecebimento>(item);
                                // Receipt items get the same id handling as finalizacoes: the
                                // remote id goes to ItemRecebimentoId and id is set to 0. Payment
                                // items above are left as mapped.
                                itemRecebimento.ItemRecebimentoId = item.id;
                                itemRecebimento.id = 0;

                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }
                        // The receipt is added with both of its child lists at once.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    inicio = inicio + pdvRecebimento.count;

                } while (inicio < pdvRecebimento.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            try
            {
                // DevolucaoCupom uses the mapper-based pattern of the Devolucao step, resuming
                // from its own repository offset.
                int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The data client's PDVTrocasDevolucaoCupon request supplies the pages for
                    // this step.
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(auth.accessToken, inicio).Result;
                    foreach (var item in devolucaoCupomPagina.items)
                    {
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
                    }

                    inicio = inicio + devolucaoCupomPagina.count;

                } while (inicio < devolucaoCupomPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }

            //LOJA

            try
            {
                // Runs before the Venda step. Venda looks up each sale's store CNPJ through
                // _lojaRepositorio, so store data is read from whatever is stored by then.
                int inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Stores are paged with the shared rule. No page size argument is passed.
                    lojaPagina = clienteDados.Loja(auth.accessToken, inicio).Result;
                    foreach (var item in lojaPagina.items)
                    {
                        // Built by hand. locaisDaLojaId arrives as bare ids, and each becomes a
                        // LocaisDaLojaId object with idLoja set; the list is skipped when null.
                        var loja = new Loja();
                        if (item.locaisDaLojaId != null)
                            foreach (var localDaLojaId in item.locaisDaLojaId)
                            {
                                var locaisloja = new LocaisDaLojaId();
                                locaisloja.idLoja = localDaLojaId;
                                loja.locaisDaLojaId.Add(locaisloja);
                            }
                        // Account link and remote id first. The remaining fields copy the response
                        // one to one.
                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The only store field whose names differ: atividadeEconomica from the
                        // response goes into atividadeEconomicaEnum.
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

                        // One Adicionar per store, carrying its LocaisDaLojaId children.
                        _lojaRepositorio.Adicionar(loja);
                    }

                    inicio = inicio + lojaPagina.count;

                } while (inicio < lojaPagina.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }


            //PREÇO
            try
            {
                // Preco uses the mapper pattern and resumes from the price repository's offset.
                int inicio = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoResponse = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The token and offset are passed as in the other mapper-based steps.
                    precoResponse = clienteDados.ProdutoPreco(auth.accessToken, inicio).Result;
                    foreach (var itempreco in precoResponse.items)
                    {
                        Preco preco = _mapper.Map<Preco>(itempreco);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = itempreco.id;
                        _precoRepositorio.Adicionar(preco);
                    }

                    inicio = inicio + precoResponse.count;

                } while (inicio < precoResponse.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }




            //GENERO
            try
            {
                // Genero follows the same resume, page, map and add loop.
                int inicio = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoResponse = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Each page's items are all added, then the offset moves on by the page count.
                    generoResponse = clienteDados.ProdutoGenero(auth.accessToken, inicio).Result;
                    foreach (var itemgenero in generoResponse.items)
                    {
                        Genero genero = _mapper.Map<Genero>(itemgenero);
                        genero.idVarejoFacil = itemgenero.id;
                        genero.assinante = assinante;
                        _generoRepositorio.Adicionar(genero);
                    }

                    inicio = inicio + generoResponse.count;

                } while (inicio < generoResponse.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }




            //CUSTO
            try
            {
                // Custo follows the same loop, with its offset taken from the cost repository.
                int inicio = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoResponse = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Same request shape as the Preco and Genero steps: token and offset only.
                    custoResponse = clienteDados.ProdutoCusto(auth.accessToken, inicio).Result;
                    foreach (var itemcusto in custoResponse.items)
                    {
                        Custo custo = _mapper.Map<Custo>(itemcusto);
                        custo.idVarejoFacil = itemcusto.id;
                        custo.assinante = assinante;

                        _custoRepositorio.Adicionar(custo);
                    }

                    inicio = inicio + custoResponse.count;

                } while (inicio < custoResponse.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }




            //PRODUTO
            try
            {
                // Products resume from their own offset. Each one is built by hand, with scalar
                // fields copied one to one and the child collections added afterwards.
                int inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoResponse = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // No page size argument is passed for products.
                    produtoResponse = clienteDados.ProdutoProduto(auth.accessToken, inicio).Result;
                    foreach (var itemprod in produtoResponse.items)
                    {
                        Produto produtoVF = new Produto();
                        produtoVF.assinante = assinante;
                        produtoVF.idVarejoFacil = itemprod.id;
                        produtoVF.altura = itemprod.altura;
                        produtoVF.ativoNoEcommerce = itemprod.ativoNoEcommerce;
                        produtoVF.atualizaFamilia = itemprod.atualizaFamilia;
                        produtoVF.baixaNaVendaComposto = itemprod.baixaNaVendaComposto;
                        produtoVF.cest = itemprod.cest;
                        produtoVF.codigoANP = itemprod.codigoANP;
                        produtoVF.codigoInterno = itemprod.codigoInterno;
                        produtoVF.comissaoCapitacao = itemprod.comissaoCapitacao;
                        produtoVF.comissaoProducao = itemprod.comissaoProducao;
                        produtoVF.comissaoVenda = itemprod.comissaoVenda;
                        produtoVF.compoeTotalDaNota = itemprod.compoeTotalDaNota;
                        produtoVF.composicao = itemprod.composicao;
                        produtoVF.comprimento = itemprod.comprimento;
                        produtoVF.controlaEstoque = itemprod.controlaEstoque;
                        produtoVF.controlaNumeroSerie = itemprod.controlaNumeroSerie;
                        produtoVF.controlaValidade = itemprod.controlaValidade;
                        produtoVF.custoMedio = itemprod.custoMedio;
                        produtoVF.dataAlteracao = itemprod.dataAlteracao;
                        produtoVF.dataInclusao = itemprod.dataInclusao;
                        produtoVF.dataSaida = itemprod.dataSaida;
                        produtoVF.descontoMaximo1 = itemprod.descontoMaximo1;
                        produtoVF.descontoMaximo2 = itemprod.descontoMaximo2;
                        produtoVF.descontoMaximo3 = itemprod.descontoMaximo3;
                        produtoVF.descricao = itemprod.descricao;
                        produtoVF.descricaoReduzida = itemprod.descricaoReduzida;
                        produtoVF.descricaoVariavel = itemprod.descricaoVariavel;
                        produtoVF.diasDeSeguranca = itemprod.diasDeSeguranca;
                        produtoVF.endereco = itemprod.endereco;
                        produtoVF.enviaBalanca = itemprod.enviaBalanca;
                        produtoVF.fatorBonificacao = itemprod.fatorBonificacao;
                        produtoVF.fatorRendimentoCusto = itemprod.fatorRendimentoCusto;
                        produtoVF.fatorRendimentoUnidade = itemprod.fatorRendimentoUnidade;
                        produtoVF.finalidadeProduto = itemprod.finalidadeProduto;
                        produtoVF.foraDeLinha = itemprod.foraDeLinha;
                        produtoVF.fornecedorId = itemprod.fornecedorId;
                        produtoVF.frenteLoja = itemprod.frenteLoja;
                        produtoVF.funcionarioId = itemprod.funcionarioId;
                        produtoVF.generoId = itemprod.generoId;
                        produtoVF.grupoId = itemprod.grupoId;
                        produtoVF.identificadorDeOrigem = itemprod.identificadorDeOrigem;
                        produtoVF.idExterno = itemprod.idExterno;
                        produtoVF.imagem = itemprod.imagem;
                        produtoVF.incentivoZonaFranca = itemprod.incentivoZonaFranca;
                        produtoVF.incidenciaIPI = itemprod.incidenciaIPI;
                        produtoVF.indiceAT = itemprod.indiceAT;
                        produtoVF.ipi = itemprod.ipi;
                        produtoVF.itensEmbalagem = itemprod.itensEmbalagem;
                        produtoVF.itensEmbalagemTransferencia = itemprod.itensEmbalagemTransferencia;
                        produtoVF.itensEmbalagemVenda = itemprod.itensEmbalagemVenda;
                        produtoVF.largura = itemprod.largura;
                        produtoVF.localDeImpressaoId = itemprod.localDeImpressaoId;
                        produtoVF.marcaId = itemprod.marcaId;
                        produtoVF.medidaReferencial = itemprod.medidaReferencial;
                        produtoVF.mix = itemprod.mix;
                        produtoVF.modelo = itemprod.modelo;
                        produtoVF.naturezaDeImpostoFederalId = itemprod.naturezaDeImpostoFederalId;
                        produtoVF.naturezaId = itemprod.naturezaId;
                        produtoVF.nomeclaturaMercosulExcecaoId = itemprod.nomeclaturaMercosulExcecaoId;
                        produtoVF.nomeclaturaMercosulId = itemprod.nomeclaturaMercosulId;
                        produtoVF.pagaComissao = itemprod.pagaComissao;
                        produtoVF.percentualPerda = itemprod.percentualPerda;
                        produtoVF.permiteDesconto = itemprod.permiteDesconto;
                        produtoVF.pesoBruto = itemprod.pesoBruto;
                        produtoVF.pesoLiquido = itemprod.pesoLiquido;
                        produtoVF.pesoVariavel = itemprod.pesoVariavel;
                        produtoVF.precoVariavel = itemprod.precoVariavel;
                        produtoVF.producao = itemprod.producao;
                        produtoVF.produtoDestinoId = itemprod.produtoDestinoId;
                        produtoVF.qtdMaximaVenda = itemprod.qtdMaximaVenda;
                        produtoVF.quantidadeComposto = itemprod.quantidadeComposto;
                        produtoVF.quantidadeEtiqueta = itemprod.quantidadeEtiqueta;
                        produtoVF.secaoId = itemprod.secaoId;
                        produtoVF.situacaoFiscalId = itemprod.situacaoFiscalId;
                        produtoVF.situacaoFiscalSaidaId = itemprod.situacaoFiscalSaidaId;
                        produtoVF.subgrupoId = itemprod.subgrupoId;
                        produtoVF.tabelaA = itemprod.tabelaA;
                        produtoVF.textoDaReceita = itemprod.textoDaReceita;
                        produtoVF.tipoAgregacao = itemprod.tipoAgregacao;
                        produtoVF.tipoBonificacao = itemprod.tipoBonificacao;
                        produtoVF.tipoFatorKit = itemprod.tipoFatorKit;
                        produtoVF.tipoIPI = itemprod.tipoIPI;
                        produtoVF.tributacaoId = itemprod.tributacaoId;
                        produtoVF.unidadeDeCompra = itemprod.unidadeDeCompra;
                        produtoVF.unidadeDeReferencia = itemprod.unidadeDeReferencia;
                        produtoVF.unidadeDeTransferencia = itemprod.unidadeDeTransferencia;
                        produtoVF.unidadeDeVenda = itemprod.unidadeDeVenda;
                        produtoVF.validade = itemprod.validade;
                        produtoVF.validadeMinima = itemprod.validadeMinima;
                        produtoVF.valorAgregacao = itemprod.valorAgregacao;
                        // Last scalar copy. The child collections below are each skipped when the
                        // response leaves them null.
                        produtoVF.associacao = itemprod.associacao;
                        

                        // aplicacoesIds and caracteristicasIds arrive as bare values. Each value
                        // is wrapped in its own AplicacoesIds or CaracteristicasIds object before
                        // it goes into the product's list.
                        if (itemprod.aplicacoesIds != null)
                        {
                            foreach (var item in itemprod.aplicacoesIds)
                            {
                                var aplicacao = new AplicacoesIds();
                                aplicacao.aplicacoesIds = item;
                                produtoVF.AplicacoesIds.Add(aplicacao);
                            }
                        }

                        if (itemprod.caracteristicasIds != null)
                        {
                            foreach (var item in itemprod.caracteristicasIds)
                            {
                                var caracteristica = new CaracteristicasIds();
                                caracteristica.caracteristicasIds = item;
                                produtoVF.caracteristicasIds.Add(caracteristica);
                            }
                        }


                        if (itemprod.componentes != null)
                        {
                            foreach (var item in itemprod.componentes)
                            {
                                // The remote id is kept in ComponenteId and id is set to null
                                // instead of 0, matching the nullable id on this type.
                                // ItemImpostoFederal below is handled the same way.
                                var componente = _mapper.Map<Componente>(item);
                                componente.ComponenteId = item.id;
                                componente.id = null;
                                produtoVF.Componentes.Add(componente);
                            }
                        }


                        if (itemprod.regimesDoProduto != null)
                        {
                            foreach (var item in itemprod.regimesDoProduto)
                            {
                                // Regimes, pautas and stock entries are mapped as returned, with
                                // no id field changed.
                                var regime = _mapper.Map<RegimeEstadualProduto>(item);
                                
                                produtoVF.RegimeEstadualProduto.Add(regime);
                            }
                        }


                        if (itemprod.pautasDoProduto != null)
                        {
                            foreach (var item in itemprod.pautasDoProduto)
                            {
                                var pauta = _mapper.Map<PautaDoProduto>(item);
                                
                                produtoVF.PautaDoProduto.Add(pauta);
                            }
                        }


                        if (itemprod.estoqueDoProduto != null)
                        {
                            foreach (var item in itemprod.estoqueDoProduto)
                            {
                                var estoqueDoProd = _mapper.Map<EstoqueDoProduto>(item);
                               
                                produtoVF.EstoqueDoProduto.Add(estoqueDoProd);
                            }
                        }


                        if (itemprod.itensImpostosFederais != null)
                        {
                            foreach (var item in itemprod.itensImpostosFederais)
                            {
                                var itemImpostoFederal = _mapper.Map<ItemImpostoFederal>(item);
                                // The remote id moves to ItemImpostoFederalId, and id is cleared
                                // to null as with Componente.
                                itemImpostoFederal.ItemImpostoFederalId = item.id;
                                itemImpostoFederal.id = null;
                                produtoVF.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }
                        // The product is added once, with every child list filled above.
                        _produtoRepositorio.Adicionar(produtoVF);
                    }
                    inicio = inicio + produtoResponse.count;

                } while (inicio < produtoResponse.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);
            }




            //SEÇÃO



            try
            {
                // Sections are the only level of the product tree that resumes from a stored
                // offset. Each section is added only when ValidarId returns true for it.
                int inicio = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Section pages use the shared paging rule with the section repository's
                    // offset.
                    secaoPagina = clienteDados.ProdutoSecao(auth.accessToken, inicio).Result;
                    foreach (var item in secaoPagina.items)
                    {
                        Secao secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // The numeric remote id is turned into a string, because idVarejoFacil on
                        // Secao is a string and ValidarId is given that value.
                        secao.idVarejoFacil = Convert.ToString(item.id);

                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                            _secaoRepositorio.Adicionar(secao);
                        }
                    }

                    inicio = inicio + secaoPagina.count;

                } while (inicio < secaoPagina.total);


                // After paging, every stored section is reloaded and filtered in memory to this
                // assinante. Groups are therefore requested for all known sections, including ones
                // stored earlier, not only those added on this run.
                List<Secao> secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();

                foreach (var item in secoes)
                {
                    // Group paging restarts at 0 for every section and uses no stored offset. Only
                    // groups for which ValidarId returns true are added.
                    int inicioGrupo = 0;
                    GrupoResponse grupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Groups are requested per section, using the section's string remote id.
                        grupoPagina = clienteDados.Grupo(auth.accessToken, item.idVarejoFacil, inicioGrupo).Result;

                        foreach (var itemGrupo in grupoPagina.items)
                        {

                            Grupo grupo = _mapper.Map<Grupo>(itemGrupo);

                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);

                            // Unlike the section check, this one also receives the secaoId taken
                            // from the mapped group.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {

                                _grupoRepositorio.Adicionar(grupo);
                            }

                        }
                        // Advances by the group page's count and stops once it reaches that page's
                        // total, then moves to the next section.
                        inicioGrupo = inicioGrupo + grupoPagina.count;

                    } while (inicioGrupo < grupoPagina.total);
                }


                // Reloaded after the group loop, so subgroups are requested for every stored group
                // of this assinante, old and new.
                List<Grupo> grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();

                foreach (var grupo in grupos)
                {
                    int inicioSubGrupo = 0;
                    SubGrupoResponse subGrupoPagina = null;
                    do
                    {
                        auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Subgroups need both the group's remote id and its secaoId, and the
                        // secaoId is converted to a string for the request. Paging restarts at 0
                        // for each group.
                        subGrupoPagina = clienteDados.SubGrupo(auth.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;

                        foreach (var itemSubGrupo in subGrupoPagina.items)
                        {

                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(itemSubGrupo);

                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);

                            // Like the group check, this one passes the mapped subgroup's secaoId
                            // along with its id and account.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil, subGrupo.assinante, subGrupo.secaoId))
                            {

                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }

                        }
                        inicioSubGrupo = inicioSubGrupo + subGrupoPagina.count;

                    } while (inicioSubGrupo < subGrupoPagina.total);
                }

            }
            catch (Exception ex)
            {
                // One catch covers sections, groups and subgroups together. An error at any level
                // ends all three for this run and adds a single message.
                erros.Add(ex.Message);
            }


           //VENDA

            try
            {
                // Sales resume from the sales repository's offset, with an explicit page size of
                // 250 on the request.
                int inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendaResponse = null;

                do
                {
                    auth = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    vendaResponse = clienteDados.VendaCuponFiscal(auth.accessToken, inicio, 250).Result;
                    foreach (var itemvenda in vendaResponse.items)
                    {
                        Venda venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = itemvenda.id;
                        venda.data = itemvenda.data;
                        venda.lojaId = itemvenda.lojaId;
                        // The store CNPJ is looked up locally by store id and account.
                        // Convert.ToInt64 gives 0 for null and throws FormatException on text it
                        // cannot parse, which would end the Venda step at that sale.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(itemvenda.lojaId, assinante));
                        venda.valor = itemvenda.valor;
                        venda.acrescimo = itemvenda.acrescimo;
                        venda.desconto = itemvenda.desconto;
                        venda.qtdUnidadesCanceladas = itemvenda.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = itemvenda.valorItensCancelados;
                        venda.dataVenda = itemvenda.dataVenda;
                        venda.hora = itemvenda.hora;
                        venda.cancelada = itemvenda.cancelada;
                        // The account CNPJ goes through the same conversion for every sale. A
                        // value Convert.ToInt64 cannot parse therefore fails the whole step at its
                        // first sale.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;

                        if (itemvenda.itensVenda != null)
                        {
                            foreach (var item in itemvenda.itensVenda)
                            {
                                var itemVenda = _mapper.Map<ItemVenda>(item);
                                // Each item keeps its own remote id in ItemVendaId and its parent
                                // sale's remote id in idVarejoFacilVenda. Its id is set to 0, like
                                // the receipt children.
                                itemVenda.ItemVendaId = item.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;

                                venda.itensVenda.Add(itemVenda);
                            }
                        }
                        // The sale is added with its items. Earlier pages of this step stay added
                        // even if a later page fails.
                        _vendaRepositorio.Adicionar(venda);
                    }
                    inicio = inicio + vendaResponse.count;

                } while (inicio < vendaResponse.total);
            }
            catch (Exception ex)
            {
                erros.Add(ex.Message);

            }

            // Ok when every step after the account succeeded; otherwise BadRequest with the
            // collected messages in step order. Either way, the adds made by earlier pages and
            // steps have already been issued.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    } 
}
