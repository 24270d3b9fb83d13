using APICalsarex.Contratos.V1;
using APICalsarex.Contratos.V1.ChefWebRequests;
using APICalsarex.Contratos.V1.ChefWebResponse;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.Dominio.ObjetoDeValor.ConfigurationChefWeb;
using APICalsarex.InterfaceConsumoChefWeb;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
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
            var _DataInicial = _vendaChefWebRepositorio.BuscarUltimaData("SAL E BRASA IGUATEMI");

            // Valor de Data Final
            var _DataAtual = _DataInicial;
            // The window is [start, start + 1 day). If the last saved date is 10 Mar 00:00, the
            // first request asks for 10 Mar to 11 Mar. The last saved day is fetched again on
            // purpose, and ValidarId below keeps its sales from being stored twice.
            var _DataFinal = _DataAtual.AddDays(1);
            try
            {
                // Consumindo API ChefWeb
                var _congifurationChefWeb = new CongifurationChefWeb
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
                    var _restService = RestService.For<IAPIChefWeb>(_congifurationChefWeb.UrlBase);

                    // A new token is requested for every day window, so each request to Venda
                    // carries a fresh login. .Result blocks until the call completes. A failed
                    // login or HTTP error surfaces as an exception, usually wrapped in an
                    // AggregateException, and ends the whole run in the catch below.
                    var _responseisLogged = _restService.Auth(new UsuarioChefWeb
                    {
                        Usuario = _congifurationChefWeb.Usuario,
                        Senha = _congifurationChefWeb.Senha,
                        Chave = _congifurationChefWeb.Chave,
                        NumeroSerialLoja = _congifurationChefWeb.NumeroSerialLoja,
                    }).Result;

                    // Consumindo API ChefWeb - Venda
                    var _resultVendas = _restService.Venda(new VendaChefWebRequest
                    {
                        Token = _responseisLogged.Token,
                        CodigoLoja = "2",
                        DataInicialIntegracaoChefWeb = _DataAtual,
                        DataFinalIntegracaoChefWeb = _DataFinal
                    }).Result;

                    // Vendas must not be null. An empty list simply moves on to the next day. Each
                    // sale is mapped and saved on its own, so sales from earlier days and earlier
                    // items stay stored if a later one throws.
                    foreach (var item in _resultVendas.Vendas)
                    {
                        // Vendas Capas
                        VendaChefWeb _vendaChefWeb = new VendaChefWeb();
                        _vendaChefWeb.ChaveSefaz = item.ChaveSefaz;
                        _vendaChefWeb.DataMovimento = item.DataMovimento;
                        _vendaChefWeb.DataRecebimento = item.DataRecebimento;
                        _vendaChefWeb.id = item.id;
                        _vendaChefWeb.IDSetorVenda = item.IDSetorVenda;
                        _vendaChefWeb.ModeloFiscal = item.ModeloFiscal;
                        _vendaChefWeb.NumeroCupom = item.NumeroCupom;
                        _vendaChefWeb.NumeroNota = item.NumeroNota;
                        _vendaChefWeb.ProtocoloAutorizacaoSefaz = item.ProtocoloAutorizacaoSefaz;
                        _vendaChefWeb.QuantidadePessoas = item.QuantidadePessoas;
                        _vendaChefWeb.SerieECF = item.SerieECF;
                        _vendaChefWeb.SerieNota = item.SerieNota;
                        _vendaChefWeb.SerieSAT = item.SerieSAT;
                        _vendaChefWeb.statusNotaNFCe = item.statusNotaNFCe;
                        _vendaChefWeb.StatusVenda = item.StatusVenda;
                        _vendaChefWeb.SubSerieNota = item.SubSerieNota;
                        _vendaChefWeb.Sucesso = item.Sucesso;

                        // Caixa Venda
                        CaixaChefWebVenda _caixaChefWebVenda = new CaixaChefWebVenda();
                        // Caixa is read without a null check. A sale arriving without it throws
                        // here and stops the run for all remaining days. Loja and TotalizadorVenda
                        // are passed to AutoMapper as they are.
                        _caixaChefWebVenda.Data = item.Caixa.Data;
                        _caixaChefWebVenda.Numero = item.Caixa.Numero;
                        _caixaChefWebVenda.NumeroFechamento = item.Caixa.NumeroFechamento;
                        _caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(item.Caixa.Operador);
                        _vendaChefWeb.Caixa = _caixaChefWebVenda;

                        // Loja
                        _vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(item.Loja);

                        // Totalizador Venda
                        _vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(item.TotalizadorVenda);

                        // Comissoes
                        if (item.Comissoes != null)
                        {
                            // Comissoes, Pagamentos and Itens are optional in the response. A null
                            // list adds nothing, and the entity's own collections must already be
                            // created, since the code adds to them without creating them.
                            foreach (var a in item.Comissoes)
                            {
                                ComissoesChefWebVenda _comissoesChefWebVenda = new ComissoesChefWebVenda();
                                _comissoesChefWebVenda.Tipo = a.Tipo;
                                _comissoesChefWebVenda.Valor = a.Valor;                               
                                _comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(a.Funcionario);
                                _vendaChefWeb.Comissoes.Add(_comissoesChefWebVenda);
                            }
                        }

                        // Pagamentos
                        if (item.Pagamentos != null)
                        {
                            foreach (var p in item.Pagamentos)
                            {
                                PagamentosChefWeb _pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(p);
                                _vendaChefWeb.Pagamentos.Add(_pagamentoChefWeb);
                            }
                        }

                        // Itens
                        if (item.Itens != null)
                        {
                            foreach (var i in item.Itens)
                            {
                                ItensChefWeb _itensChefWeb = new ItensChefWeb();
                                _itensChefWeb.CEST = i.CEST;
                                _itensChefWeb.Cfop = i.Cfop;
                                _itensChefWeb.Csosn = i.Csosn;
                                _itensChefWeb.Cst = i.Cst;
                                _itensChefWeb.quantidade = i.quantidade;
                                _itensChefWeb.Status = i.Status;
                                _itensChefWeb.Tributo = i.Tributo;
                                _itensChefWeb.ValorAcrescimo = i.ValorAcrescimo;
                                _itensChefWeb.ValorDesconto = i.ValorDesconto;
                                _itensChefWeb.ValorTotal = i.ValorTotal;
                                _itensChefWeb.ValorUnitario = i.ValorUnitario;
                                _itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(i.Icms);
                                _itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(i.PCofinsis);
                                _itensChefWeb.Pis = _mapper.Map<PisChefWeb>(i.Pis);
                                _itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(i.produto);
                                
                                _vendaChefWeb.Itens.Add(_itensChefWeb);
                            }
                        }

                        // ChaveSefaz and ProtocoloAutorizacaoSefaz together decide whether the
                        // sale is new. Re-reading the last saved day, or calling the endpoint
                        // twice, relies on this check to avoid duplicate rows.
                        if (_vendaChefWebRepositorio.ValidarId(_vendaChefWeb.ChaveSefaz, _vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            // Saving happens per sale, inside the loop. There is no single
                            // transaction for a day, so a failure mid-day leaves that day partly
                            // imported. The next run starts again from the last saved date and
                            // fills in the rest.
                            _vendaChefWebRepositorio.Adicionar(_vendaChefWeb);
                        }
                    }
                    // Incremento de data
                    _DataAtual = _DataAtual.AddDays(1);
                    // Both ends move together, so every window stays exactly one day wide. The
                    // check against DateTime.Now uses the server's local clock.
                    _DataFinal = _DataFinal.AddDays(1);
                } while (_DataFinal <= DateTime.Now);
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
                var _congifurationChefWeb = new CongifurationChefWeb
                {
                    Chave = "Chave",
                    NumeroSerialLoja = "NUMERO_SERIAL_LOJA",
                    Senha = "SENHA",
                    UrlBase = _configuration["ChefWeb:UrlBase"],
                    Usuario = "integrador"
                };

                // Valor de Data Inicial
                var _DataInicialRequest = _vendaChefWebRepositorio.BuscarUltimaData("SB GRILL FSA");

                // Valor de Data Final
                var _DataInicial = _DataInicialRequest;
                // One-day window starting at the last saved date. That day is re-fetched and
                // deduplicated by ValidarId.
                var _DataFinal = _DataInicial.AddDays(1);

                // Runs at least once. It stops when the next window's end passes DateTime.Now, so
                // the current partial day is left for a later call.
                do
                {
                    // Consumindo API ChefWeb - Auth
                    var _restService = RestService.For<IAPIChefWeb>(_congifurationChefWeb.UrlBase);

                    // A fresh login for each day. A failed Task throws through .Result into the
                    // catch.
                    var _responseisLogged = _restService.Auth(new UsuarioChefWeb
                    {
                        Usuario = _congifurationChefWeb.Usuario,
                        Senha = _congifurationChefWeb.Senha,
                        Chave = _congifurationChefWeb.Chave,
                        NumeroSerialLoja = _congifurationChefWeb.NumeroSerialLoja,
                    }).Result;

                    // Consumindo API ChefWeb - Venda
                    var _resultVendas = _restService.Venda(new VendaChefWebRequest
                    {
                        Token = _responseisLogged.Token,
                        CodigoLoja = "3",
                        DataInicialIntegracaoChefWeb = _DataInicial,
                        DataFinalIntegracaoChefWeb = _DataFinal
                    }).Result;

                    // Vendas must not be null. Each sale is converted and saved on its own.
                    foreach (var item in _resultVendas.Vendas)
                    {
                        // Vendas Capas
                        VendaChefWeb _vendaChefWeb = new VendaChefWeb();
                        _vendaChefWeb.ChaveSefaz = item.ChaveSefaz;
                        _vendaChefWeb.DataMovimento = item.DataMovimento;
                        _vendaChefWeb.DataRecebimento = item.DataRecebimento;
                        _vendaChefWeb.id = item.id;
                        _vendaChefWeb.IDSetorVenda = item.IDSetorVenda;
                        _vendaChefWeb.ModeloFiscal = item.ModeloFiscal;
                        _vendaChefWeb.NumeroCupom = item.NumeroCupom;
                        _vendaChefWeb.NumeroNota = item.NumeroNota;
                        _vendaChefWeb.ProtocoloAutorizacaoSefaz = item.ProtocoloAutorizacaoSefaz;
                        _vendaChefWeb.QuantidadePessoas = item.QuantidadePessoas;
                        _vendaChefWeb.SerieECF = item.SerieECF;
                        _vendaChefWeb.SerieNota = item.SerieNota;
                        _vendaChefWeb.SerieSAT = item.SerieSAT;
                        _vendaChefWeb.statusNotaNFCe = item.statusNotaNFCe;
                        _vendaChefWeb.StatusVenda = item.StatusVenda;
                        _vendaChefWeb.SubSerieNota = item.SubSerieNota;
                        _vendaChefWeb.Sucesso = item.Sucesso;

                        // Caixa Venda
                        CaixaChefWebVenda _caixaChefWebVenda = new CaixaChefWebVenda();
                        // Caixa is required here. A sale without it throws and ends the run.
                        _caixaChefWebVenda.Data = item.Caixa.Data;
                        _caixaChefWebVenda.Numero = item.Caixa.Numero;
                        _caixaChefWebVenda.NumeroFechamento = item.Caixa.NumeroFechamento;
                        _caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(item.Caixa.Operador);
                        _vendaChefWeb.Caixa = _caixaChefWebVenda;

                        // Loja
                        _vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(item.Loja);

                        // Totalizador Venda
                        _vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(item.TotalizadorVenda);

                        // Comissoes
                        if (item.Comissoes != null)
                        {
                            foreach (var a in item.Comissoes)
                            {
                                ComissoesChefWebVenda _comissoesChefWebVenda = new ComissoesChefWebVenda();
                                _comissoesChefWebVenda.Tipo = a.Tipo;
                                _comissoesChefWebVenda.Valor = a.Valor;
                                _comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(a.Funcionario);
                                _vendaChefWeb.Comissoes.Add(_comissoesChefWebVenda);
                            }
                        }

                        // Pagamentos
                        if (item.Pagamentos != null)
                        {
                            foreach (var p in item.Pagamentos)
                            {
                                PagamentosChefWeb _pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(p);
                                _vendaChefWeb.Pagamentos.Add(_pagamentoChefWeb);
                            }
                        }

                        // Itens
                        if (item.Itens != null)
                        {
                            foreach (var i in item.Itens)
                            {
                                ItensChefWeb _itensChefWeb = new ItensChefWeb();
                                _itensChefWeb.CEST = i.CEST;
                                _itensChefWeb.Cfop = i.Cfop;
                                _itensChefWeb.Csosn = i.Csosn;
                                _itensChefWeb.Cst = i.Cst;
                                _itensChefWeb.quantidade = i.quantidade;
                                _itensChefWeb.Status = i.Status;
                                _itensChefWeb.Tributo = i.Tributo;
                                _itensChefWeb.ValorAcrescimo = i.ValorAcrescimo;
                                _itensChefWeb.ValorDesconto = i.ValorDesconto;
                                _itensChefWeb.ValorTotal = i.ValorTotal;
                                _itensChefWeb.ValorUnitario = i.ValorUnitario;
                                _itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(i.Icms);
                                _itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(i.PCofinsis);
                                _itensChefWeb.Pis = _mapper.Map<PisChefWeb>(i.Pis);
                                _itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(i.produto);

                                _vendaChefWeb.Itens.Add(_itensChefWeb);
                            }
                        }

                        // Only sales whose SEFAZ key and protocol are not yet stored get added.
                        if (_vendaChefWebRepositorio.ValidarId(_vendaChefWeb.ChaveSefaz, _vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(_vendaChefWeb);
                        }
                    }
                    // Incremento de data
                    _DataInicial = _DataInicial.AddDays(1);
                    // Both ends advance together, keeping the window one day wide.
                    _DataFinal = _DataFinal.AddDays(1);
                } while (_DataFinal <= DateTime.Now);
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
                var _congifurationChefWeb = new CongifurationChefWeb
                {
                    Chave = "Chave",
                    NumeroSerialLoja = "NUMERO_SERIAL_LOJA",
                    Senha = "SENHA",
                    UrlBase = _configuration["ChefWeb:UrlBase"],
                    Usuario = "integrador"
                };

                // Valor de Data Inicial
                var _DataInicialRequest = _vendaChefWebRepositorio.BuscarUltimaData("SB GRILL SSA SHOP");

                // Valor de Data Inicial
                var _DataInicial = _DataInicialRequest;
                // One-day window starting at the last saved date, which is fetched again and
                // deduplicated.
                var _DataFinal = _DataInicial.AddDays(1);
     
                // Executes at least once and stops once the next end date is past DateTime.Now.
                do
                {
                    // Consumindo API ChefWeb - Auth
                    var _restService = RestService.For<IAPIChefWeb>(_congifurationChefWeb.UrlBase);

                    // A new token per day. Errors raised through .Result are handled by the catch.
                    var _responseisLogged = _restService.Auth(new UsuarioChefWeb
                    {
                        Usuario = _congifurationChefWeb.Usuario,
                        Senha = _congifurationChefWeb.Senha,
                        Chave = _congifurationChefWeb.Chave,
                        NumeroSerialLoja = _congifurationChefWeb.NumeroSerialLoja,
                    }).Result;

                    // Consumindo API ChefWeb - Venda
                    var _resultVendas = _restService.Venda(new VendaChefWebRequest
                    {
                        Token = _responseisLogged.Token,
                        CodigoLoja = "4",
                        DataInicialIntegracaoChefWeb = _DataInicial,
                        DataFinalIntegracaoChefWeb = _DataFinal
                    }).Result;

                    // A null Vendas throws. An empty one just advances to the next day.
                    foreach (var item in _resultVendas.Vendas)
                    {
                        // Vendas Capas
                        VendaChefWeb _vendaChefWeb = new VendaChefWeb();
                        _vendaChefWeb.ChaveSefaz = item.ChaveSefaz;
                        _vendaChefWeb.DataMovimento = item.DataMovimento;
                        _vendaChefWeb.DataRecebimento = item.DataRecebimento;
                        _vendaChefWeb.id = item.id;
                        _vendaChefWeb.IDSetorVenda = item.IDSetorVenda;
                        _vendaChefWeb.ModeloFiscal = item.ModeloFiscal;
                        _vendaChefWeb.NumeroCupom = item.NumeroCupom;
                        _vendaChefWeb.NumeroNota = item.NumeroNota;
                        _vendaChefWeb.ProtocoloAutorizacaoSefaz = item.ProtocoloAutorizacaoSefaz;
                        _vendaChefWeb.QuantidadePessoas = item.QuantidadePessoas;
                        _vendaChefWeb.SerieECF = item.SerieECF;
                        _vendaChefWeb.SerieNota = item.SerieNota;
                        _vendaChefWeb.SerieSAT = item.SerieSAT;
                        _vendaChefWeb.statusNotaNFCe = item.statusNotaNFCe;
                        _vendaChefWeb.StatusVenda = item.StatusVenda;
                        _vendaChefWeb.SubSerieNota = item.SubSerieNota;
                        _vendaChefWeb.Sucesso = item.Sucesso;

                        // Caixa Venda
                        CaixaChefWebVenda _caixaChefWebVenda = new CaixaChefWebVenda();
                        // Caixa must be present on every sale, or the run stops here.
                        _caixaChefWebVenda.Data = item.Caixa.Data;
                        _caixaChefWebVenda.Numero = item.Caixa.Numero;
                        _caixaChefWebVenda.NumeroFechamento = item.Caixa.NumeroFechamento;
                        _caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(item.Caixa.Operador);
                        _vendaChefWeb.Caixa = _caixaChefWebVenda;

                        // Loja
                        _vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(item.Loja);

                        // Totalizador Venda
                        _vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(item.TotalizadorVenda);

                        // Comissoes
                        if (item.Comissoes != null)
                        {
                            foreach (var a in item.Comissoes)
                            {
                                ComissoesChefWebVenda _comissoesChefWebVenda = new ComissoesChefWebVenda();
                                _comissoesChefWebVenda.Tipo = a.Tipo;
                                _comissoesChefWebVenda.Valor = a.Valor;
                                _comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(a.Funcionario);
                                _vendaChefWeb.Comissoes.Add(_comissoesChefWebVenda);
                            }
                        }

                        // Pagamentos
                        if (item.Pagamentos != null)
                        {
                            foreach (var p in item.Pagamentos)
                            {
                                PagamentosChefWeb _pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(p);
                                _vendaChefWeb.Pagamentos.Add(_pagamentoChefWeb);
                            }
                        }

                        // Itens
                        if (item.Itens != null)
                        {
                            foreach (var i in item.Itens)
                            {
                                ItensChefWeb _itensChefWeb = new ItensChefWeb();
                                _itensChefWeb.CEST = i.CEST;
                                _itensChefWeb.Cfop = i.Cfop;
                                _itensChefWeb.Csosn = i.Csosn;
                                _itensChefWeb.Cst = i.Cst;
                                _itensChefWeb.quantidade = i.quantidade;
                                _itensChefWeb.Status = i.Status;
                                _itensChefWeb.Tributo = i.Tributo;
                                _itensChefWeb.ValorAcrescimo = i.ValorAcrescimo;
                                _itensChefWeb.ValorDesconto = i.ValorDesconto;
                                _itensChefWeb.ValorTotal = i.ValorTotal;
                                _itensChefWeb.ValorUnitario = i.ValorUnitario;
                                _itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(i.Icms);
                                _itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(i.PCofinsis);
                                _itensChefWeb.Pis = _mapper.Map<PisChefWeb>(i.Pis);
                                _itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(i.produto);

                                _vendaChefWeb.Itens.Add(_itensChefWeb);
                            }
                        }

                        // The SEFAZ key and authorization protocol decide whether the sale is
                        // already stored.
                        if (_vendaChefWebRepositorio.ValidarId(_vendaChefWeb.ChaveSefaz, _vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(_vendaChefWeb);
                        }
                    }
                    // Incremento de data
                    _DataInicial = _DataInicial.AddDays(1);
                    // Both ends move by one day, so windows never overlap or leave gaps.
                    _DataFinal = _DataFinal.AddDays(1);
                } while (_DataFinal <= DateTime.Now);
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
                var _congifurationChefWeb = new CongifurationChefWeb
                {
                    Chave = "Chave",
                    NumeroSerialLoja = "NUMERO_SERIAL_LOJA",
                    Senha = "SENHA",
                    UrlBase = _configuration["ChefWeb:UrlBase"],
                    Usuario = "integrador"
                };

                // Valor de Data Inicial
                var _DataInicialRequest = _vendaChefWebRepositorio.BuscarUltimaData("SAL E BRASA NORTE SS");

                // Valor de Data Inicial
                var _DataInicial = _DataInicialRequest;
                // One-day window starting at the last saved date. That day is fetched again and
                // filtered by ValidarId.
                var _DataFinal = _DataInicial.AddDays(1);

                // Always fetches at least one window, then stops when the next end would be after
                // DateTime.Now.
                do
                {
                    // Consumindo API ChefWeb - Auth
                    var _restService = RestService.For<IAPIChefWeb>(_congifurationChefWeb.UrlBase);

                    // Each day logs in again. A failed login throws via .Result and ends the run.
                    var _responseisLogged = _restService.Auth(new UsuarioChefWeb
                    {
                        Usuario = _congifurationChefWeb.Usuario,
                        Senha = _congifurationChefWeb.Senha,
                        Chave = _congifurationChefWeb.Chave,
                        NumeroSerialLoja = _congifurationChefWeb.NumeroSerialLoja,
                    }).Result;

                    // Consumindo API ChefWeb - Venda
                    var _resultVendas = _restService.Venda(new VendaChefWebRequest
                    {
                        Token = _responseisLogged.Token,
                        CodigoLoja = "5",
                        DataInicialIntegracaoChefWeb = _DataInicial,
                        DataFinalIntegracaoChefWeb = _DataFinal
                    }).Result;

                    // Vendas must not be null. Each sale is saved independently of the others.
                    foreach (var item in _resultVendas.Vendas)
                    {
                        // Vendas Capas
                        VendaChefWeb _vendaChefWeb = new VendaChefWeb();
                        _vendaChefWeb.ChaveSefaz = item.ChaveSefaz;
                        _vendaChefWeb.DataMovimento = item.DataMovimento;
                        _vendaChefWeb.DataRecebimento = item.DataRecebimento;
                        _vendaChefWeb.id = item.id;
                        _vendaChefWeb.IDSetorVenda = item.IDSetorVenda;
                        _vendaChefWeb.ModeloFiscal = item.ModeloFiscal;
                        _vendaChefWeb.NumeroCupom = item.NumeroCupom;
                        _vendaChefWeb.NumeroNota = item.NumeroNota;
                        _vendaChefWeb.ProtocoloAutorizacaoSefaz = item.ProtocoloAutorizacaoSefaz;
                        _vendaChefWeb.QuantidadePessoas = item.QuantidadePessoas;
                        _vendaChefWeb.SerieECF = item.SerieECF;
                        _vendaChefWeb.SerieNota = item.SerieNota;
                        _vendaChefWeb.SerieSAT = item.SerieSAT;
                        _vendaChefWeb.statusNotaNFCe = item.statusNotaNFCe;
                        _vendaChefWeb.StatusVenda = item.StatusVenda;
                        _vendaChefWeb.SubSerieNota = item.SubSerieNota;
                        _vendaChefWeb.Sucesso = item.Sucesso;

                        // Caixa Venda
                        CaixaChefWebVenda _caixaChefWebVenda = new CaixaChefWebVenda();
                        // Caixa is read without a check. A missing one aborts the remaining days.
                        _caixaChefWebVenda.Data = item.Caixa.Data;
                        _caixaChefWebVenda.Numero = item.Caixa.Numero;
                        _caixaChefWebVenda.NumeroFechamento = item.Caixa.NumeroFechamento;
                        _caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(item.Caixa.Operador);
                        _vendaChefWeb.Caixa = _caixaChefWebVenda;

                        // Loja
                        _vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(item.Loja);

                        // Totalizador Venda
                        _vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(item.TotalizadorVenda);

                        // Comissoes
                        if (item.Comissoes != null)
                        {
                            foreach (var a in item.Comissoes)
                            {
                                ComissoesChefWebVenda _comissoesChefWebVenda = new ComissoesChefWebVenda();
                                _comissoesChefWebVenda.Tipo = a.Tipo;
                                _comissoesChefWebVenda.Valor = a.Valor;
                                _comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(a.Funcionario);
                                _vendaChefWeb.Comissoes.Add(_comissoesChefWebVenda);
                            }
                        }

                        // Pagamentos
                        if (item.Pagamentos != null)
                        {
                            foreach (var p in item.Pagamentos)
                            {
                                PagamentosChefWeb _pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(p);
                                _vendaChefWeb.Pagamentos.Add(_pagamentoChefWeb);
                            }
                        }

                        // Itens
                        if (item.Itens != null)
                        {
                            foreach (var i in item.Itens)
                            {
                                ItensChefWeb _itensChefWeb = new ItensChefWeb();
                                _itensChefWeb.CEST = i.CEST;
                                _itensChefWeb.Cfop = i.Cfop;
                                _itensChefWeb.Csosn = i.Csosn;
                                _itensChefWeb.Cst = i.Cst;
                                _itensChefWeb.quantidade = i.quantidade;
                                _itensChefWeb.Status = i.Status;
                                _itensChefWeb.Tributo = i.Tributo;
                                _itensChefWeb.ValorAcrescimo = i.ValorAcrescimo;
                                _itensChefWeb.ValorDesconto = i.ValorDesconto;
                                _itensChefWeb.ValorTotal = i.ValorTotal;
                                _itensChefWeb.ValorUnitario = i.ValorUnitario;
                                _itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(i.Icms);
                                _itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(i.PCofinsis);
                                _itensChefWeb.Pis = _mapper.Map<PisChefWeb>(i.Pis);
                                _itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(i.produto);

                                _vendaChefWeb.Itens.Add(_itensChefWeb);
                            }
                        }

                        // Skips sales whose SEFAZ key and protocol are already stored, so repeated
                        // runs do not duplicate them.
                        if (_vendaChefWebRepositorio.ValidarId(_vendaChefWeb.ChaveSefaz, _vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(_vendaChefWeb);
                        }
                    }
                    // Incremento de data
                    _DataInicial = _DataInicial.AddDays(1);
                    // Advancing both ends keeps every request exactly one day long.
                    _DataFinal = _DataFinal.AddDays(1);
                } while (_DataFinal <= DateTime.Now);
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
