/*
 * Copies the data of the VarejoFacil account configured under SHOPPING_CENTER_LAPA into the local
 * store, using the controller's repositories. The GET action builds two Refit clients from one
 * configured base address: one with "v1" appended for data and one for login. It first makes sure
 * the subscriber record exists and reloads it by CNPJ. It then works through a fixed sequence of
 * entity kinds. Each kind is paged from the offset its repository reports for that subscriber, a
 * fresh token is fetched before every page, and the subscriber is attached to every stored row. A
 * kind that fails records its message and the later kinds still run; only a failure in the
 * subscriber step ends the request early.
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
        /// Takes no parameters; every input comes from configuration entries keyed
        /// SHOPPING_CENTER_LAPA. The result is 200 with no body when every section succeeds, 400
        /// with a single message when the subscriber step fails, or 400 with the list of section
        /// messages otherwise.
        /// </summary>
        [HttpGet("api/APIVarejoFacilSHOPPING_CENTER_LAPA")]
        public ActionResult APIVarejoFacilSHOPPING_CENTER_LAPA()
        {
            // The "v1" suffix is joined to the configured value as plain text, so whether a slash
            // separates them depends on how the base address is written in configuration.
            var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_CENTER_LAPA"] + "v1");
            // The login client uses the same configured address with nothing appended.
            var consumoLogin = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:SHOPPING_CENTER_LAPA"]);
            

            // User and password are read once here and reused for every re-authentication further
            // down.
            var usuario = _configuration["VarejoFacilUsuario:SHOPPING_CENTER_LAPA"];
            var senha = _configuration["VarejoFacilSenha:SHOPPING_CENTER_LAPA"];
            // This authentication call is outside every try block, so an exception thrown here
            // leaves the action instead of being turned into a 400 or added to the error list.
            var login = ApiRoutes.auth(consumoLogin,usuario,senha);

            
            // Filled by the first block. Every later section uses it as the owner of the rows it
            // stores, and those sections only run if that block completed.
            Assinante assinante = null; 

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            // Subscriber step: unlike the sections below, an exception here returns 400 at once,
            // because every later section needs the stored subscriber.
            try
            {
                // .Result blocks the request thread until the Refit call finishes. This is the
                // only data call in the action that is made without an access token.
                var assinanteResponse = clienteDados.Assinante().Result;
                assinante = _mapper.Map<Assinante>(assinanteResponse);
                // After mapping, the remote id is copied by hand into idVarejoFacil; the sections
                // below use the same pattern for their own rows.
                assinante.idVarejoFacil = assinanteResponse.id;

                // The subscriber is added only when ValidarId returns true for its remote id.
                // Either way, the lookup that follows fetches the stored record.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil,assinante))
                {
                    _assinanteRepositorio.Adicionar(assinante);
                }
                // Reloads the record by CNPJ, so assinante becomes the repository's record rather
                // than the freshly mapped object; every row attached below points at that record.
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
                
            }
            catch (Exception e)
            {
                // Only the exception message is returned, and none of the sections below run.
                return BadRequest(e.Message);
            }
            
            
            //////////////////////////////////////////////////////////////////////////////
            /// :: DEVOLUÇÕES :: ////////////////////////////////////////////////////////
            //////////////////////////////////////////////////////////////////////////////
            try
            {
                
                // Each section resumes at the offset its repository returns for this subscriber
                // instead of at zero. Because the loop is a do-while, one page is always
                // requested, even when that offset already equals the remote total.
                int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante);
                DevolucaoResponse devolucaoResponse = null;
                do
                {
                    // A new token is requested before every page, so no token is carried from one
                    // page or section to the next.
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    // Only the token and the offset are passed here; Pagamento and Venda further
                    // down also pass a page size.
                    devolucaoResponse = clienteDados.FinanceiroMotivoDevolucao(login.accessToken, inicio).Result;   
                    // Each item becomes a new row owned by the subscriber; this loop makes no
                    // ValidarId check of its own, unlike the Secao, Grupo and SubGrupo loops.
                    foreach(itemDevolucao item in devolucaoResponse.items)
                    {
                        
                        Devolucao devolucao = _mapper.Map<Devolucao>(item);
                        devolucao.idVarejoFacil = item.id;
                        devolucao.assinante = assinante;
                        _devolucaoRepositorio.Adicionar(devolucao);
                        
                    }
                    
                    // Advances by the number of items the page reports. Example: start 0, pages
                    // with counts 100, 100 and 50, total 250 gives offsets 0, 100 and 200, and 250
                    // is not below 250, so the loop stops.
                    inicio = inicio + devolucaoResponse.count;
                    
                } while (inicio < devolucaoResponse.total);    
          
            }
            catch (Exception e)
            {
                // The message is recorded and the next section still runs. Pages handled before
                // the failure are not undone here.
                erros.Add(e.Message);
            }
            ////////////////////////////////////////////////////////////////////////////////
            //// :: Financeiro Categoria :: ///////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                // Same resume-and-page pattern as the returns section, with the category
                // repository supplying the start offset.
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante);
                FinanceiroCategoriaResponse financeiroResponse = null;
                do
                {

                
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    // The page is fetched with the token obtained just above and the current
                    // offset.
                    financeiroResponse = clienteDados.FinanceiroCategoria(login.accessToken, inicio).Result;   
                    foreach(itemFinanceiro item in financeiroResponse.items)
                    {
                        
                        CategoriaFinanceira financeiro = _mapper.Map<CategoriaFinanceira>(item);
                        financeiro.idVarejoFacil = item.id;
                        financeiro.assinante = assinante;
                        _categoriaFinanceiraRepositorio.Adicionar(financeiro);
                        
                    }
                    
                    // The offset grows by the reported count until it reaches the reported total,
                    // as in the section above.
                    inicio = inicio + financeiroResponse.count;
                } while (inicio < financeiroResponse.total);    
                
                
              
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            
            
            //////////////////////////////////////////////////////////////////////////////
            /// :: PAGAMENTO :: ////////////////////////////////////////////////////////
            //////////////////////////////////////////////////////////////////////////////
            try
            {
                // Payments resume from the offset stored for this subscriber and are fetched 500
                // at a time.
                int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante);
                PDVPagamentoResponse pagamentoPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    // The third argument is the page size. The loop still advances by the count
                    // the API reports, not by 500, so a shorter page moves the offset by less.
                    pagamentoPagina = clienteDados.PDVPagamento(login.accessToken, inicio, 500).Result;   
                    foreach (PagamentoItemResponse item in pagamentoPagina.items)
                    {

                        // Built field by field instead of through the mapper. The three nested
                        // lists are filled below before the payment is added.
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
                        // Each returned coupon-return id is wrapped in its own DevolucaoPagamento.
                        // A null list is skipped, and an empty list adds nothing.
                        if (item.devolucoesDeCupomIds != null)
                        {
                            foreach(int devolucaoCupomId in item.devolucoesDeCupomIds )
                            {
                                DevolucaoPagamento devolucaoPagamento = new DevolucaoPagamento();
                                devolucaoPagamento.IdDevolucao = devolucaoCupomId;
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
                            }    
                        }
                        
                        if (item.finalizacoes != null)
                        {     
                            foreach (FinalizacaoPagamentoResponse resp in item.finalizacoes)
                            {
                                // After mapping, the remote id is moved to FinalizacaoPagamentoId
                                // and id is set to 0, so the child's own id no longer carries the
                                // remote value.
                                FinalizacaoPagamento finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(resp);
                                finalizacaoPagamento.FinalizacaoPagamentoId = resp.id;
                                finalizacaoPagamento.id = 0;
                                pagamento.finalizacoes.Add(finalizacaoPagamento);
                            }
                        }
                        
                        if (item.itensPagamento != null)
                        {     
                            foreach (ItemPagamentoResponse resp in item.itensPagamento)
                            {
                                // Mapped as they are; unlike the finalizacoes above, no id is
                                // moved or reset for these payment items.
                                ItemPagamento itemPagamento = _mapper.Map<ItemPagamento>(resp);
                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
                        
                        // The payment goes to the repository in a single Adicionar call, with all
                        // its nested lists already filled.
                        _pagamentoRepositorio.Adicionar(pagamento);
                    }
                    // The offset advances by the number of items actually received. Example:
                    // offset 1000 plus a last page of count 37 gives 1037, which ends the loop
                    // when the total is 1037.
                    inicio = inicio + pagamentoPagina.count;
                } while (inicio < pagamentoPagina.total);
                
                

            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            ///
            ///RECEBIMENTO
            ///
            try
            {
                // Receipts page from their repository's offset without a page-size argument.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante);
                PDVRecebimentoResponse recebimentoPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    recebimentoPagina = clienteDados.PDVRecebimento(login.accessToken, inicio).Result;   
                    foreach (RecebimentoItem item in recebimentoPagina.items)
                    {
                        Recebimento recebimento = new Recebimento();
                        recebimento.assinante = assinante;
                        // RecebimentoId is set to null explicitly, while the remote id is stored
                        // in idVarejoFacil.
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
                            foreach (FinalizacaoRecebimentoResponse resp in item.finalizacoes)
                            {
                                FinalizacaoRecebimento finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(resp);
                                // Same handling as the payment finalizacoes: the remote id goes to
                                // FinalizacaoRecebimentoId and id is set to 0.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = resp.id;
                                finalizacaoRecebimento.id = 0;
                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }
                        
                        if (item.itensRecebimento != null)
                        {
                            foreach (ItemRecebimentoResponse resp in item.itensRecebimento)
                            {
                                ItemRecebimento itemRecebimento = _mapper.Map<ItemRecebimento>(resp);
                                // Unlike the payment items, receipt items keep their remote id in
                                // ItemRecebimentoId and have id reset to 0.
                                itemRecebimento.ItemRecebimentoId = resp.id;
                                itemRecebimento.id = 0;
                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }
                        
                        
                        // The receipt is added with its finalizacoes and items already attached.
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }
                    inicio = inicio + recebimentoPagina.count;
                } while (inicio < recebimentoPagina.total);
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }

            try
            {
            
                // Coupon returns follow the same paging, starting from the offset kept in their
                // own repository.
                int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante);
                DevolucaoCupomResponse devolucaoCupomPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    devolucaoCupomPagina = clienteDados.PDVTrocasDevolucaoCupon(login.accessToken, inicio).Result;   
                    foreach(itemDevolucaoCupom item in devolucaoCupomPagina.items)
                    {
                        // Mapped whole by the mapper. Only the remote id and the owner are set by
                        // hand afterwards.
                        DevolucaoCupom devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);
                        
                        devolucaoCupom.idVarejoFacil = item.id;
                        devolucaoCupom.assinante = assinante;
                        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);    
                        
                    }
                    
                    // The loop ends once the offset reaches the total reported by the last page
                    // fetched.
                    inicio = inicio + devolucaoCupomPagina.count;
                } while (inicio < devolucaoCupomPagina.total);    

            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            ////////////////////////////////////////////////////////////////////////////////
            //// :: LOJA :: ///////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                // Stores are written before Venda runs. The Venda section looks up each sale's
                // store CNPJ through this repository, so stores stored here can be found there in
                // the same request.
                int inicio = _lojaRepositorio.PegarUltimoValor(assinante);
                LojaResponse lojaPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    lojaPagina = clienteDados.Loja(login.accessToken, inicio).Result;   
                    foreach(ItemLoja item in lojaPagina.items)
                    {
                        Loja loja = new Loja();
                        // This if has no braces, so it guards only the foreach; the field copies
                        // below run for every item whether or not the list is null.
                        if (item.locaisDaLojaId != null)
                            foreach (int localId in item.locaisDaLojaId)
                            {
                                // Each remote place id is wrapped in a LocaisDaLojaId, with the id
                                // held in idLoja.
                                LocaisDaLojaId locaisDaLojaId = new LocaisDaLojaId();
                                locaisDaLojaId.idLoja = localId;
                            
                                loja.locaisDaLojaId.Add(locaisDaLojaId);
                            }
                        
                        loja.assinante = assinante;
                        loja.idVarejoFacil = item.id;
                        loja.agenteValidacao = item.agenteValidacao;
                        loja.aliquotaTotal = item.aliquotaTotal;
                        // The API's atividadeEconomica value is stored under the entity's
                        // atividadeEconomicaEnum property.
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

                        // The store, with its place-id list, is added with a single Adicionar
                        // call.
                        _lojaRepositorio.Adicionar(loja);
                    }
                    inicio = inicio + lojaPagina.count;
                } while (inicio < lojaPagina.total);    
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            


            ////////////////////////////////////////////////////////////////////////////////
            //// :: PRECO :: //////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                // Prices resume at the offset stored for this subscriber and are mapped whole,
                // with only the owner and remote id set by hand.
                int inicio = _precoRepositorio.PegarUltimoValor(assinante);
                PrecoResponse precoPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    precoPagina = clienteDados.ProdutoPreco(login.accessToken, inicio).Result;
                    foreach (itemPreco item in precoPagina.items)
                    {
                        Preco preco = _mapper.Map<Preco>(item);
                        preco.assinante = assinante;
                        preco.idVarejoFacil = item.id;

                        // Added without any ValidarId check, one row per item received.
                        _precoRepositorio.Adicionar(preco);

                    }

                    inicio = inicio + precoPagina.count;
                } while (inicio < precoPagina.total);    
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            

            ////////////////////////////////////////////////////////////////////////////////
            //// :: GENERO :: /////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                // Genres use the same resume offset, mapper and per-page token as prices.
                int inicio = _generoRepositorio.PegarUltimoValor(assinante);
                GeneroResponse generoPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    generoPagina = clienteDados.ProdutoGenero(login.accessToken, inicio).Result;
                    foreach (itemGenero item in generoPagina.items)
                    {
                        Genero genero = _mapper.Map<Genero>(item);
                        genero.idVarejoFacil = item.id;
                        genero.assinante = assinante;

                        _generoRepositorio.Adicionar(genero);

                    }

                    inicio = inicio + generoPagina.count;
                } while (inicio < generoPagina.total);
                
                
               
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            


            ////////////////////////////////////////////////////////////////////////////////
            //// :: CUSTO :: //////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                // Costs follow the same pattern, starting from the cost repository's offset.
                int inicio = _custoRepositorio.PegarUltimoValor(assinante);
                CustoResponse custoPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    custoPagina = clienteDados.ProdutoCusto(login.accessToken, inicio).Result;
                    foreach (itemCusto item in custoPagina.items)
                    {
                        Custo custo = _mapper.Map<Custo>(item);
                        custo.idVarejoFacil = item.id;
                        custo.assinante = assinante;

                        // Each cost is added as a new row owned by the subscriber.
                        _custoRepositorio.Adicionar(custo);
                    }

                    inicio = inicio + custoPagina.count;
                } while (inicio < custoPagina.total);
                
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            
            ////////////////////////////////////////////////////////////////////////////////
            //// :: PRODUTO :: ////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////    
            try
            {
                // Products resume from the product repository's offset. Each item produces one
                // Produto, together with every child list the item carries.
                int inicio = _produtoRepositorio.PegarUltimoValor(assinante);
                ProdutoResponse produtoPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    produtoPagina = clienteDados.ProdutoProduto(login.accessToken, inicio).Result;
                    foreach (itemProduto item in produtoPagina.items)
                    {
                        // Product fields are copied one by one. The id lists and child collections
                        // are then filled only from the lists in the item that are not null.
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
                        // Each application id becomes its own AplicacoesIds entry; a null list is
                        // skipped.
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
                            // Characteristic ids are wrapped the same way, one CaracteristicasIds
                            // per id.
                            foreach (int caracteristicaId in item.caracteristicasIds)
                            {
                                CaracteristicasIds caracteristicasIds = new CaracteristicasIds();
                                caracteristicasIds.caracteristicasIds = caracteristicaId;
                                produto.caracteristicasIds.Add(caracteristicasIds);
                            }
                        }

                        if (item.componentes != null)
                        {
                            foreach (ComponenteProdutoResponse resp in item.componentes)
                            {
                                Componente componente = _mapper.Map<Componente>(resp);
                                // The component keeps its remote id in ComponenteId and has id set
                                // to null, not 0 as in the payment and receipt children.
                                componente.ComponenteId = resp.id;
                                componente.id = null;
                                produto.Componentes.Add(componente);
                            }
                        }

                        if (item.regimesDoProduto != null)
                        {
                            foreach (RegimeEstadualProdutoResponse resp in item.regimesDoProduto)
                            {
                                // Regimes, and the pautas and stock rows below, are mapped with no
                                // id moved or reset.
                                RegimeEstadualProduto regimeEstadualProduto =
                                    _mapper.Map<RegimeEstadualProduto>(resp);
                                produto.RegimeEstadualProduto.Add(regimeEstadualProduto);
                            }
                        }
                        if (item.pautasDoProduto != null)
                        {
                            foreach (PautaDoProdutoResponse resp in item.pautasDoProduto)
                            {
                                PautaDoProduto pautaDoProduto =
                                    _mapper.Map<PautaDoProduto>(resp);
                                produto.PautaDoProduto.Add(pautaDoProduto);
                            }
                        }
                        if (item.estoqueDoProduto != null)
                        {
                            foreach (EstoqueDoProdutoResponse resp in item.estoqueDoProduto)
                            {
                                EstoqueDoProduto estoqueDoProduto =
                                    _mapper.Map<EstoqueDoProduto>(resp);
                                produto.EstoqueDoProduto.Add(estoqueDoProduto);
                            }
                        }

                        if (item.itensImpostosFederais != null)
                        {
                            foreach (ItemImpostoFederalResponse resp in item.itensImpostosFederais)
                            {
                                ItemImpostoFederal itemImpostoFederal =
                                    _mapper.Map<ItemImpostoFederal>(resp);
                                // Federal tax items keep their remote id in ItemImpostoFederalId
                                // and have id cleared to null, like the components.
                                itemImpostoFederal.ItemImpostoFederalId = resp.id;
                                itemImpostoFederal.id = null;
                                produto.ItemImpostoFederal.Add(itemImpostoFederal);
                            }
                        }

                        // The product and all its filled child lists are passed in a single
                        // Adicionar call.
                        _produtoRepositorio.Adicionar(produto);
                    }

                    inicio = inicio + produtoPagina.count;
                } while (inicio < produtoPagina.total);
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            
            ////////////////////////////////////////////////////////////////////////////////
            //// :: SECAO :: //////////////////////////////////////////////////////////////
            ////////////////////////////////////////////////////////////////////////////////
            try
            {
                // This block also fills Grupo and SubGrupo, in that order: groups are requested
                // per stored section and subgroups per stored group. An exception anywhere in the
                // block stops all three and adds one message.
                int inicio = _secaoRepositorio.PegarUltimoValor(assinante);
                SecaoResponse secaoPagina = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    secaoPagina = clienteDados.ProdutoSecao(login.accessToken, inicio).Result;
                    foreach (ItemSecao item in secaoPagina.items)
                    {
                        Secao secao = _mapper.Map<Secao>(item);
                        secao.assinante = assinante;
                        // The remote id is stored as text. Those text values are what the Grupo
                        // and SubGrupo requests below receive.
                        secao.idVarejoFacil = Convert.ToString(item.id);
                        
                        
                        // Unlike most sections, a section is added only when ValidarId returns
                        // true for its id and subscriber.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante))
                        {
                        _secaoRepositorio.Adicionar(secao);    
                        }
                        
                    }
                    
                    inicio = inicio + secaoPagina.count;
                } while (inicio < secaoPagina.total);
                // After paging, every stored section of this subscriber is loaded, including
                // sections stored on earlier runs, and each one drives a group request.
                // ObterTodos().Result blocks until the repository returns.
                List<Secao> secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();
                foreach (Secao item in secoes)
                {
                    // Group paging starts at 0 for each section instead of at a repository offset,
                    // and ValidarId decides which of the returned groups are added.
                    int inicioGrupo = 0;
                    GrupoResponse grupoSecaoResponse = null;
                    do
                    {
                        login = ApiRoutes.auth(consumoLogin, usuario, senha);
                        grupoSecaoResponse =
                            clienteDados.Grupo(login.accessToken, item.idVarejoFacil, inicioGrupo).Result;
                        foreach (ItemGrupo itemGrupo in grupoSecaoResponse.items)
                        {
                            Grupo grupo = _mapper.Map<Grupo>(itemGrupo);
                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(itemGrupo.id);

                            // The check also receives the group's secaoId, as set by the mapper
                            // from the item.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId))
                            {
                                _grupoRepositorio.Adicionar(grupo);
                            }
                        }

                        // Each section's group offset grows by the reported count until it reaches
                        // that section's reported total.
                        inicioGrupo = inicioGrupo + grupoSecaoResponse.count;


                    } while (inicioGrupo < grupoSecaoResponse.total);
                }

                
                // Every stored group of the subscriber drives a subgroup request, each again paged
                // from offset 0.
                List<Grupo> grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();
                foreach(Grupo item in grupos)
                {
                    int inicioSubGrupo = 0;
                    SubGrupoResponse subGrupoResponse = null;
                    do
                    {
                        login = ApiRoutes.auth(consumoLogin,usuario,senha);
                        // Subgroups are requested by the group's remote id together with its
                        // secaoId converted to text.
                        subGrupoResponse = clienteDados.SubGrupo(login.accessToken, item.idVarejoFacil, 
                                                Convert.ToString(item.secaoId), inicioSubGrupo).Result;
                        foreach (ItemSubGrupo itemSubGrupoResponse in subGrupoResponse.items)
                        {
                            SubGrupo subGrupo = _mapper.Map<SubGrupo>(itemSubGrupoResponse); 
                            subGrupo.assinante = assinante;
                            subGrupo.idVarejoFacil = Convert.ToString(itemSubGrupoResponse.id);
                            // A subgroup is added only when ValidarId returns true for its id,
                            // subscriber and secaoId.
                            if (_subGrupoRepositorio.ValidarId(subGrupo.idVarejoFacil,subGrupo.assinante,subGrupo.secaoId))
                            {
                                _subGrupoRepositorio.Adicionar(subGrupo);
                            }
                            

                        }
                        // Paging of one group's subgroups ends once its offset reaches that
                        // group's reported total.
                        inicioSubGrupo = inicioSubGrupo + subGrupoResponse.count;
                    } while (inicioSubGrupo < subGrupoResponse.total);   
                    
                    
                }                 
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            
            
            
            //////////////////////////////////////////////////////////////////////////////
            /// :: VENDA :: /////////////////////////////////////////////////////////////
            //////////////////////////////////////////////////////////////////////////////

            try
            {
                // Sales resume from the sale repository's offset and are fetched 250 at a time.
                int inicio = _vendaRepositorio.PegarUltimoValor(assinante);
                VendaResponse vendas = null;
                do
                {
                    login = ApiRoutes.auth(consumoLogin,usuario,senha);
                    // As with payments, 250 is only the requested page size; the loop advances by
                    // the count the page reports.
                    vendas = clienteDados.VendaCuponFiscal(login.accessToken, inicio, 250).Result;   
                    foreach(VendaItem item in vendas.items)
                    {
                        Venda venda = new Venda();
                        venda.assinante = assinante;
                        venda.idVarejoFacil = item.id;
                        venda.data = item.data;
                        venda.lojaId = item.lojaId;
                        // The store CNPJ comes from the Loja repository, looked up by store id and
                        // subscriber. If the lookup yields null, Convert.ToInt64 gives 0; a value
                        // it cannot convert throws, which ends the Venda section and adds its
                        // message.
                        venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
                        venda.valor = item.valor;
                        venda.acrescimo = item.acrescimo;
                        venda.desconto = item.desconto;
                        venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
                        venda.valorItensCancelados = item.valorItensCancelados;
                        venda.dataVenda = item.dataVenda;
                        venda.hora = item.hora;
                        venda.cancelada = item.cancelada;
                        // The subscriber's CNPJ is converted in the same way, so a value that
                        // cannot be converted also ends this section.
                        venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
                        venda.assinante = assinante;
                        if (item.itensVenda != null)
                        {
                            foreach (ItemVendaResponse resp in item.itensVenda )
                            {
                                ItemVenda itemVenda = _mapper.Map<ItemVenda>(resp);
                                // Each sale line keeps its own remote id in ItemVendaId and the
                                // parent sale's remote id in idVarejoFacilVenda, and id is reset
                                // to 0.
                                itemVenda.ItemVendaId = resp.id;
                                itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
                                itemVenda.id = 0;
                                venda.itensVenda.Add(itemVenda);
                            }
                        }
                        
                        // The sale and its lines are added together with a single Adicionar call.
                        _vendaRepositorio.Adicionar(venda);
                    }
                    inicio = inicio + vendas.count;
                } while (inicio < vendas.total);    
                
                
                
            }
            catch (Exception e)
            {
                erros.Add(e.Message);
            }
            // Ok() carries no body. Any recorded message turns the whole response into a 400 with
            // the list, even though the other sections still passed their rows to their
            // repositories.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }

    }
}
