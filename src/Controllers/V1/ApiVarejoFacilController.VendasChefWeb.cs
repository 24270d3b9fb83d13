using APICalsarex.Contratos.V1.ChefWebRequests;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.Dominio.ObjetoDeValor.ConfigurationChefWeb;
using APICalsarex.InterfaceConsumoChefWeb;
using Microsoft.AspNetCore.Mvc;
using Refit;
using System;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Imports sales for one store, one day window at a time, from the day returned by
        /// BuscarUltimaData up to the current day. The other three endpoints repeat this flow and
        /// differ only in the store name passed to BuscarUltimaData and the CodigoLoja sent to
        /// Venda. Those two values must stay paired, or one store's sales get fetched from another
        /// store's last date.
        /// </summary>
        [HttpGet("api/CapaVenda/ListPorDataIntegracaoChefWeb/IGUATEMI")]
        public ActionResult VendaIGUATEMI()
        {
            // Valor de Data Inicial
            var dataInicial = _vendaChefWebRepositorio.BuscarUltimaData("SAL E BRASA IGUATEMI");

            // Valor de Data Final
            var dataAtual = dataInicial;
            // The window is [start, start + 1 day). If the last saved date is 10 Mar 00:00, the
            // first request asks for 10 Mar to 11 Mar. The last saved day is fetched again on
            // purpose, and ValidarId below keeps its sales from being stored twice.
            var dataFinal = dataAtual.AddDays(1);
            try
            {
                // Consumindo API ChefWeb
                var configuracaoChefWeb = new CongifurationChefWeb
                {
                    Chave = "Chave",
                    NumeroSerialLoja = "NUMERO_SERIAL_LOJA",
                    Senha = "SENHA",
                    UrlBase = _configuration["ChefWeb:UrlBase"],
                    Usuario = "integrador"
                };

                // A do/while always fetches at least one window, even when start + 1 day is
                // already later than now. Then the loop ends after that single pass. With the last
                // date at 10 Mar 00:00 and now at 12 Mar 15:00, it fetches 10–11 and 11–12, then
                // stops because the next end (13 Mar) is past now. The current, unfinished day is
                // picked up by a later call.
                do
                {
                    // Consumindo API ChefWeb - Auth
                    var clienteChefWeb = RestService.For<IAPIChefWeb>(configuracaoChefWeb.UrlBase);

                    // A new token is requested for every day window, so each request to Venda
                    // carries a fresh login. .Result blocks until the call completes. A failed
                    // login or HTTP error surfaces as an exception, usually wrapped in an
                    // AggregateException, and ends the whole run in the catch below.
                    var login = clienteChefWeb.Auth(new UsuarioChefWeb
                    {
                        Usuario = configuracaoChefWeb.Usuario,
                        Senha = configuracaoChefWeb.Senha,
                        Chave = configuracaoChefWeb.Chave,
                        NumeroSerialLoja = configuracaoChefWeb.NumeroSerialLoja,
                    }).Result;

                    // Consumindo API ChefWeb - Venda
                    var vendas = clienteChefWeb.Venda(new VendaChefWebRequest
                    {
                        Token = login.Token,
                        CodigoLoja = "2",
                        DataInicialIntegracaoChefWeb = dataAtual,
                        DataFinalIntegracaoChefWeb = dataFinal
                    }).Result;

                    // Vendas must not be null. An empty list simply moves on to the next day. Each
                    // sale is mapped and saved on its own, so sales from earlier days and earlier
                    // items stay stored if a later one throws.
                    foreach (var item in vendas.Vendas)
                    {
                        // Vendas Capas
                        VendaChefWeb vendaChefWeb = new VendaChefWeb();
                        vendaChefWeb.ChaveSefaz = item.ChaveSefaz;
                        vendaChefWeb.DataMovimento = item.DataMovimento;
                        vendaChefWeb.DataRecebimento = item.DataRecebimento;
                        vendaChefWeb.id = item.id;
                        vendaChefWeb.IDSetorVenda = item.IDSetorVenda;
                        vendaChefWeb.ModeloFiscal = item.ModeloFiscal;
                        vendaChefWeb.NumeroCupom = item.NumeroCupom;
                        vendaChefWeb.NumeroNota = item.NumeroNota;
                        vendaChefWeb.ProtocoloAutorizacaoSefaz = item.ProtocoloAutorizacaoSefaz;
                        vendaChefWeb.QuantidadePessoas = item.QuantidadePessoas;
                        vendaChefWeb.SerieECF = item.SerieECF;
                        vendaChefWeb.SerieNota = item.SerieNota;
                        vendaChefWeb.SerieSAT = item.SerieSAT;
                        vendaChefWeb.statusNotaNFCe = item.statusNotaNFCe;
                        vendaChefWeb.StatusVenda = item.StatusVenda;
                        vendaChefWeb.SubSerieNota = item.SubSerieNota;
                        vendaChefWeb.Sucesso = item.Sucesso;

                        // Caixa Venda
                        CaixaChefWebVenda caixaChefWebVenda = new CaixaChefWebVenda();
                        // Caixa is read without a null check. A sale arriving without it throws
                        // here and stops the run for all remaining days. Loja and TotalizadorVenda
                        // are passed to AutoMapper as they are.
                        caixaChefWebVenda.Data = item.Caixa.Data;
                        caixaChefWebVenda.Numero = item.Caixa.Numero;
                        caixaChefWebVenda.NumeroFechamento = item.Caixa.NumeroFechamento;
                        caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(item.Caixa.Operador);
                        vendaChefWeb.Caixa = caixaChefWebVenda;

                        // Loja
                        vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(item.Loja);

                        // Totalizador Venda
                        vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(item.TotalizadorVenda);

                        // Comissoes
                        if (item.Comissoes != null)
                        {
                            // Comissoes, Pagamentos and Itens are optional in the response. A null
                            // list adds nothing, and the entity's own collections must already be
                            // created, since the code adds to them without creating them.
                            foreach (var comissao in item.Comissoes)
                            {
                                ComissoesChefWebVenda comissoesChefWebVenda = new ComissoesChefWebVenda();
                                comissoesChefWebVenda.Tipo = comissao.Tipo;
                                comissoesChefWebVenda.Valor = comissao.Valor;                               
                                comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(comissao.Funcionario);
                                vendaChefWeb.Comissoes.Add(comissoesChefWebVenda);
                            }
                        }

                        // Pagamentos
                        if (item.Pagamentos != null)
                        {
                            foreach (var pagamento in item.Pagamentos)
                            {
                                PagamentosChefWeb pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(pagamento);
                                vendaChefWeb.Pagamentos.Add(pagamentoChefWeb);
                            }
                        }

                        // Itens
                        if (item.Itens != null)
                        {
                            foreach (var itemVenda in item.Itens)
                            {
                                ItensChefWeb itensChefWeb = new ItensChefWeb();
                                itensChefWeb.CEST = itemVenda.CEST;
                                itensChefWeb.Cfop = itemVenda.Cfop;
                                itensChefWeb.Csosn = itemVenda.Csosn;
                                itensChefWeb.Cst = itemVenda.Cst;
                                itensChefWeb.quantidade = itemVenda.quantidade;
                                itensChefWeb.Status = itemVenda.Status;
                                itensChefWeb.Tributo = itemVenda.Tributo;
                                itensChefWeb.ValorAcrescimo = itemVenda.ValorAcrescimo;
                                itensChefWeb.ValorDesconto = itemVenda.ValorDesconto;
                                itensChefWeb.ValorTotal = itemVenda.ValorTotal;
                                itensChefWeb.ValorUnitario = itemVenda.ValorUnitario;
                                itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(itemVenda.Icms);
                                itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(itemVenda.PCofinsis);
                                itensChefWeb.Pis = _mapper.Map<PisChefWeb>(itemVenda.Pis);
                                itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(itemVenda.produto);
                                
                                vendaChefWeb.Itens.Add(itensChefWeb);
                            }
                        }

                        // ChaveSefaz and ProtocoloAutorizacaoSefaz together decide whether the
                        // sale is new. Re-reading the last saved day, or calling the endpoint
                        // twice, relies on this check to avoid duplicate rows.
                        if (_vendaChefWebRepositorio.ValidarId(vendaChefWeb.ChaveSefaz, vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            // Saving happens per sale, inside the loop. There is no single
                            // transaction for a day, so a failure mid-day leaves that day partly
                            // imported. The next run starts again from the last saved date and
                            // fills in the rest.
                            _vendaChefWebRepositorio.Adicionar(vendaChefWeb);
                        }
                    }
                    // Incremento de data
                    dataAtual = dataAtual.AddDays(1);
                    // Both ends move together, so every window stays exactly one day wide. The
                    // check against DateTime.Now uses the server's local clock.
                    dataFinal = dataFinal.AddDays(1);
                } while (dataFinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                // Any failure returns 400 with the full exception text, including the stack trace.
                // Whatever was saved before the failure is kept.
                return BadRequest(ex.ToString());
            }

            // 200 carries no body. It means every window up to today was fetched without an
            // exception, not that any sale was new.
            return Ok();
        }

        /// <summary>
        /// Same day-by-day import as the IGUATEMI endpoint, for store code "3". Here the last-date
        /// lookup runs inside the try, so a failure there also becomes a 400.
        /// </summary>
        [HttpGet("api/CapaVenda/ListPorDataIntegracaoChefWeb/FSA")]
        public ActionResult VendaFSA()
        {
            try
            {
                // Consumindo API ChefWeb
                var configuracaoChefWeb = new CongifurationChefWeb
                {
                    Chave = "Chave",
                    NumeroSerialLoja = "NUMERO_SERIAL_LOJA",
                    Senha = "SENHA",
                    UrlBase = _configuration["ChefWeb:UrlBase"],
                    Usuario = "integrador"
                };

                // Valor de Data Inicial
                var dataInicial = _vendaChefWebRepositorio.BuscarUltimaData("SB GRILL FSA");

                // Valor de Data Final
                var dataAtual = dataInicial;
                // One-day window starting at the last saved date. That day is re-fetched and
                // deduplicated by ValidarId.
                var dataFinal = dataAtual.AddDays(1);

                // Runs at least once. It stops when the next window's end passes DateTime.Now, so
                // the current partial day is left for a later call.
                do
                {
                    // Consumindo API ChefWeb - Auth
                    var clienteChefWeb = RestService.For<IAPIChefWeb>(configuracaoChefWeb.UrlBase);

                    // A fresh login for each day. A failed Task throws through .Result into the
                    // catch.
                    var login = clienteChefWeb.Auth(new UsuarioChefWeb
                    {
                        Usuario = configuracaoChefWeb.Usuario,
                        Senha = configuracaoChefWeb.Senha,
                        Chave = configuracaoChefWeb.Chave,
                        NumeroSerialLoja = configuracaoChefWeb.NumeroSerialLoja,
                    }).Result;

                    // Consumindo API ChefWeb - Venda
                    var vendas = clienteChefWeb.Venda(new VendaChefWebRequest
                    {
                        Token = login.Token,
                        CodigoLoja = "3",
                        DataInicialIntegracaoChefWeb = dataAtual,
                        DataFinalIntegracaoChefWeb = dataFinal
                    }).Result;

                    // Vendas must not be null. Each sale is converted and saved on its own.
                    foreach (var item in vendas.Vendas)
                    {
                        // Vendas Capas
                        VendaChefWeb vendaChefWeb = new VendaChefWeb();
                        vendaChefWeb.ChaveSefaz = item.ChaveSefaz;
                        vendaChefWeb.DataMovimento = item.DataMovimento;
                        vendaChefWeb.DataRecebimento = item.DataRecebimento;
                        vendaChefWeb.id = item.id;
                        vendaChefWeb.IDSetorVenda = item.IDSetorVenda;
                        vendaChefWeb.ModeloFiscal = item.ModeloFiscal;
                        vendaChefWeb.NumeroCupom = item.NumeroCupom;
                        vendaChefWeb.NumeroNota = item.NumeroNota;
                        vendaChefWeb.ProtocoloAutorizacaoSefaz = item.ProtocoloAutorizacaoSefaz;
                        vendaChefWeb.QuantidadePessoas = item.QuantidadePessoas;
                        vendaChefWeb.SerieECF = item.SerieECF;
                        vendaChefWeb.SerieNota = item.SerieNota;
                        vendaChefWeb.SerieSAT = item.SerieSAT;
                        vendaChefWeb.statusNotaNFCe = item.statusNotaNFCe;
                        vendaChefWeb.StatusVenda = item.StatusVenda;
                        vendaChefWeb.SubSerieNota = item.SubSerieNota;
                        vendaChefWeb.Sucesso = item.Sucesso;

                        // Caixa Venda
                        CaixaChefWebVenda caixaChefWebVenda = new CaixaChefWebVenda();
                        // Caixa is required here. A sale without it throws and ends the run.
                        caixaChefWebVenda.Data = item.Caixa.Data;
                        caixaChefWebVenda.Numero = item.Caixa.Numero;
                        caixaChefWebVenda.NumeroFechamento = item.Caixa.NumeroFechamento;
                        caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(item.Caixa.Operador);
                        vendaChefWeb.Caixa = caixaChefWebVenda;

                        // Loja
                        vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(item.Loja);

                        // Totalizador Venda
                        vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(item.TotalizadorVenda);

                        // Comissoes
                        if (item.Comissoes != null)
                        {
                            foreach (var comissao in item.Comissoes)
                            {
                                ComissoesChefWebVenda comissoesChefWebVenda = new ComissoesChefWebVenda();
                                comissoesChefWebVenda.Tipo = comissao.Tipo;
                                comissoesChefWebVenda.Valor = comissao.Valor;
                                comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(comissao.Funcionario);
                                vendaChefWeb.Comissoes.Add(comissoesChefWebVenda);
                            }
                        }

                        // Pagamentos
                        if (item.Pagamentos != null)
                        {
                            foreach (var pagamento in item.Pagamentos)
                            {
                                PagamentosChefWeb pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(pagamento);
                                vendaChefWeb.Pagamentos.Add(pagamentoChefWeb);
                            }
                        }

                        // Itens
                        if (item.Itens != null)
                        {
                            foreach (var itemVenda in item.Itens)
                            {
                                ItensChefWeb itensChefWeb = new ItensChefWeb();
                                itensChefWeb.CEST = itemVenda.CEST;
                                itensChefWeb.Cfop = itemVenda.Cfop;
                                itensChefWeb.Csosn = itemVenda.Csosn;
                                itensChefWeb.Cst = itemVenda.Cst;
                                itensChefWeb.quantidade = itemVenda.quantidade;
                                itensChefWeb.Status = itemVenda.Status;
                                itensChefWeb.Tributo = itemVenda.Tributo;
                                itensChefWeb.ValorAcrescimo = itemVenda.ValorAcrescimo;
                                itensChefWeb.ValorDesconto = itemVenda.ValorDesconto;
                                itensChefWeb.ValorTotal = itemVenda.ValorTotal;
                                itensChefWeb.ValorUnitario = itemVenda.ValorUnitario;
                                itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(itemVenda.Icms);
                                itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(itemVenda.PCofinsis);
                                itensChefWeb.Pis = _mapper.Map<PisChefWeb>(itemVenda.Pis);
                                itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(itemVenda.produto);

                                vendaChefWeb.Itens.Add(itensChefWeb);
                            }
                        }

                        // Only sales whose SEFAZ key and protocol are not yet stored get added.
                        if (_vendaChefWebRepositorio.ValidarId(vendaChefWeb.ChaveSefaz, vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(vendaChefWeb);
                        }
                    }
                    // Incremento de data
                    dataAtual = dataAtual.AddDays(1);
                    // Both ends advance together, keeping the window one day wide.
                    dataFinal = dataFinal.AddDays(1);
                } while (dataFinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                // Failure returns 400 with the exception text. Earlier saves remain.
                return BadRequest(ex.ToString());
            }
            return Ok();
        }

        /// <summary>
        /// Same day-by-day import for store code "4". Its last date comes from "SB GRILL SSA SHOP",
        /// and these two must stay paired.
        /// </summary>
        [HttpGet("api/CapaVenda/ListPorDataIntegracaoChefWeb/SSA")]
        public ActionResult VendaSSA()
        {
            try
            {
                // Consumindo API ChefWeb
                var configuracaoChefWeb = new CongifurationChefWeb
                {
                    Chave = "Chave",
                    NumeroSerialLoja = "NUMERO_SERIAL_LOJA",
                    Senha = "SENHA",
                    UrlBase = _configuration["ChefWeb:UrlBase"],
                    Usuario = "integrador"
                };

                // Valor de Data Inicial
                var dataInicial = _vendaChefWebRepositorio.BuscarUltimaData("SB GRILL SSA SHOP");

                // Valor de Data Inicial
                var dataAtual = dataInicial;
                // One-day window starting at the last saved date, which is fetched again and
                // deduplicated.
                var dataFinal = dataAtual.AddDays(1);
     
                // Executes at least once and stops once the next end date is past DateTime.Now.
                do
                {
                    // Consumindo API ChefWeb - Auth
                    var clienteChefWeb = RestService.For<IAPIChefWeb>(configuracaoChefWeb.UrlBase);

                    // A new token per day. Errors raised through .Result are handled by the catch.
                    var login = clienteChefWeb.Auth(new UsuarioChefWeb
                    {
                        Usuario = configuracaoChefWeb.Usuario,
                        Senha = configuracaoChefWeb.Senha,
                        Chave = configuracaoChefWeb.Chave,
                        NumeroSerialLoja = configuracaoChefWeb.NumeroSerialLoja,
                    }).Result;

                    // Consumindo API ChefWeb - Venda
                    var vendas = clienteChefWeb.Venda(new VendaChefWebRequest
                    {
                        Token = login.Token,
                        CodigoLoja = "4",
                        DataInicialIntegracaoChefWeb = dataAtual,
                        DataFinalIntegracaoChefWeb = dataFinal
                    }).Result;

                    // A null Vendas throws. An empty one just advances to the next day.
                    foreach (var item in vendas.Vendas)
                    {
                        // Vendas Capas
                        VendaChefWeb vendaChefWeb = new VendaChefWeb();
                        vendaChefWeb.ChaveSefaz = item.ChaveSefaz;
                        vendaChefWeb.DataMovimento = item.DataMovimento;
                        vendaChefWeb.DataRecebimento = item.DataRecebimento;
                        vendaChefWeb.id = item.id;
                        vendaChefWeb.IDSetorVenda = item.IDSetorVenda;
                        vendaChefWeb.ModeloFiscal = item.ModeloFiscal;
                        vendaChefWeb.NumeroCupom = item.NumeroCupom;
                        vendaChefWeb.NumeroNota = item.NumeroNota;
                        vendaChefWeb.ProtocoloAutorizacaoSefaz = item.ProtocoloAutorizacaoSefaz;
                        vendaChefWeb.QuantidadePessoas = item.QuantidadePessoas;
                        vendaChefWeb.SerieECF = item.SerieECF;
                        vendaChefWeb.SerieNota = item.SerieNota;
                        vendaChefWeb.SerieSAT = item.SerieSAT;
                        vendaChefWeb.statusNotaNFCe = item.statusNotaNFCe;
                        vendaChefWeb.StatusVenda = item.StatusVenda;
                        vendaChefWeb.SubSerieNota = item.SubSerieNota;
                        vendaChefWeb.Sucesso = item.Sucesso;

                        // Caixa Venda
                        CaixaChefWebVenda caixaChefWebVenda = new CaixaChefWebVenda();
                        // Caixa must be present on every sale, or the run stops here.
                        caixaChefWebVenda.Data = item.Caixa.Data;
                        caixaChefWebVenda.Numero = item.Caixa.Numero;
                        caixaChefWebVenda.NumeroFechamento = item.Caixa.NumeroFechamento;
                        caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(item.Caixa.Operador);
                        vendaChefWeb.Caixa = caixaChefWebVenda;

                        // Loja
                        vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(item.Loja);

                        // Totalizador Venda
                        vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(item.TotalizadorVenda);

                        // Comissoes
                        if (item.Comissoes != null)
                        {
                            foreach (var comissao in item.Comissoes)
                            {
                                ComissoesChefWebVenda comissoesChefWebVenda = new ComissoesChefWebVenda();
                                comissoesChefWebVenda.Tipo = comissao.Tipo;
                                comissoesChefWebVenda.Valor = comissao.Valor;
                                comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(comissao.Funcionario);
                                vendaChefWeb.Comissoes.Add(comissoesChefWebVenda);
                            }
                        }

                        // Pagamentos
                        if (item.Pagamentos != null)
                        {
                            foreach (var pagamento in item.Pagamentos)
                            {
                                PagamentosChefWeb pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(pagamento);
                                vendaChefWeb.Pagamentos.Add(pagamentoChefWeb);
                            }
                        }

                        // Itens
                        if (item.Itens != null)
                        {
                            foreach (var itemVenda in item.Itens)
                            {
                                ItensChefWeb itensChefWeb = new ItensChefWeb();
                                itensChefWeb.CEST = itemVenda.CEST;
                                itensChefWeb.Cfop = itemVenda.Cfop;
                                itensChefWeb.Csosn = itemVenda.Csosn;
                                itensChefWeb.Cst = itemVenda.Cst;
                                itensChefWeb.quantidade = itemVenda.quantidade;
                                itensChefWeb.Status = itemVenda.Status;
                                itensChefWeb.Tributo = itemVenda.Tributo;
                                itensChefWeb.ValorAcrescimo = itemVenda.ValorAcrescimo;
                                itensChefWeb.ValorDesconto = itemVenda.ValorDesconto;
                                itensChefWeb.ValorTotal = itemVenda.ValorTotal;
                                itensChefWeb.ValorUnitario = itemVenda.ValorUnitario;
                                itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(itemVenda.Icms);
                                itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(itemVenda.PCofinsis);
                                itensChefWeb.Pis = _mapper.Map<PisChefWeb>(itemVenda.Pis);
                                itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(itemVenda.produto);

                                vendaChefWeb.Itens.Add(itensChefWeb);
                            }
                        }

                        // The SEFAZ key and authorization protocol decide whether the sale is
                        // already stored.
                        if (_vendaChefWebRepositorio.ValidarId(vendaChefWeb.ChaveSefaz, vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(vendaChefWeb);
                        }
                    }
                    // Incremento de data
                    dataAtual = dataAtual.AddDays(1);
                    // Both ends move by one day, so windows never overlap or leave gaps.
                    dataFinal = dataFinal.AddDays(1);
                } while (dataFinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                // Returns 400 with the full exception text. Sales saved earlier are kept.
                return BadRequest(ex.ToString());
            }
            return Ok();
        }

        /// <summary>
        /// Same day-by-day import for store code "5". Its last date comes from "SAL E BRASA NORTE
        /// SS", and these two must stay paired.
        /// </summary>
        [HttpGet("api/CapaVenda/ListPorDataIntegracaoChefWeb/NORTE")]
        public ActionResult VendaNORTE()
        {
            try
            {
                // Consumindo API ChefWeb
                var configuracaoChefWeb = new CongifurationChefWeb
                {
                    Chave = "Chave",
                    NumeroSerialLoja = "NUMERO_SERIAL_LOJA",
                    Senha = "SENHA",
                    UrlBase = _configuration["ChefWeb:UrlBase"],
                    Usuario = "integrador"
                };

                // Valor de Data Inicial
                var dataInicial = _vendaChefWebRepositorio.BuscarUltimaData("SAL E BRASA NORTE SS");

                // Valor de Data Inicial
                var dataAtual = dataInicial;
                // One-day window starting at the last saved date. That day is fetched again and
                // filtered by ValidarId.
                var dataFinal = dataAtual.AddDays(1);

                // Always fetches at least one window, then stops when the next end would be after
                // DateTime.Now.
                do
                {
                    // Consumindo API ChefWeb - Auth
                    var clienteChefWeb = RestService.For<IAPIChefWeb>(configuracaoChefWeb.UrlBase);

                    // Each day logs in again. A failed login throws via .Result and ends the run.
                    var login = clienteChefWeb.Auth(new UsuarioChefWeb
                    {
                        Usuario = configuracaoChefWeb.Usuario,
                        Senha = configuracaoChefWeb.Senha,
                        Chave = configuracaoChefWeb.Chave,
                        NumeroSerialLoja = configuracaoChefWeb.NumeroSerialLoja,
                    }).Result;

                    // Consumindo API ChefWeb - Venda
                    var vendas = clienteChefWeb.Venda(new VendaChefWebRequest
                    {
                        Token = login.Token,
                        CodigoLoja = "5",
                        DataInicialIntegracaoChefWeb = dataAtual,
                        DataFinalIntegracaoChefWeb = dataFinal
                    }).Result;

                    // Vendas must not be null. Each sale is saved independently of the others.
                    foreach (var item in vendas.Vendas)
                    {
                        // Vendas Capas
                        VendaChefWeb vendaChefWeb = new VendaChefWeb();
                        vendaChefWeb.ChaveSefaz = item.ChaveSefaz;
                        vendaChefWeb.DataMovimento = item.DataMovimento;
                        vendaChefWeb.DataRecebimento = item.DataRecebimento;
                        vendaChefWeb.id = item.id;
                        vendaChefWeb.IDSetorVenda = item.IDSetorVenda;
                        vendaChefWeb.ModeloFiscal = item.ModeloFiscal;
                        vendaChefWeb.NumeroCupom = item.NumeroCupom;
                        vendaChefWeb.NumeroNota = item.NumeroNota;
                        vendaChefWeb.ProtocoloAutorizacaoSefaz = item.ProtocoloAutorizacaoSefaz;
                        vendaChefWeb.QuantidadePessoas = item.QuantidadePessoas;
                        vendaChefWeb.SerieECF = item.SerieECF;
                        vendaChefWeb.SerieNota = item.SerieNota;
                        vendaChefWeb.SerieSAT = item.SerieSAT;
                        vendaChefWeb.statusNotaNFCe = item.statusNotaNFCe;
                        vendaChefWeb.StatusVenda = item.StatusVenda;
                        vendaChefWeb.SubSerieNota = item.SubSerieNota;
                        vendaChefWeb.Sucesso = item.Sucesso;

                        // Caixa Venda
                        CaixaChefWebVenda caixaChefWebVenda = new CaixaChefWebVenda();
                        // Caixa is read without a check. A missing one aborts the remaining days.
                        caixaChefWebVenda.Data = item.Caixa.Data;
                        caixaChefWebVenda.Numero = item.Caixa.Numero;
                        caixaChefWebVenda.NumeroFechamento = item.Caixa.NumeroFechamento;
                        caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(item.Caixa.Operador);
                        vendaChefWeb.Caixa = caixaChefWebVenda;

                        // Loja
                        vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(item.Loja);

                        // Totalizador Venda
                        vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(item.TotalizadorVenda);

                        // Comissoes
                        if (item.Comissoes != null)
                        {
                            foreach (var comissao in item.Comissoes)
                            {
                                ComissoesChefWebVenda comissoesChefWebVenda = new ComissoesChefWebVenda();
                                comissoesChefWebVenda.Tipo = comissao.Tipo;
                                comissoesChefWebVenda.Valor = comissao.Valor;
                                comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(comissao.Funcionario);
                                vendaChefWeb.Comissoes.Add(comissoesChefWebVenda);
                            }
                        }

                        // Pagamentos
                        if (item.Pagamentos != null)
                        {
                            foreach (var pagamento in item.Pagamentos)
                            {
                                PagamentosChefWeb pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(pagamento);
                                vendaChefWeb.Pagamentos.Add(pagamentoChefWeb);
                            }
                        }

                        // Itens
                        if (item.Itens != null)
                        {
                            foreach (var itemVenda in item.Itens)
                            {
                                ItensChefWeb itensChefWeb = new ItensChefWeb();
                                itensChefWeb.CEST = itemVenda.CEST;
                                itensChefWeb.Cfop = itemVenda.Cfop;
                                itensChefWeb.Csosn = itemVenda.Csosn;
                                itensChefWeb.Cst = itemVenda.Cst;
                                itensChefWeb.quantidade = itemVenda.quantidade;
                                itensChefWeb.Status = itemVenda.Status;
                                itensChefWeb.Tributo = itemVenda.Tributo;
                                itensChefWeb.ValorAcrescimo = itemVenda.ValorAcrescimo;
                                itensChefWeb.ValorDesconto = itemVenda.ValorDesconto;
                                itensChefWeb.ValorTotal = itemVenda.ValorTotal;
                                itensChefWeb.ValorUnitario = itemVenda.ValorUnitario;
                                itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(itemVenda.Icms);
                                itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(itemVenda.PCofinsis);
                                itensChefWeb.Pis = _mapper.Map<PisChefWeb>(itemVenda.Pis);
                                itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(itemVenda.produto);

                                vendaChefWeb.Itens.Add(itensChefWeb);
                            }
                        }

                        // Skips sales whose SEFAZ key and protocol are already stored, so repeated
                        // runs do not duplicate them.
                        if (_vendaChefWebRepositorio.ValidarId(vendaChefWeb.ChaveSefaz, vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(vendaChefWeb);
                        }
                    }
                    // Incremento de data
                    dataAtual = dataAtual.AddDays(1);
                    // Advancing both ends keeps every request exactly one day long.
                    dataFinal = dataFinal.AddDays(1);
                } while (dataFinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                // Any exception becomes a 400 with its text. Work saved before it stays in place.
                return BadRequest(ex.ToString());
            }
            // 200 with no body means all windows up to today were processed without an exception.
            return Ok();
        }
    }
}
