/*
 * Copies one configured account's data from a remote retail API into local repositories, section
 * by section. The method builds two Refit clients, logs in, and loads or stores the subscriber
 * record (assinante). Each later section reads a start offset from its own repository and pages
 * through one endpoint, logging in again before every page. It then maps each item onto an entity
 * tied to that subscriber and passes it to the repository's Adicionar. The sections share the
 * assinante, the login response and the error list. Their order matters: stores are imported
 * before sales, which look up a store's CNPJ, and sections come before the groups and subgroups
 * fetched under them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APICalsarex.Helpers;
using APICalsarex.InterfaceConsumoVarejoFacil;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using Microsoft.AspNetCore.Mvc;
using Refit; 

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
         
		/// <summary>
		/// Runs every sync section in a fixed order and returns 200 OK when all of them worked, else
		/// 400 with the failures' messages. Each section has its own try/catch, so a failure in one
		/// section does not stop the ones after it.
		/// </summary>
		[HttpGet("api/APIVarejoFacilDORTEZA_JD_SE")]
		public ActionResult APIVarejoFacilDORTEZA_JD_SE()
		{
			// The login client uses the configured base address as it stands. Only the login call
			// goes through it.
			var clienteAutenticacao = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:DORTEZA_JD_SE"]);

			// The data client's base is the same setting with "v1" appended by plain string
			// concatenation. No separator is inserted, so the configured value decides how the two
			// parts join.
			var clienteDados = RestService.For<IAPIVarejoFacil>(_configuration["VarejoFacil:DORTEZA_JD_SE"] + "v1");

			// User and password are read once and reused by every login call in every section
			// below.
			var usuario = _configuration["VarejoFacilUsuario:DORTEZA_JD_SE"];
			var senha = _configuration["VarejoFacilSenha:DORTEZA_JD_SE"];
			// This login happens before anything else. Each paging loop replaces authResponse with
			// a fresh login before it requests a page.
			var authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);

			//Assinantes
			Assinante assinante = null;

            // The message of each step below that fails; the answer reports them.
            var erros = new List<string>();

            try
            {
                // The subscriber endpoint is called without an access token. Reading .Result
                // blocks until the request finishes and rethrows a failure wrapped in an
                // AggregateException, which the catch below turns into the 400.
                var assinanteResposta = clienteDados.Assinante().Result;
                assinante = _mapper.Map<Assinante>(assinanteResposta);
                // The remote id is copied onto idVarejoFacil explicitly, after mapping, so
                // ValidarId on the next line checks the remote key.
                assinante.idVarejoFacil = assinanteResposta.id; 

                // Adicionar runs only when ValidarId returns true for this remote id. Either way
                // the record is then reloaded by CNPJ, so the instance attached to every later
                // entity is the one the repository returns.
                if (_assinanteRepositorio.ValidarId(assinante.idVarejoFacil, assinante)) _assinanteRepositorio.Adicionar(assinante);

                //Obter Assinantes para atribuição na entidade
                assinante = _assinanteRepositorio.ObterPorCNPJ(assinante.cnpj);
            }
            catch (Exception ex)
            {
                // If this block throws, the import ends here with a 400 carrying the exception's
                // message, and no section below runs.
                return BadRequest(ex.Message);

            }

			//Devolução
			try
			{
				// The repository's stored value for this subscriber becomes the first offset sent
				// to the API. Example: a start of 0, pages of 100 and a total of 250 request
				// offsets 0, 100 and 200, and the loop stops once inicio reaches 300. The do/while
				// always requests at least one page, even when the offset is already at or past
				// the total.
				int inicio = _devolucaoRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
                DevolucaoResponse resposta;
                //atribue ao primeiro id
                do
				{
					// Every page gets a new login, so a token is never reused across requests.
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					// .Result blocks the request thread until the page arrives. A failed call
					// throws an AggregateException here, which the catch records.
					resposta = clienteDados.FinanceiroMotivoDevolucao(authResponse.accessToken, inicio).Result;

				    // Each item becomes one Devolucao. Only the remote id and the subscriber are
				    // set by hand on top of the mapper's output.
				    foreach (var item in resposta.items)
				    {

				        var devolucao = _mapper.Map<Devolucao>(item);
				        // Assigned after mapping, so this value replaces whatever the mapper put
				        // in idVarejoFacil.
				        devolucao.idVarejoFacil = item.id;
				        devolucao.assinante = assinante;
				        // No ValidarId check is made before adding. Repeats are avoided only by
				        // the start offset taken from the repository.
				        _devolucaoRepositorio.Adicionar(devolucao);
				    }

				    // The advance uses the count returned by the server, not a fixed page size, so
				    // a short last page still moves the offset by exactly what arrived.
				    inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{
				// Only the message is kept. Items already handed to Adicionar on earlier pages of
				// this section are not undone here, and the sections after this one still run.
				erros.Add(ex.Message);
			}

			//Categorias Financeiras
			try
			{
                // Same paging scheme as the section above, starting from the value the category
                // repository holds for this subscriber.
                int inicio = _categoriaFinanceiraRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				FinanceiroCategoriaResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					// No page size argument is passed here, so the page length is whatever the
					// client method or server uses by default.
					resposta = clienteDados.FinanceiroCategoria(authResponse.accessToken, inicio).Result;

					foreach (var item in resposta.items)
					{
						var categoriaFinanceira = _mapper.Map<CategoriaFinanceira>(item);
						categoriaFinanceira.assinante = assinante;
						categoriaFinanceira.idVarejoFacil = item.id;

						// Added without a ValidarId check, like the other paged sections that
						// start from the stored offset.
						_categoriaFinanceiraRepositorio.Adicionar(categoriaFinanceira);
					}

					// The loop ends once the running offset reaches the total the server reported
					// on the latest page.
					inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{
				// A failure is recorded, and the sections after this one still run.
				erros.Add(ex.Message);
			}

			//PDV Pagamento
			try
			{
				// The offset again comes from the repository. Unlike most sections, this one asks
				// for pages of 500.
				int inicio = _pagamentoRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				PDVPagamentoResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					// The 500 is passed with every page request. The offset still advances by the
					// count actually returned.
					resposta = clienteDados.PDVPagamento(authResponse.accessToken, inicio, 500).Result;

				    foreach (var item in resposta.items)
				    {
				        // Built by hand rather than through the mapper. Each scalar field is
				        // copied one to one from the response item.
				        var pagamento = new Pagamento()
				        {
				            idVarejoFacil = item.id,
				            assinante = assinante,
				            autorizadorId = item.autorizadorId,
				            codigoImpressora = item.codigoImpressora,
				            contadorDocumento = item.contadorDocumento,
				            coo = item.coo,
				            data = item.data,
				            dataHoraAberturaPagamento = item.dataHoraAberturaPagamento,
				            dataHoraFechamentoPagamento = item.dataHoraFechamentoPagamento,
				            funcionarioId = item.funcionarioId,
				            hora = item.hora,
				            idExterno = item.idExterno,
				            lojaId = item.lojaId,
				            numeroCaixa = item.numeroCaixa,
				            numeroEquipamento = item.numeroEquipamento,
				            sequencial = item.sequencial,
				            sequencialOperador = item.sequencialOperador,
				            serieEquipamento = item.serieEquipamento,
				            valor = item.valor,
				        };

				        // A null list in the response is skipped, so a payment with no coupon
				        // returns is still stored.
				        if (item.devolucoesDeCupomIds != null)
				        {
				            foreach (var DevCupomId in item.devolucoesDeCupomIds)
				            {
				                // Each returned id is wrapped in its own DevolucaoPagamento row
				                // under this payment.
				                var devolucaoPagamento = new DevolucaoPagamento()
				                {
				                    IdDevolucao = DevCupomId
				            };

                                // Added to the collection on the new Pagamento, so the rows are
                                // handed to the repository together with their parent.
                                pagamento.devolucoesDeCupomIds.Add(devolucaoPagamento);
				            } 
				        }
                        

				        if (item.finalizacoes != null)
				        {
				            foreach (var finalizacao in item.finalizacoes)
				            { 
                                // Each finalization is mapped from the response and then has its
                                // keys adjusted below.
                                var finalizacaoPagamento = _mapper.Map<FinalizacaoPagamento>(finalizacao);
                                // The remote finalization id is stored in FinalizacaoPagamentoId.
                                // Setting id to 0 on the next line leaves the local key to the
                                // database.
                                finalizacaoPagamento.FinalizacaoPagamentoId = finalizacao.id;
				                finalizacaoPagamento.id = 0;

                                pagamento.finalizacoes.Add(finalizacaoPagamento); 
                            }
				        }

                        if (item.itensPagamento != null)
                        {
                            foreach (var itemPagamentoResponse in item.itensPagamento)
                            {
                                // Payment items are added exactly as the mapper produced them. No
                                // id is moved or cleared, unlike the finalizations above.
                                var itemPagamento = _mapper.Map<ItemPagamento>(itemPagamentoResponse); 

                                pagamento.itensPagamento.Add(itemPagamento);
                            }
                        }
						//adiciona
						_pagamentoRepositorio.Adicionar(pagamento);
					}

					// Advances by the returned count, the same way as the other paged sections.
					inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{
                // A failure in any page or item of this section ends the section here, and the
                // next section runs.
                erros.Add(ex.Message);
			}

            //PDV Recebimento
            try
            {
                // Paging starts from the receipt repository's stored value. This call passes no
                // page size.
                int inicio = _recebimentoRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
                PDVRecebimentoResponse resposta;

                //atribue ao primeiro id
                do
                {
                    authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                    resposta = clienteDados.PDVRecebimento(authResponse.accessToken, inicio).Result;

                    foreach (var item in resposta.items)
                    {
                        // The receipt is filled by hand below, and its child lists are added to it
                        // before it is stored.
                        var recebimento = new Recebimento();

                        recebimento.assinante = assinante;
                        // RecebimentoId is set to null explicitly. The remote id goes into
                        // idVarejoFacil instead.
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
                        // A null finalization list is skipped, so a receipt without finalizations
                        // is still stored.
                        if (item.finalizacoes != null)
                        {
                            foreach (var finalizacao in item.finalizacoes)
                            {
                                var finalizacaoRecebimento = _mapper.Map<FinalizacaoRecebimento>(finalizacao);
                                // The remote finalization id is stored in FinalizacaoRecebimentoId, and id
                                // is set to 0 so the database assigns the key.
                                finalizacaoRecebimento.FinalizacaoRecebimentoId = finalizacao.id;
                                finalizacaoRecebimento.id = 0;

                                recebimento.finalizacoes.Add(finalizacaoRecebimento);
                            }
                        }

                        if (item.itensRecebimento != null)
                        {
                            foreach (var itemRecebimentoResponse in item.itensRecebimento)
                            {
                                var itemRecebimento = _mapper.Map<ItemRecebimento>(itemRecebimentoResponse);
                                // As with finalizations, the remote item id moves to
                                // ItemRecebimentoId and the local key is reset to 0 on the next
                                // line.
                                itemRecebimento.ItemRecebimentoId = itemRecebimentoResponse.id;
                                itemRecebimento.id = 0;

                                recebimento.itensRecebimento.Add(itemRecebimento);
                            }
                        }

                        //adiciona
                        _recebimentoRepositorio.Adicionar(recebimento);
                    }

                    // Same advance rule as above: by the number of items returned, until the
                    // reported total is reached.
                    inicio += resposta.count;
                } while (inicio < resposta.total);
            }
            catch (Exception ex)
            {
                // A failure is recorded, and the sections after this one still run.
                erros.Add(ex.Message);
            }

            //Devolução Cupom
            try
			{
				// Coupon returns page from their own stored start value.
				int inicio = _devolucaoCupomRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				DevolucaoCupomResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					// The client method is named PDVTrocasDevolucaoCupon. The items come back as
					// DevolucaoCupomResponse items.
					resposta = clienteDados.PDVTrocasDevolucaoCupon(authResponse.accessToken, inicio).Result;

				    foreach (var item in resposta.items)
				    {
				        // Mapped, then stamped with the remote id and the subscriber before it is
				        // added.
				        var devolucaoCupom = _mapper.Map<DevolucaoCupom>(item);

				        devolucaoCupom.idVarejoFacil = item.id;
				        devolucaoCupom.assinante = assinante;

				        // Added without a ValidarId check.
				        _devolucaoCupomRepositorio.Adicionar(devolucaoCupom);
				    }

				    // The offset moves forward by the count of this page.
				    inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{
                erros.Add(ex.Message);
			}

			//Loja
			try
			{
				// Stores page from the store repository's stored value. The sales section further
				// down looks up a store's CNPJ in this repository, so this section runs before it.
				int inicio = _lojaRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				LojaResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					resposta = clienteDados.Loja(authResponse.accessToken, inicio).Result;

                    foreach (var item in resposta.items)
					{ 
						// Built by hand. The location list is filled first, then every scalar
						// field is copied.
						var loja = new Loja();
                        
						// When the response has no location ids, the store is stored with an empty
						// location collection.
						if (item.locaisDaLojaId != null)
							foreach (var local in item.locaisDaLojaId)
							{  
								var locaisDaLojaId = new LocaisDaLojaId
								{
									idLoja = local
								};

								// Each location id becomes a LocaisDaLojaId row owned by this
								// store.
								loja.locaisDaLojaId.Add(locaisDaLojaId);
							}

                        loja.assinante = assinante;
						loja.idVarejoFacil = item.id;
						loja.agenteValidacao = item.agenteValidacao;
						loja.aliquotaTotal = item.aliquotaTotal;
						// The response field atividadeEconomica is stored under the entity's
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

						// Added without a ValidarId check. The start offset alone keeps earlier
						// stores from being fetched again.
						_lojaRepositorio.Adicionar(loja);
					}

					// Same advance and stop rule as the other paged sections.
					inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{
				// A failure is recorded, and the sections after this one still run.
				erros.Add(ex.Message);
			}

			//Produto Preço
			try
			{
				// Prices page from the price repository's stored value.
				int inicio = _precoRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				PrecoResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					// No page size is passed for prices.
					resposta = clienteDados.ProdutoPreco(authResponse.accessToken, inicio).Result;

				    foreach (var item in resposta.items)
				    {
				        var preco = _mapper.Map<Preco>(item);

				        preco.assinante = assinante;
				        preco.idVarejoFacil = item.id;

				        // Each price is added with the subscriber and the remote id set by hand
				        // after mapping.
				        _precoRepositorio.Adicionar(preco);
				    }
					// The loop continues while the offset is below the total reported on the
					// latest page.
					inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{
				erros.Add(ex.Message);
			}

			//Produto Genero
			try
			{
				// Genres use the same offset-based paging.
				int inicio = _generoRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				GeneroResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					// A fresh login comes before each genre page, as in every section.
					resposta = clienteDados.ProdutoGenero(authResponse.accessToken, inicio).Result;

				    foreach (var item in resposta.items)
				    {
				        var genero = _mapper.Map<Genero>(item);

				        genero.idVarejoFacil = item.id;
				        genero.assinante = assinante;

				        // Added without a ValidarId check.
				        _generoRepositorio.Adicionar(genero);
				    }
					// Advances by the returned count.
					inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{
				erros.Add(ex.Message);
			}

			//Produto Custo
			try
			{
				// Costs page from the cost repository's stored value.
				int inicio = _custoRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				CustoResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					// No page size is passed for costs.
					resposta = clienteDados.ProdutoCusto(authResponse.accessToken, inicio).Result;

				    foreach (var item in resposta.items)
				    {
				        var custo = _mapper.Map<Custo>(item);

				        custo.idVarejoFacil = item.id;
				        custo.assinante = assinante;
				        // Added right after the remote id and the subscriber are stamped.
				        _custoRepositorio.Adicionar(custo);
				    }

					// Same advance rule as the other sections.
					inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{
				erros.Add(ex.Message);
			}

			//Produto 
			try
			{
				// Products page from the product repository's stored value and are built field by
				// field. Their child lists are attached before the product is added.
				int inicio = _produtoRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				ProdutoResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					resposta = clienteDados.ProdutoProduto(authResponse.accessToken, inicio).Result;

					foreach (var item in resposta.items)
					{
					    // A new Produto is made per item. Scalars are copied by hand, while nested
					    // lists are mapped further down.
					    var produto = new Produto();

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
					    // Each child list is processed only when the response holds it. A null
					    // list leaves the matching collection on the product empty.
					    if (item.aplicacoesIds != null)
					    {
					        foreach (var aplicacaoId in item.aplicacoesIds)
					        {
					            // Each application id is wrapped in an AplicacoesIds row under
					            // this product.
					            var aplicacoesIds = new AplicacoesIds()
					            {
					                aplicacoesIds = aplicacaoId
					        };

					            produto.AplicacoesIds.Add(aplicacoesIds);
					        }
					    }

					    if (item.caracteristicasIds != null)
					    {
					        foreach (var caracteristicaId in item.caracteristicasIds)
					        {
					            // Each characteristic id is wrapped in a CaracteristicasIds row
					            // under this product.
					            var caracteristicasIds = new CaracteristicasIds()
					            {
					                caracteristicasIds = caracteristicaId
					        };
					            produto.caracteristicasIds.Add(caracteristicasIds);
					        }
					    }

					    if (item.componentes != null)
					    {
					        foreach (var componenteProduto in item.componentes)
					        {
					            var componente = _mapper.Map<Componente>(componenteProduto);
					            // The remote component id is kept in ComponenteId. Setting id to
					            // null on the next line leaves the local key to be assigned on
					            // save.
					            componente.ComponenteId = componenteProduto.id;
					            componente.id = null;

					            produto.Componentes.Add(componente);
					        }
					    }

					    if (item.regimesDoProduto != null)
					    {
					        foreach (var regimeDoProduto in item.regimesDoProduto)
					        {
					            // State regimes are mapped as-is. No key is moved or cleared here.
					            var regime = _mapper.Map<RegimeEstadualProduto>(regimeDoProduto);

					            produto.RegimeEstadualProduto.Add(regime);
					        }
					    }

					    if (item.pautasDoProduto != null)
					    {
					        foreach (var pautaDoProduto in item.pautasDoProduto)
					        {
					            // Price schedules are mapped as-is, with no key adjustment.
					            var pauta = _mapper.Map<PautaDoProduto>(pautaDoProduto);

					            produto.PautaDoProduto.Add(pauta);
					        }
					    }

					    if (item.estoqueDoProduto != null)
					    {
					        foreach (var estoqueDoProduto in item.estoqueDoProduto)
					        {
					            // Stock entries are mapped as-is, with no key adjustment.
					            var estoque = _mapper.Map<EstoqueDoProduto>(estoqueDoProduto);

					            produto.EstoqueDoProduto.Add(estoque);
					        }
					    }

					    if (item.itensImpostosFederais != null)
					    {
					        foreach (var itemImpostoFederal in item.itensImpostosFederais)
					        {
					            var impostoFederal = _mapper.Map<ItemImpostoFederal>(itemImpostoFederal);
					            // The remote tax item id moves to ItemImpostoFederalId, and the
					            // local id is nulled on the next line, the same pattern as
					            // components.
					            impostoFederal.ItemImpostoFederalId = itemImpostoFederal.id;
					            impostoFederal.id = null;

					            produto.ItemImpostoFederal.Add(impostoFederal);
					        }
					    }

					    // The product goes to the repository with every child collection already
					    // attached.
					    _produtoRepositorio.Adicionar(produto);
					}
					// Advances by the returned count until the reported total is reached.
					inicio += resposta.count;
				} while (inicio < resposta.total);
			}
            catch (Exception ex)
			{
				erros.Add(ex.Message);
			}

			//Produto Secão
			try
			{
				// Sections, their groups and their subgroups share this one try. A failure at any
				// level skips the rest of all three.
				int inicio = _secaoRepositorio.PegarUltimoValor(assinante);//obtem o ultimo id do assinante na tabela
				SecaoResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					resposta = clienteDados.ProdutoSecao(authResponse.accessToken, inicio).Result;

					foreach (var item in resposta.items)
					{
						var secao = _mapper.Map<Secao>(item);

					    secao.assinante = assinante;
					    // Section ids are stored as strings, because the group request below
					    // passes secao.idVarejoFacil as a string.
					    secao.idVarejoFacil = Convert.ToString(item.id);

                        // Unlike most sections, a section is added only when ValidarId returns
                        // true for its remote id and subscriber.
                        if (_secaoRepositorio.ValidarId(secao.idVarejoFacil, secao.assinante)) _secaoRepositorio.Adicionar(secao);
					}
					// Same advance rule for the section pages.
					inicio += resposta.count;
				} while (inicio < resposta.total);

                // ObterTodos is awaited with .Result and filtered in memory with == against the
                // subscriber instance. Sections stored on earlier runs are included here as well
                // as new ones.
                var secoes = _secaoRepositorio.ObterTodos().Result.Where(secao => secao.assinante == assinante).ToList();

                foreach (var secao in secoes)
                {
                    // Group paging restarts at 0 for every section. It does not start from a
                    // stored value, so ValidarId is what keeps groups from being added twice.
                    var inicioGrupo = 0;
                    GrupoResponse response;
                    do
                    {
                        authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Groups are requested per section, using that section's remote id.
                        response = clienteDados.Grupo(authResponse.accessToken, secao.idVarejoFacil, inicioGrupo).Result;
                        foreach (var item in response.items)
                        {
                            var grupo = _mapper.Map<Grupo>(item);

                            grupo.assinante = assinante;
                            grupo.idVarejoFacil = Convert.ToString(item.id);

                            // The duplicate check for groups also takes secaoId, so the same group
                            // id under a different section is judged separately.
                            if (_grupoRepositorio.ValidarId(grupo.idVarejoFacil, grupo.assinante, grupo.secaoId)) _grupoRepositorio.Adicionar(grupo);
                        }
                        inicioGrupo += response.count;
                    } while (inicioGrupo < response.total);
                }

                // Reloaded after the group loop, so groups added just now are included in the
                // subgroup pass.
                var grupos = _grupoRepositorio.ObterTodos().Result.Where(grupo => grupo.assinante == assinante).ToList();
                foreach (var grupo in grupos.ToList())
                {
                    var inicioSubGrupo = 0;
                    SubGrupoResponse response;
                    do
                    {
                        authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
                        // Subgroups are requested per group with the group's remote id and its
                        // secaoId converted to a string. Paging again starts at 0 for each group.
                        response = clienteDados.SubGrupo(authResponse.accessToken, grupo.idVarejoFacil, Convert.ToString(grupo.secaoId), inicioSubGrupo).Result;
                        foreach (var item in response.items)
                        {
                            var subgrupo = _mapper.Map<SubGrupo>(item);

                            subgrupo.assinante = assinante;
                            subgrupo.idVarejoFacil = Convert.ToString(item.id);
                            // A subgroup is added only when ValidarId returns true for its id,
                            // subscriber and section.
                            if (_subGrupoRepositorio.ValidarId(subgrupo.idVarejoFacil, subgrupo.assinante, subgrupo.secaoId)) _subGrupoRepositorio.Adicionar(subgrupo);
                        }

                        // Advances by the returned count for this group's subgroup pages.
                        inicioSubGrupo += response.count;
                    } while (inicioSubGrupo < response.total);
                }
            }
			catch (Exception ex)
			{
				// One message is recorded for the whole section, group and subgroup pass. The
				// sales section still runs.
				erros.Add(ex.Message);
			}

            //Venda Cupom Fiscal
            try
			{
				// Sales page from the sales repository's stored value, in pages of 250.
				int inicio = _vendaRepositorio.PegarUltimoValor(assinante); //obtem o ultimo id do assinante na tabela
				VendaResponse resposta;

				//atribue ao primeiro id
				do
				{
					authResponse = ApiRoutes.auth(clienteAutenticacao, usuario, senha);
					// The 250 page size is passed with every request.
					resposta = clienteDados.VendaCuponFiscal(authResponse.accessToken, inicio, 250).Result;

					foreach (var item in resposta.items)
					{
						var venda = new Venda();
						venda.assinante = assinante;
					    venda.idVarejoFacil = item.id;

						venda.data = item.data;
						venda.lojaId = item.lojaId;
						// Looks up the CNPJ of the store the sale belongs to for this subscriber,
						// from the stores stored earlier in this method or on earlier runs. It is
						// converted to a 64-bit integer, so any leading zeros in the CNPJ are not
						// kept.
						venda.lojaCNPJ = Convert.ToInt64(_lojaRepositorio.PegarCNPJ(item.lojaId, assinante));
						venda.valor = item.valor;
						venda.acrescimo = item.acrescimo;
						venda.desconto = item.desconto;
						venda.qtdUnidadesCanceladas = item.qtdUnidadesCanceladas;
						venda.valorItensCancelados = item.valorItensCancelados;
						venda.dataVenda = item.dataVenda;
						venda.hora = item.hora;
						venda.cancelada = item.cancelada;
						// The subscriber's CNPJ is converted to a 64-bit integer the same way,
						// which also drops any leading zeros.
						venda.assinanteCNPJ = Convert.ToInt64(assinante.cnpj);
						venda.assinante = assinante;
					    
					    if (item.itensVenda != null)
					    {
					        foreach (var itemVendaResponse in item.itensVenda)
					        {
					            var itemVenda = _mapper.Map<ItemVenda>(itemVendaResponse);
					            // Each sale item keeps its remote id in ItemVendaId.
					            itemVenda.ItemVendaId = itemVendaResponse.id;
					            // Each item also records the remote id of its sale.
					            itemVenda.idVarejoFacilVenda = venda.idVarejoFacil;
					            // Setting id to 0 leaves the item's local key to the database.
					            itemVenda.id = 0;

                                venda.itensVenda.Add(itemVenda);
					        }
					    }
                        

                        // The sale goes to the repository together with all of its items.
                        _vendaRepositorio.Adicionar(venda);
                    }

					// Advances by the returned count until the reported total is reached.
					inicio += resposta.count;
				} while (inicio < resposta.total);
			}
			catch (Exception ex)
			{ 
                // This is the last section, and its failure is recorded like the others, so the
                // final answer can report it.
                erros.Add(ex.Message);
			}

            // Returns 200 with no body when every section worked; otherwise 400 with the messages
            // of the sections that failed.
            return erros.Count == 0 ? Ok() : BadRequest(erros);
        }
    }
}
