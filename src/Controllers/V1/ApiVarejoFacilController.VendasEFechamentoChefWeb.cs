/*
 * Pulls sales and cash-register closings from the ChefWeb service through a Refit client and
 * stores the new ones through repositories. Each endpoint asks its repository for the last stored
 * date. It then walks forward in fixed windows (one day for sales, thirty days for closings) until
 * a window would end after the current time, logging in again and fetching one window on each
 * pass. Every received record is copied by hand into a domain entity, with nested parts mapped
 * through AutoMapper, and is added only when the repository's ValidarId accepts it. All remote
 * calls block on .Result, and any exception ends the run with a 400 carrying its message.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Refit;
using APICalsarex.Contratos.V1.ChefWebRequests;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.InterfaceConsumoChefWeb;
using APICalsarex.Dominio.ObjetoDeValor.ConfigurationChefWeb;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Imports one store's sales (ChefWeb store code 6) day by day, starting from the last date
        /// the sales repository holds for this store's name, and returns 200 with no body once
        /// every window has been processed.
        /// </summary>
        [HttpGet("api/CapaVenda/ListPorDataIntegracaoChefWeb/BELAVISTA")]
        public ActionResult VendaBELAVISTA()
        {
            try
            {
                // Settings are built on each request; only UrlBase is read from configuration
                // (ChefWeb:UrlBase), and the other login fields are set inline.
                var configuracaoChefWeb = new CongifurationChefWeb { Chave = "Chave", NumeroSerialLoja = "<NUMERO_SERIAL_LOJA>", Senha = "<SENHA>", UrlBase = _configuration["ChefWeb:UrlBase"], Usuario = "integrador" };
                // The resume point is looked up by store name, and the first window starts exactly
                // there, so it may overlap sales fetched by an earlier run.
                DateTime dataInicial = _vendaChefWebRepositorio.BuscarUltimaData("SAL E BRASA HORTO BELA VISTA");
                DateTime dataAtual = dataInicial;
                // Windows are one day wide and the next one starts where this one ends. Example:
                // if the last date is exactly three days before now, the loop requests days
                // -3..-2, -2..-1 and -1..0, then dataFinal moves one day past now and the loop
                // stops.
                DateTime dataFinal = dataAtual.AddDays(1);
                // A do-while runs its body before testing, so at least one request is made, even
                // when the stored date is already within a day of now or later.
                do
                {
                    // A new Refit client and a new login are created on every pass, so each window
                    // is fetched with a newly issued token.
                    var clienteChefWeb = RestService.For<IAPIChefWeb>(configuracaoChefWeb.UrlBase);
                    // .Result blocks the request thread until ChefWeb answers; a failed call
                    // surfaces as an AggregateException, and that exception's message is what the
                    // catch returns.
                    var login = clienteChefWeb.Auth(new UsuarioChefWeb { Usuario = configuracaoChefWeb.Usuario, Senha = configuracaoChefWeb.Senha, Chave = configuracaoChefWeb.Chave, NumeroSerialLoja = configuracaoChefWeb.NumeroSerialLoja }).Result;
                    // The request carries the token from this pass's login, store code "6" and the
                    // current window bounds.
                    var vendas = clienteChefWeb.Venda(new VendaChefWebRequest { Token = login.Token, CodigoLoja = "6", DataInicialIntegracaoChefWeb = dataAtual, DataFinalIntegracaoChefWeb = dataFinal }).Result;
                    // Each returned sale becomes one VendaChefWeb, built field by field below.
                    foreach (var venda in vendas.Vendas)
                    {
                        VendaChefWeb vendaChefWeb = new VendaChefWeb();
                        vendaChefWeb.ChaveSefaz = venda.ChaveSefaz;
                        vendaChefWeb.DataMovimento = venda.DataMovimento;
                        vendaChefWeb.DataRecebimento = venda.DataRecebimento;
                        vendaChefWeb.id = venda.id;
                        vendaChefWeb.IDSetorVenda = venda.IDSetorVenda;
                        vendaChefWeb.ModeloFiscal = venda.ModeloFiscal;
                        vendaChefWeb.NumeroCupom = venda.NumeroCupom;
                        vendaChefWeb.NumeroNota = venda.NumeroNota;
                        vendaChefWeb.ProtocoloAutorizacaoSefaz = venda.ProtocoloAutorizacaoSefaz;
                        vendaChefWeb.QuantidadePessoas = venda.QuantidadePessoas;
                        vendaChefWeb.SerieECF = venda.SerieECF;
                        vendaChefWeb.SerieNota = venda.SerieNota;
                        vendaChefWeb.SerieSAT = venda.SerieSAT;
                        vendaChefWeb.statusNotaNFCe = venda.statusNotaNFCe;
                        vendaChefWeb.StatusVenda = venda.StatusVenda;
                        vendaChefWeb.SubSerieNota = venda.SubSerieNota;
                        vendaChefWeb.Sucesso = venda.Sucesso;
                        // The register's date, number and closing number are copied directly; only
                        // its operator goes through AutoMapper.
                        CaixaChefWebVenda caixaChefWebVenda = new CaixaChefWebVenda();
                        caixaChefWebVenda.Data = venda.Caixa.Data;
                        caixaChefWebVenda.Numero = venda.Caixa.Numero;
                        caixaChefWebVenda.NumeroFechamento = venda.Caixa.NumeroFechamento;
                        caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(venda.Caixa.Operador);
                        vendaChefWeb.Caixa = caixaChefWebVenda;
                        // Loja and TotalizadorVenda need AutoMapper maps configured from the API
                        // types, or Map throws and the run ends in the catch.
                        vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(venda.Loja);
                        vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(venda.TotalizadorVenda);
                        // Comissoes, Pagamentos and Itens can be null in the response; a null list
                        // is skipped, and the sale keeps whatever those collections held when it
                        // was constructed.
                        if (venda.Comissoes != null)
                        {
                            foreach (var comissao in venda.Comissoes)
                            {
                                ComissoesChefWebVenda comissoesChefWebVenda = new ComissoesChefWebVenda();
                                comissoesChefWebVenda.Tipo = comissao.Tipo;
                                comissoesChefWebVenda.Valor = comissao.Valor;
                                // Each commission keeps its type and value, and its employee is
                                // mapped to the domain Funcionario.
                                comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(comissao.Funcionario);
                                vendaChefWeb.Comissoes.Add(comissoesChefWebVenda);
                            }
                        }
                        if (venda.Pagamentos != null)
                        {
                            foreach (var pagamento in venda.Pagamentos)
                            {
                                // Payments are mapped whole, one at a time, in the order they were
                                // received.
                                var pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(pagamento);
                                vendaChefWeb.Pagamentos.Add(pagamentoChefWeb);
                            }
                        }
                        if (venda.Itens != null)
                        {
                            foreach (var itemVenda in venda.Itens)
                            {
                                // Each item's tax codes and amounts are copied as they come; Icms,
                                // PCofinsis, Pis and produto go through AutoMapper.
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
                        // The sale is checked only after all its parts are assembled, and it is
                        // added only when ValidarId accepts its ChaveSefaz and
                        // ProtocoloAutorizacaoSefaz pair; rejected sales are skipped without an
                        // error.
                        if (_vendaChefWebRepositorio.ValidarId(vendaChefWeb.ChaveSefaz, vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            // Adicionar is called once per sale, so if a later step throws, sales
                            // already passed here are not undone by this method.
                            _vendaChefWebRepositorio.Adicionar(vendaChefWeb);
                        }
                    }
                    // Both bounds move by exactly one day, keeping every window one day wide.
                    dataAtual = dataAtual.AddDays(1);
                    dataFinal = dataFinal.AddDays(1);
                } while (dataFinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                // Any failure, from login to storage, returns 400 with the exception message and
                // stops at the current window; the next call resumes from whatever
                // BuscarUltimaData then returns.
                return BadRequest(ex.Message);
            }
            // Reached only when every window has finished without an exception.
            return Ok();
        }

        /// <summary>
        /// Same import as VendaBELAVISTA for a second store; only the name passed to
        /// BuscarUltimaData and ChefWeb store code "20" differ, so changes to the copying logic
        /// must be made in both methods.
        /// </summary>
        [HttpGet("api/CapaVenda/ListPorDataIntegracaoChefWeb/MANAIRA")]
        public ActionResult VendaMANAIRA()
        {
            try
            {
                var configuracaoChefWeb = new CongifurationChefWeb { Chave = "Chave", NumeroSerialLoja = "<NUMERO_SERIAL_LOJA>", Senha = "<SENHA>", UrlBase = _configuration["ChefWeb:UrlBase"], Usuario = "integrador" };
                // This store's resume point is looked up by its own name, so its progress does not
                // depend on the other store's.
                DateTime dataInicial = _vendaChefWebRepositorio.BuscarUltimaData("SAL E BRASA MANAIRA");
                DateTime dataAtual = dataInicial;
                DateTime dataFinal = dataAtual.AddDays(1);
                do
                {
                    var clienteChefWeb = RestService.For<IAPIChefWeb>(configuracaoChefWeb.UrlBase);
                    var login = clienteChefWeb.Auth(new UsuarioChefWeb { Usuario = configuracaoChefWeb.Usuario, Senha = configuracaoChefWeb.Senha, Chave = configuracaoChefWeb.Chave, NumeroSerialLoja = configuracaoChefWeb.NumeroSerialLoja }).Result;
                    // Store code "20" is the only request value that differs from the other sales
                    // endpoint.
                    var vendas = clienteChefWeb.Venda(new VendaChefWebRequest { Token = login.Token, CodigoLoja = "20", DataInicialIntegracaoChefWeb = dataAtual, DataFinalIntegracaoChefWeb = dataFinal }).Result;
                    foreach (var venda in vendas.Vendas)
                    {
                        VendaChefWeb vendaChefWeb = new VendaChefWeb();
                        vendaChefWeb.ChaveSefaz = venda.ChaveSefaz;
                        vendaChefWeb.DataMovimento = venda.DataMovimento;
                        vendaChefWeb.DataRecebimento = venda.DataRecebimento;
                        vendaChefWeb.id = venda.id;
                        vendaChefWeb.IDSetorVenda = venda.IDSetorVenda;
                        vendaChefWeb.ModeloFiscal = venda.ModeloFiscal;
                        vendaChefWeb.NumeroCupom = venda.NumeroCupom;
                        vendaChefWeb.NumeroNota = venda.NumeroNota;
                        vendaChefWeb.ProtocoloAutorizacaoSefaz = venda.ProtocoloAutorizacaoSefaz;
                        vendaChefWeb.QuantidadePessoas = venda.QuantidadePessoas;
                        vendaChefWeb.SerieECF = venda.SerieECF;
                        vendaChefWeb.SerieNota = venda.SerieNota;
                        vendaChefWeb.SerieSAT = venda.SerieSAT;
                        vendaChefWeb.statusNotaNFCe = venda.statusNotaNFCe;
                        vendaChefWeb.StatusVenda = venda.StatusVenda;
                        vendaChefWeb.SubSerieNota = venda.SubSerieNota;
                        vendaChefWeb.Sucesso = venda.Sucesso;
                        CaixaChefWebVenda caixaChefWebVenda = new CaixaChefWebVenda();
                        caixaChefWebVenda.Data = venda.Caixa.Data;
                        caixaChefWebVenda.Numero = venda.Caixa.Numero;
                        caixaChefWebVenda.NumeroFechamento = venda.Caixa.NumeroFechamento;
                        caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(venda.Caixa.Operador);
                        vendaChefWeb.Caixa = caixaChefWebVenda;
                        vendaChefWeb.Loja = _mapper.Map<LojaChefWeb>(venda.Loja);
                        vendaChefWeb.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(venda.TotalizadorVenda);
                        if (venda.Comissoes != null)
                        {
                            foreach (var comissao in venda.Comissoes)
                            {
                                ComissoesChefWebVenda comissoesChefWebVenda = new ComissoesChefWebVenda();
                                comissoesChefWebVenda.Tipo = comissao.Tipo;
                                comissoesChefWebVenda.Valor = comissao.Valor;
                                comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(comissao.Funcionario);
                                vendaChefWeb.Comissoes.Add(comissoesChefWebVenda);
                            }
                        }
                        if (venda.Pagamentos != null)
                        {
                            foreach (var pagamento in venda.Pagamentos)
                            {
                                var pagamentoChefWeb = _mapper.Map<PagamentosChefWeb>(pagamento);
                                vendaChefWeb.Pagamentos.Add(pagamentoChefWeb);
                            }
                        }
                        if (venda.Itens != null)
                        {
                            foreach (var itemVenda in venda.Itens)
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
                        // Same rule as the other store: the sale is added only if ValidarId
                        // accepts its SEFAZ key and protocol pair.
                        if (_vendaChefWebRepositorio.ValidarId(vendaChefWeb.ChaveSefaz, vendaChefWeb.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(vendaChefWeb);
                        }
                    }
                    dataAtual = dataAtual.AddDays(1);
                    dataFinal = dataFinal.AddDays(1);
                } while (dataFinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
            return Ok();
        }

        /// <summary>
        /// Imports cash-register closings for store codes 1 to 6 and 20 with one request per
        /// window, resuming from the single last date held by the closings repository.
        /// </summary>
        [HttpGet("apiFechamentoCaixa/ObterFechamentoCaixa")]
        public ActionResult Fechamento()
        {
            try
            {
                var configuracaoChefWeb = new CongifurationChefWeb { Chave = "Chave", NumeroSerialLoja = "<NUMERO_SERIAL_LOJA>", Senha = "<SENHA>", UrlBase = _configuration["ChefWeb:UrlBase"], Usuario = "integrador" };
                // BuscarUltimaData takes no store here, so all seven store codes share one resume
                // date.
                DateTime dataInicial = _fechamentoChefWebRepositorio.BuscarUltimaData();
                DateTime dataAtual = dataInicial;
                // Windows are thirty days wide. Example: with a last date 65 days back, windows
                // -65..-35 and -35..-5 run; the next would end 25 days ahead, so the loop stops
                // and those last 5 days are left for a later call, whose first window always runs.
                DateTime dataFinal = dataAtual.AddDays(30);

                do
                {
                    var clienteChefWeb = RestService.For<IAPIChefWeb>(configuracaoChefWeb.UrlBase);
                    var login = clienteChefWeb.Auth(new UsuarioChefWeb { Usuario = configuracaoChefWeb.Usuario, Senha = configuracaoChefWeb.Senha, Chave = configuracaoChefWeb.Chave, NumeroSerialLoja = configuracaoChefWeb.NumeroSerialLoja }).Result;
                    // One request covers all seven store codes; codes 6 and 20 are the same codes
                    // the sales endpoints send.
                    var fechamentos = clienteChefWeb.Fechamento(new FechamentoChefWebRequests { Lojas = new int[] { 1, 2, 3, 4, 5, 6, 20 }, Token = login.Token, DataFinal = dataFinal, DataInicial = dataAtual }).Result;

                    // Each closing is copied field by field into FechamentoChefWeb; only its line
                    // items go through AutoMapper.
                    foreach (var fechamento in fechamentos.Fechamentos)
                    {
                        FechamentoChefWeb fechamentoChefWeb = new FechamentoChefWeb();
                        fechamentoChefWeb.Caixa = fechamento.Caixa;
                        fechamentoChefWeb.CNPJ = fechamento.CNPJ;
                        fechamentoChefWeb.DataAbertura = fechamento.DataAbertura;
                        fechamentoChefWeb.DataCaixa = fechamento.DataCaixa;
                        fechamentoChefWeb.DataCriacao = fechamento.DataCriacao;
                        fechamentoChefWeb.DataFechamento = fechamento.DataFechamento;
                        fechamentoChefWeb.DescricaoLoja = fechamento.DescricaoLoja;
                        fechamentoChefWeb.Filial = fechamento.Filial;
                        fechamentoChefWeb.IdLoja = fechamento.IdLoja;
                        fechamentoChefWeb.IdOperadorCaixa = fechamento.IdOperadorCaixa;
                        fechamentoChefWeb.IdOperadorCaixaFechamento = fechamento.IdOperadorCaixaFechamento;
                        fechamentoChefWeb.IdUsuarioConferencia = fechamento.IdUsuarioConferencia;
                        fechamentoChefWeb.NrFechamentoBordero = fechamento.NrFechamentoBordero;
                        fechamentoChefWeb.NumeroCaixaMapping = fechamento.NumeroCaixaMapping;
                        fechamentoChefWeb.OperadorCaixa = fechamento.OperadorCaixa;
                        fechamentoChefWeb.OperadorCaixaFechamento = fechamento.OperadorCaixaFechamento;
                        fechamentoChefWeb.PeriodoMovimento = fechamento.PeriodoMovimento;
                        fechamentoChefWeb.Sucesso = fechamento.Sucesso;
                        fechamentoChefWeb.TipoUsuarioConferencia = fechamento.TipoUsuarioConferencia;
                        fechamentoChefWeb.UsuarioConferencia = fechamento.UsuarioConferencia;
                        fechamentoChefWeb.ValorDiferencaChequeBordero = fechamento.ValorDiferencaChequeBordero;
                        fechamentoChefWeb.ValorDiferencaChequeRecebido = fechamento.ValorDiferencaChequeRecebido;
                        fechamentoChefWeb.ValorDiferencaDinheiroBordero = fechamento.ValorDiferencaDinheiroBordero;
                        fechamentoChefWeb.ValorDiferencaDinheiroRecebido = fechamento.ValorDiferencaDinheiroRecebido;
                        fechamentoChefWeb.ValorTotalBordero = fechamento.ValorTotalBordero;
                        fechamentoChefWeb.ValorTotalCheque = fechamento.ValorTotalCheque;
                        fechamentoChefWeb.ValorTotalDinheiro = fechamento.ValorTotalDinheiro;
                        fechamentoChefWeb.ValorTotalRecebido = fechamento.ValorTotalRecebido;
                        fechamentoChefWeb.ValorTotalSistema = fechamento.ValorTotalSistema;
                        // A closing whose Itens list is null is kept with no items added.
                        if (fechamento.Itens != null)
                        {
                            foreach (var itemFechamento in fechamento.Itens)
                            {
                                ItensFechamento itensFechamento = _mapper.Map<ItensFechamento>(itemFechamento);
                                fechamentoChefWeb.Itens.Add(itensFechamento);
                            }
                        }
                        // A closing is added only when ValidarId accepts its CNPJ, creation,
                        // opening and closing dates and ValorTotalBordero; together these five
                        // fields are the identity being checked.
                        if (_fechamentoChefWebRepositorio.ValidarId(fechamentoChefWeb.CNPJ, fechamentoChefWeb.DataCriacao, fechamentoChefWeb.DataAbertura, fechamentoChefWeb.DataFechamento, fechamentoChefWeb.ValorTotalBordero))
                        {
                            _fechamentoChefWebRepositorio.Adicionar(fechamentoChefWeb);
                        }
                    }
                    // Both bounds advance 30 days together, so each window starts where the
                    // previous one ended.
                    dataAtual = dataAtual.AddDays(30);
                    dataFinal = dataFinal.AddDays(30);
                } while (dataFinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                // Failure handling matches the sales endpoints: a 400 with the exception message
                // is returned, and closings added before the failure remain added.
                return BadRequest(ex.Message);
            };
            // Reached only when every thirty-day window has finished without an exception.
            return Ok();
        }
    }
}
