using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;


namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Single GET action that runs every extraction in a fixed order and answers 200 OK when
        /// every step worked, else 400 with the messages of the steps that failed.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSHOPPING_RIO_MAR_CE")]
        public ActionResult APIVarejoFacilSHOPPING_RIO_MAR_CE()
        {
            // Base address without the version segment, used only for the authentication call;
            // every data request goes through clienteDados below, which targets the v1 path.
            var clienteAutenticacao = Refit.RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_MAR_CE"]);

            // The string "v1" is appended directly to the configured base value with no separator
            // inserted. The configured address must therefore already end in a way that makes the
            // combined path valid for every data call below.
            var clienteDados = Refit.RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_RIO_MAR_CE"] + "v1");

            //EndPoint com auntenticação, evitar chamada em varias ações. 
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_RIO_MAR_CE"];
            // The user and password are read from configuration once and reused by every
            // ApiRoutes.auth call in the method, including the one made before each page of each
            // step.
            var senha = _configuration["VarejoFacilSenha:SHOPPING_RIO_MAR_CE"];
            // This first token is never passed to the subscriber call, which takes no token. Each
            // extraction step requests a new token before every page, so this value is replaced
            // before any data request uses it.
            AuthResponse Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

            // Set by the subscriber lookup below. If that lookup fails, the endpoint answers 400
            // and no later step runs.
            Assinante assinante = null;

            // Subscriber registration must run before the extraction steps, because every saved
            // record is linked to the assinante resolved here.
            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // .Result blocks the request thread until the HTTP call finishes. A failure
                // arrives wrapped in an AggregateException, which the catch below also answers
                // with 400.
                AssinanteResponse assinanteResponse = clienteDados.Assinante().Result;

                // The mapper builds a new Assinante from the response fields. The remote id is
                // then copied into idVarejoFacil explicitly, and ValidarId and the later steps
                // rely on that field.
                assinante = _mapper.Map<Assinante>(assinanteResponse);

                // idVarejoFacil is set before ValidarId runs because the check receives exactly
                // this value.
                assinante.idVarejoFacil = assinanteResponse.id;

                // Adicionar runs only when ValidarId accepts this remote id for the mapped
                // subscriber. When the check fails, nothing is added and the code still goes on to
                // the reload below.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }
                // Reloading by CNPJ replaces the mapped object with the one the repository
                // returns. Every entity saved later then references that stored instance, whether
                // the subscriber was just added or already existed.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception erro)
            {
                // Any failure in this step ends the import: the answer is 400 with its message.
                return BadRequest(erro.Message);
            }

            


         
            //Extração
            try
            {
               // The first page's offset is whatever PegarUltimoValor returns for this subscriber.
               // Most later steps follow this pattern, but the group and subgroup loops further
               // down always start at 0.
               int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);

                // The page is declared outside the loop because the while condition reads total
                // from the last page fetched.
                DevolucaoResponse devolucao = null;

                // A do-while always requests at least one page, even when the starting offset is
                // already at or past the total, and that page's items are still saved.
                do
                {
                    // A new token is requested before every page, not once per step, so each data
                    // request carries a freshly issued token. The cost is one extra authentication
                    // round trip per page.
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // .Result blocks until the page arrives. A failed request throws here, ending
                    // this step; pages handled before it have already been passed to Adicionar,
                    // and nothing here undoes them.
                    devolucao = clienteDados.FinanceiroMotivoDevolucao(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in devolucao.items)
                    {

                        // Apart from the two assignments below, the mapper fills every field, so a
                        // response field the mapping configuration does not cover is not stored.
                        Devolucao dev = _mapper.Map<Devolucao>(item);

                        // The remote id is copied by hand into idVarejoFacil after mapping, as in
                        // most other steps.
                        dev.idVarejoFacil = item.id;

                        // Each record is linked to the subscriber reloaded by CNPJ above, not to
                        // the one that was mapped.
                        dev.assinante = assinante;

                        // Records are added one by one with no duplicate check in this step,
                        // unlike the section, group and subgroup steps.
                        _devolucaoRepositorio.Adicionar(dev);
                    }

                    // Worked example: start at 0 with pages of 100 and a total of 250. inicio goes
                    // 0 → 100 → 200 → 250, and the loop stops after the third page because 250 is
                    // not below 250.
                    inicio += devolucao.count;

                } while (inicio < devolucao.total);


                
            }
            catch (Exception erro)
            {
                // The message is kept in erros, and execution moves on to the next step.
                erros.Add(erro.Message);
            }


            try
            {
                // Financial categories use the same offset paging, with their own repository
                // supplying the starting offset for this subscriber.
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);

                FinanceiroCategoriaResponse categoriaFinanceiraPagina = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // The category page is fetched with the token obtained just above it. If this
                    // call fails, the error goes into erros and payments still run.
                    categoriaFinanceiraPagina = clienteDados.FinanceiroCategoria(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in categoriaFinanceiraPagina.items)
                    {

                        // Here the subscriber is set before the remote id; the order does not
                        // matter because nothing reads either field before Adicionar.
                        CategoriaFinanceira categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);

                        categoriaFinanceira.assinante = assinante;

                        categoriaFinanceira.idVarejoFacil = item.id;

                        _categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
                    }

                    // The offset moves forward by the number of items the page reports, not by a
                    // fixed page size.
                    inicio += categoriaFinanceiraPagina.count;

                } while (inicio < categoriaFinanceiraPagina.total);



            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }




            try
            {
                // Payments resume from the offset the payment repository gives for this
                // subscriber.
                int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                
                PDVPagamentoResponse pagamento = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // Unlike most steps, this call passes a third argument, 500. The offset still
                    // advances by the count the page reports, so paging stays consistent whatever
                    // that argument does.
                    pagamento = clienteDados.PDVPagamento(Autenticacao.accessToken, inicio, 500).Result;


                    foreach (var item in pagamento.items)
                    {

                        // Payments are copied field by field instead of through the mapper. A new
                        // field on the response is therefore stored only if an assignment is added
                        // to this list.
                        Pagamento pag = new Pagamento();

                        // The remote payment id goes into idVarejoFacil, the field the other steps
                        // also use for remote ids.
                        pag.idVarejoFacil = item.id;
                        pag.assinante = assinante;
                        pag.autorizadorId = item.autorizadorId;
                        pag.codigoImpressora = item.codigoImpressora;
                        pag.contadorDocumento = item.contadorDocumento;
                        pag.coo = item.coo;
                        pag.data = item.data;
                        pag.dataHoraAberturaPagamento = item.dataHoraAberturaPagamento;
                        pag.dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento;
                        pag.funcionarioId = item.funcionarioId;
                        pag.hora = item.hora;
                        pag.idExterno = item.idExterno;
                        pag.lojaId = item.lojaId;
                        pag.numeroCaixa = item.numeroCaixa;
                        pag.numeroEquipamento = item.numeroEquipamento;
                        pag.sequencial = item.sequencial;
                        pag.sequencialOperador = item.sequencialOperador;
                        pag.serieEquipamento = item.serieEquipamento;
                        pag.valor = item.valor;


                        // Each nested list is checked for null. A payment whose list is null is
                        // saved without rows of that kind instead of throwing and ending the step.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach (var idDevolucao in item.devolucoesDeCupomIds)
                            {
                                // Each returned-coupon id becomes its own DevolucaoPagamento child
                                // row, which holds only IdDevolucao.
                                DevolucaoPagamento dev = new DevolucaoPagamento();
                                dev.IdDevolucao = idDevolucao; 
                                pag.devolucoesDeCupomIds.Add(dev);
                            }
                        }

                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacao in item.finalizacoes)
                            {
                                // Finalizations go through the mapper, unlike the payment itself.
                                FinalizacaoPagamento fin = _mapper.Map<FinalizacaoPagamento>(finalizacao);
                                // The remote finalization id is kept in FinalizacaoPagamentoId,
                                // and id is set to 0 on the next line. The id the mapper copied
                                // therefore does not reach the repository in id.
                                fin.FinalizacaoPagamentoId = finalizacao.id;
                                fin.id = 0;
                                pag.finalizacoes.Add(fin);
                            }
                        }

                         

                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are added exactly as mapped. No id field is moved
                                // or reset for them, unlike the finalizations above.
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse);
                                pag.itensPagamento.Add(itemPagamento);
                            }
                        }

                        // The children live inside pag, so this single Adicionar call receives the
                        // payment together with its returns, finalizations and items.
                        _pagamentoRepositorio.Adicionar(pag);
                    }

                    // The offset advances by the reported count, as in the other steps.
                    inicio += pagamento.count;

                } while (inicio < pagamento.total);



            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }



            try
            {
                // Receipts resume from the offset the receipt repository gives for this
                // subscriber.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);

                PDVRecebimentoResponse recebimentoResponse = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

                    // This call passes only the token and the offset, unlike the payment call
                    // above.
                    recebimentoResponse = clienteDados.PDVRecebimento(Autenticacao.accessToken, inicio).Result;
                    
                    foreach (var item in recebimentoResponse.items)
                    {

                        // Receipts are copied field by field like payments, so a response field
                        // left out of this list is not stored.
                        Recebimento recebimento = new Recebimento();
                        recebimento.assinante = assinante;

                        // RecebimentoId is set to null explicitly, and the remote receipt id goes
                        // into idVarejoFacil two lines down.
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

                        // A receipt with no finalization list is saved without finalization rows.
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacao in item.finalizacoes)
                            {
                                FinalizacaoRecebimento fin = _mapper.Map<FinalizacaoRecebimento>(finalizacao);
                                // For receipt finalizations the remote id is stored in
                                // FinalizacaoRecebimentoId, and the local id is zeroed so a new key is
                                // generated.
                                fin.FinalizacaoRecebimentoId = finalizacao.id ;
                                fin.id = 0 ;
                                recebimento.finalizacoes.Add(fin);
                            }
                        }

                        // A null item list is skipped, so a receipt without items is still saved.
                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                // Receipt items follow the finalization pattern: the remote id
                                // goes into ItemRecebimentoId, and id is set to 0 before the item
                                // is attached.
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        // The receipt, its finalizations and its items reach the repository in
                        // this one call.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    inicio += recebimentoResponse.count;

                } while (inicio < recebimentoResponse.total);



            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }



            //Trocasdevolucao, api reversa para devolução.

            try
            {
                // Coupon returns resume from the offset their own repository gives for this
                // subscriber.
                int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);

                DevolucaoCupomResponse devolucao = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The token is refreshed and the page fetched back to back, with the offset as
                    // the only paging input.
                    devolucao = clienteDados.PDVTrocasDevolucaoCupon(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in devolucao.items)
                    {

                        // Coupon returns are fully mapped; only the remote id and the subscriber
                        // are set by hand.
                        DevolucaoCupom dev = _mapper.Map<DevolucaoCupom>(item);

                        dev.idVarejoFacil = item.id;
                        dev.assinante = assinante;

                        _devolucaoCupomRepositorio.Adicionar(dev);
                    }

                    // If the first page fails, inicio is never advanced and the step simply
                    // records the error.
                    inicio += devolucao.count;

                } while (inicio < devolucao.total);



            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }







            try
            {
                // Stores resume from the offset the store repository gives for this subscriber.
                // This step must finish before sales for their CNPJ lookup to find the stores.
                int inicio = _lojaRepositorio.PegarUltimoValor(assinante);

                LojaResponse loja = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Store pages use the same token-then-fetch sequence as every other step.
                    loja = clienteDados.Loja(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in loja.items)
                    {
                        // Stores are built by hand. The location list is filled first and the
                        // remaining fields after, and nothing reads them in between.
                        Loja Lojaitem = new Loja();

                        // locaisDaLojaId is checked for null, like the nested lists in other
                        // steps. A store without it is saved with no location rows.
                        if (item.locaisDaLojaId != null)
                            foreach (var idLocal in item.locaisDaLojaId)
                            {
                                // Each location id becomes its own LocaisDaLojaId row, with the
                                // value stored in its idLoja field.
                                LocaisDaLojaId locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = idLocal;
                                Lojaitem.locaisDaLojaId.Add(locaisDaLojaId);

                            }
                        

                        // Every store is linked to the subscriber resolved at the start.
                        Lojaitem.assinante = assinante;
                        Lojaitem.idVarejoFacil = item.id;
                        Lojaitem.agenteValidacao = item.agenteValidacao;
                        Lojaitem.aliquotaTotal = item.aliquotaTotal;
                        // atividadeEconomica is the only response field in this block stored under
                        // a different entity name, atividadeEconomicaEnum.
                        Lojaitem.atividadeEconomicaEnum = item.atividadeEconomica;
                        Lojaitem.ativo = item.ativo;
                        Lojaitem.bairro = item.bairro;
                        Lojaitem.categoriaFinanceiraDeAcrescimosEmComprasId = item.categoriaFinanceiraDeAcrescimosEmComprasId;
                        Lojaitem.categoriaFinanceiraDeAcrescimosEmVendasId = item.categoriaFinanceiraDeAcrescimosEmVendasId;

                        Lojaitem.categoriaFinanceiraDeDescontosConcedidosId = item.categoriaFinanceiraDeDescontosConcedidosId;

                        Lojaitem.categoriaFinanceiraDeEstornosDePagamentoId = item.categoriaFinanceiraDeEstornosDePagamentoId;

                        Lojaitem.categoriaFinanceiraDeEstornosDeRecebimentoId = item.categoriaFinanceiraDeEstornosDeRecebimentoId;

                        Lojaitem.categoriaFinanceiraDeJurosPagosId = item.categoriaFinanceiraDeJurosPagosId;

                        Lojaitem.categoriaFinanceiraDeJurosRecebidosId = item.categoriaFinanceiraDeJurosRecebidosId;

                        Lojaitem.categoriaFinanceiraDeMultasPagasId = item.categoriaFinanceiraDeMultasPagasId;
                        Lojaitem.categoriaFinanceiraDeMultasRecebidasId = item.categoriaFinanceiraDeMultasRecebidasId;

                        Lojaitem.categoriaFinanceiraDePagamentosId = item.categoriaFinanceiraDePagamentosId;

                        Lojaitem.categoriaFinanceiraDeQuebraId = item.categoriaFinanceiraDeQuebraId;

                        Lojaitem.categoriaFinanceiraDeRecebimentosId = item.categoriaFinanceiraDeRecebimentosId;

                        Lojaitem.categoriaFinanceiraDeSobraId = item.categoriaFinanceiraDeSobraId;

                        Lojaitem.cei = item.cei;

                        Lojaitem.cep = item.cep;

                        Lojaitem.chaveDoServer = item.chaveDoServer;

                        Lojaitem.codigoIbge = item.codigoIbge;

                        Lojaitem.codigoPais = item.codigoPais;

                        Lojaitem.codReceitaCOFINS = item.codReceitaCOFINS;

                        Lojaitem.codReceitaICMS = item.codReceitaICMS;

                        Lojaitem.codReceitaICMSST = item.codReceitaICMSST;

                        Lojaitem.codReceitaPIS = item.codReceitaPIS;

                        Lojaitem.codRecolherICMSST = item.codRecolherICMSST;

                        Lojaitem.cofins = item.cofins;

                        Lojaitem.complemento = item.complemento;

                        Lojaitem.comunicadorDeMensagensInstantaneas = item.comunicadorDeMensagensInstantaneas;

                        Lojaitem.conciliadora = item.conciliadora;

                        Lojaitem.contaDeEmailId = item.contaDeEmailId;

                        Lojaitem.controlaCartao = item.controlaCartao;

                        Lojaitem.controlaValidade = item.controlaValidade;

                        Lojaitem.cpp = item.cpp;

                        Lojaitem.crt = item.crt;

                        Lojaitem.csll = item.csll;

                        Lojaitem.descricaoMunicipio = item.descricaoMunicipio;

                        Lojaitem.ecommerce = item.ecommerce;

                        Lojaitem.email = item.email;

                        Lojaitem.entradaDeNotaPorAtendimentoDePedido = item.entradaDeNotaPorAtendimentoDePedido;

                        Lojaitem.entradaDeNotaPorConferenciaDeMercadoria = item.entradaDeNotaPorConferenciaDeMercadoria;

                        Lojaitem.entradaDeNotaPorRecepcao = item.entradaDeNotaPorRecepcao;

                        Lojaitem.especializacaoSimplesNacional = item.especializacaoSimplesNacional;

                        Lojaitem.faixaFinal = item.faixaFinal;

                        Lojaitem.faixaInicial = item.faixaInicial;

                        Lojaitem.fantasia = item.fantasia;

                        Lojaitem.faturamedoInicial = item.faturamedoInicial;

                        Lojaitem.fax = item.fax;

                        Lojaitem.hashMd5DoSysPDV = item.hashMd5DoSysPDV;

                        Lojaitem.holdingId = item.holdingId;

                        Lojaitem.homePage = item.homePage;

                        Lojaitem.icms = item.icms;

                        Lojaitem.idExterno = item.idExterno;

                        Lojaitem.inscricaoMunicipal = item.inscricaoMunicipal;

                        Lojaitem.integracaoRmsAtiva = item.integracaoRmsAtiva;

                        Lojaitem.ip = item.ip;

                        Lojaitem.ipi = item.ipi;

                        Lojaitem.irpj = item.irpj;

                        Lojaitem.iss = item.iss;

                        Lojaitem.logradouro = item.logradouro;

                        Lojaitem.matriz = item.matriz;

                        Lojaitem.meses = item.meses;

                        Lojaitem.metroQuadrado = item.metroQuadrado;

                        Lojaitem.mix = item.mix;

                        Lojaitem.nome = item.nome;

                        Lojaitem.numero = item.numero;

                        Lojaitem.numeroDeIdentificacao = item.numeroDeIdentificacao;

                        Lojaitem.numeroDoDocumento = item.numeroDoDocumento;

                        Lojaitem.orgaoExpedidor = item.orgaoExpedidor;

                        Lojaitem.perfilFiscal = item.perfilFiscal;

                        Lojaitem.pis = item.pis;

                        Lojaitem.pontoReferencia = item.pontoReferencia;

                        Lojaitem.porta = item.porta;

                        Lojaitem.precoAplicado = item.precoAplicado;

                        Lojaitem.ramoAtuacaoId = item.ramoAtuacaoId;

                        Lojaitem.redeSocial = item.redeSocial;

                        Lojaitem.regimeEstadual = item.regimeEstadual;

                        Lojaitem.regimeEstadualTributarioId = item.regimeEstadualTributarioId;

                        Lojaitem.regimeFederal = item.regimeFederal;

                        Lojaitem.regimeMunicipal = item.regimeMunicipal;

                        Lojaitem.sigla = item.sigla;

                        Lojaitem.suframa = item.suframa;

                        Lojaitem.telefone1 = item.telefone1;

                        Lojaitem.telefone2 = item.telefone2;

                        Lojaitem.tipo = item.tipo;

                        Lojaitem.tipoContribuinte = item.tipoContribuinte;

                        Lojaitem.tokenBRWS = item.tokenBRWS;

                        Lojaitem.tokenNetpoints = item.tokenNetpoints;

                        Lojaitem.twitter = item.twitter;

                        Lojaitem.uf = item.uf;

                        Lojaitem.validarIcms = item.validarIcms;

                        Lojaitem.validarPisCofins = item.validarPisCofins;

                        Lojaitem.versaoDoPDV = item.versaoDoPDV;

                        Lojaitem.versaoDoServer = item.versaoDoServer;

                        Lojaitem.versaoNFe = item.versaoNFe;

                        // Stores are added with no ValidarId check, so whether a store already
                        // exists is not tested here.
                        _lojaRepositorio.Adicionar(Lojaitem);
                    }

                    // The offset advances by the page's count until it reaches the store total.
                    inicio += loja.count;

                } while (inicio < loja.total);
            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }




            try
            {
                // Prices are paged by offset.
                int inicio = _precoRepositorio.PegarUltimoValor(assinante);

                // The page variable lives outside the loop because the while condition reads its
                // total.
                PrecoResponse precoPagina = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                 
                    // Price pages take only the token and the offset.
                    precoPagina = clienteDados.ProdutoPreco(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in precoPagina.items)
                    {
                        // The mapper fills the price fields; the subscriber and the remote id are
                        // then set on top of them.
                        Preco preco = _mapper.Map<Preco>(item);

                        preco.assinante = assinante;

                        preco.idVarejoFacil = item.id;



                        // Each price is added individually with no existence check.
                        _precoRepositorio.Adicionar(preco);
                    }

                    inicio += precoPagina.count;

                } while (inicio < precoPagina.total);
            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }










            try
            {
                // Genres resume from the offset the genre repository gives for this subscriber.
                int inicio = _generoRepositorio.PegarUltimoValor(assinante);

                GeneroResponse generoPagina = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // A failure here affects only genres; the error is recorded and costs still
                    // run.
                    generoPagina = clienteDados.ProdutoGenero(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in generoPagina.items)
                    {
                        // Genres are mapped whole, with the remote id copied into idVarejoFacil
                        // afterwards.
                        Genero genero = _mapper.Map<Genero>(item);

                        genero.idVarejoFacil = item.id;

                        genero.assinante = assinante;

                        _generoRepositorio.Adicionar(genero);
                    }

                    inicio += generoPagina.count;

                } while (inicio < generoPagina.total);
            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }





            try
            {
                // Costs resume from the offset the cost repository gives for this subscriber.
                int inicio = _custoRepositorio.PegarUltimoValor(assinante);

                CustoResponse custoPagina = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // The cost page is requested with a token obtained just before the call.
                    custoPagina = clienteDados.ProdutoCusto(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in custoPagina.items)
                    {
                        // Costs are mapped whole; only the remote id and the subscriber link are
                        // set by hand.
                        Custo custo = _mapper.Map<Custo>(item);

                        custo.idVarejoFacil = item.id;

                        custo.assinante = assinante;

                        _custoRepositorio.Adicionar(custo);
                    }

                    inicio += custoPagina.count;

                } while (inicio < custoPagina.total);
            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }






            try
            {
                // Products resume from the offset the product repository gives for this
                // subscriber.
                int inicio = _produtoRepositorio.PegarUltimoValor(assinante);

                ProdutoResponse produtoResponse = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Each product page is fetched with a fresh token, and items are built one at
                    // a time.
                    produtoResponse = clienteDados.ProdutoProduto(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in produtoResponse.items)
                    {
                        // Products are copied field by field. Nested collections are filled
                        // afterwards, and each one is null-checked before use.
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




                        // Each application id becomes its own AplicacoesIds row, with the value
                        // stored in its aplicacoesIds field.
                        if (item.aplicacoesIds != null) {
                            foreach (var aplicacaoId in item.aplicacoesIds)
                            {

                                AplicacoesIds aplicacoes = new AplicacoesIds();
                                aplicacoes.aplicacoesIds = aplicacaoId;
                                produto.AplicacoesIds.Add(aplicacoes);
                            }
                        }




                          // Characteristic ids become CaracteristicasIds rows in the same way. A
                          // null list leaves the product without them.
                          if (item.caracteristicasIds != null) { 

                            foreach (var caracteristicaId in item.caracteristicasIds)
                            {

                                CaracteristicasIds caracteristica = new CaracteristicasIds();
                                caracteristica.caracteristicasIds = caracteristicaId;
                                produto.caracteristicasIds.Add(caracteristica);

                            }

                        }

                         


                        if (item.componentes != null) {
                            foreach (var componenteResponse in item.componentes)
                            {

                                Componente componente = _mapper.Map<Componente>(componenteResponse);
                                // The remote component id is kept in ComponenteId, and id is set
                                // to null rather than 0. Here and for federal tax items, the
                                // entity's id field therefore accepts null.
                                componente.ComponenteId = componenteResponse.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);

                            }
                        }

                        if (item.regimesDoProduto != null) {
                            foreach (var regimeResponse in item.regimesDoProduto)
                            {

                                // Regime, tariff (pauta) and stock entries are added exactly as
                                // mapped, with no id moved or reset.
                                RegimeEstadualProduto regime = _mapper.Map<RegimeEstadualProduto>(regimeResponse);

                                produto.RegimeEstadualProduto.Add(regime);

                            }

                        }

                        if (item.pautasDoProduto != null) {
                            foreach (var pautaResponse in item.pautasDoProduto)
                            {

                                PautaDoProduto pauta = _mapper.Map<PautaDoProduto>(pautaResponse);

                                produto.PautaDoProduto.Add(pauta);

                            }

                        }


                        if (item.estoqueDoProduto != null) {
                            foreach (var estoqueResponse in item.estoqueDoProduto)
                            {

                                EstoqueDoProduto estoque = _mapper.Map<EstoqueDoProduto>(estoqueResponse);

                                produto.EstoqueDoProduto.Add(estoque);

                            }

                        }


                        if (item.itensImpostosFederais != null) { 
                            foreach (var impostoResponse in item.itensImpostosFederais)
                            {

                                ItemImpostoFederal imposto = _mapper.Map<ItemImpostoFederal>(impostoResponse);
                                // The remote tax-item id moves to ItemImpostoFederalId, and id is
                                // cleared to null before the item is attached.
                                imposto.ItemImpostoFederalId = impostoResponse.id;
                                imposto.id = null;
                                produto.ItemImpostoFederal.Add(imposto);

                            }

                        }












                        // One Adicionar call stores the product with every child collection built
                        // above.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    // The offset advances by the product page's count until it reaches the
                    // reported total.
                    inicio += produtoResponse.count;

                } while (inicio < produtoResponse.total);
            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }









            try
            {
                // Sections resume from the offset the section repository gives for this
                // subscriber.
                int inicio = _secaoRepositorio.PegarUltimoValor(assinante);

                SecaoResponse secao = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Section pages use the same offset paging as the other steps.
                    secao = clienteDados.ProdutoSecao(Autenticacao.accessToken, inicio).Result;

                    foreach (var item in secao.items)
                    {
                        Secao sec = _mapper.Map<Secao>(item);
                        sec.assinante = assinante;
                        // Convert.ToString turns the remote id into the string form that ValidarId
                        // and the later group request take.
                        sec.idVarejoFacil = Convert.ToString(item.id);
                        // Sections are added only when ValidarId accepts the id for this
                        // subscriber. Most other steps add every item without a check.
                        if (_secaoRepositorio.ValidarId(sec.idVarejoFacil, sec.assinante))
                        {
                            _secaoRepositorio.Adicionar(sec);
                        }
                    }

                    inicio += secao.count;

                } while (inicio < secao.total);



                // After all section pages, every stored section for this subscriber is read back,
                // including sections stored in earlier runs. Each one drives its own group query,
                // and .Result blocks on the repository task.
                List<Secao> SecaoLista = _secaoRepositorio.ObterTodos().Result.Where(secaoSalva => secaoSalva.assinante == assinante).ToList();

                foreach (var item in SecaoLista)
                {
                    // Group paging restarts at 0 for every section instead of taking a repository
                    // offset. All groups of each stored section are therefore requested on every
                    // run, and ValidarId decides which are stored.
                    int grupocont = 0;
                    GrupoResponse grupoPagina = null;

                    do
                    {
                        Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // The section's idVarejoFacil string is passed as the parent of the group
                        // query.
                        grupoPagina = clienteDados.Grupo(Autenticacao.accessToken, item.idVarejoFacil, grupocont).Result;

                        foreach (var itemGrupo in grupoPagina.items)
                        {

                            Grupo grupo = _mapper.Map<Grupo>(itemGrupo);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);
                            // The group check also receives the secaoId the mapper set on the
                            // group, along with its id and subscriber.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }

                        // Worked example: a section with 30 groups returned in pages of 20
                        // advances grupocont 0 → 20 → 30 and stops after the second page.
                        grupocont += grupoPagina.count;

                    } while (grupocont < grupoPagina.total);
                }



                
                // Groups are read back the same way once every section's groups are done, so
                // subgroups are requested for all stored groups of this subscriber.
                List<Grupo> GrupoLista = _grupoRepositorio.ObterTodos().Result.Where(grupoSalvo => grupoSalvo.assinante == assinante).ToList();

                foreach (var item in GrupoLista)
                {
                    int subgrupocont = 0;
                    SubGrupoResponse subGrupoPagina = null;

                    do
                    {
                        Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Each subgroup request takes the group's remote id and its section id as
                        // strings, and paging starts at 0 for every group.
                        subGrupoPagina = clienteDados.SubGrupo(Autenticacao.accessToken, item.idVarejoFacil,Convert.ToString(item.secaoId), subgrupocont).Result;

                        foreach (var itemSubGrupo in subGrupoPagina.items)
                        {

                            SubGrupo subgrupo = _mapper.Map<SubGrupo>(itemSubGrupo);
                            subgrupo.assinante = assinante;
                            subgrupo.idVarejoFacil = Convert.ToString(itemSubGrupo.id);
                            // A subgroup is added only if ValidarId accepts its id, subscriber and
                            // section id.
                            if (_subGrupoRepositorio.ValidarId(subgrupo.idVarejoFacil, subgrupo.assinante, subgrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subgrupo);
                            }
                        }

                        // If any group's subgroup request fails, control jumps to the shared catch
                        // and the remaining groups are skipped.
                        subgrupocont += subGrupoPagina.count;

                    } while (subgrupocont < subGrupoPagina.total);
                }

            }
            catch (Exception erro)
            {
                // Sections, groups and subgroups share this one catch. A failure anywhere in the
                // tree skips its later parts, while items already added stay.
                erros.Add(erro.Message);
            }

            //VendaCuponFiscal
            try
            {
                // Sales resume from the offset the sales repository gives for this subscriber.
                int inicio = _vendaRepositorio.PegarUltimoValor(assinante);

                VendaResponse vendaPagina = null;

                do
                {
                    Autenticacao = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    // Like payments, this call passes an extra argument, 250. The offset still
                    // advances by the count each page reports.
                    vendaPagina = clienteDados.VendaCuponFiscal(Autenticacao.accessToken, inicio, 250).Result;

                    foreach (var item in vendaPagina.items)
                    {
                        // Sales are built by hand, and their items are mapped and attached below.
                        Venda venda = new Venda();

                        venda.assinante = assinante;

                        venda.idVarejoFacil = item.id;

                        venda.data = item.data;

                        venda.lojaId = item.lojaId;

                        // The store's CNPJ is looked up in the store repository, so sales depend
                        // on the store step above. Convert.ToInt64 throws on a non-numeric value,
                        // which ends this whole step through the catch.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));

                        venda.valor = item.valor;

                        venda.acrescimo = item.acrescimo;

                        venda.desconto = item.desconto;

                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;

                        venda.valorItensCancelados = item.valorItensCancelados;

                        venda.dataVenda = item.dataVenda;

                        venda.hora = item.hora;

                        venda.cancelada = item.cancelada;

                        // The subscriber's CNPJ is converted to a number in the same way for every
                        // sale.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);

                        venda.assinante = assinante;

                        // A sale without an item list is saved with no items.
                        if (item.itensVenda != null)
                        {
                            foreach (var itemVendaResponse in item.itensVenda)
                            {
                                ItemVenda itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
                                // Each sale item keeps its own remote id and its parent sale's
                                // remote id, and id is reset to 0 before the item is attached.
                                itemVenda.ItemVendaId = itemVendaResponse.id;
                                itemVenda.idVarejoFacilVenda= venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }

                        // The sale and its items are handed to the repository in one call.
                        _vendaRepositorio.Adicionar(venda);
                    }

                    // The offset advances by the sale page's count until it reaches the reported
                    // total, and then the method builds its answer from erros.
                    inicio += vendaPagina.count;

                } while (inicio < vendaPagina.total);

            }
            catch (Exception erro)
            {
                erros.Add(erro.Message);
            }


            // 200 when every step above worked; otherwise 400 with the messages of the steps that
            // failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
