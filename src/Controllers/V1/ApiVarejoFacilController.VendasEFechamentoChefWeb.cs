using System;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Refit;
using APICalsarex.Contratos.V1.ChefWebRequests;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.InterfaceConsumoChefWeb;
using APICalsarex.Contratos.V1.ChefWebResponse;
using APICalsarex.Dominio.ObjetoDeValor.ConfigurationChefWeb;

namespace APICalsarex.Controllers.V1
{
    public partial class ApiVarejoFacilController : Controller
    {
        [HttpGet("api/CapaVenda/ListPorDataIntegracaoChefWeb/BELAVISTA")]
        public ActionResult VendaBELAVISTA()
        {
            try
            {
                var CongifurationChefWeb = new CongifurationChefWeb { Chave = "Chave", NumeroSerialLoja = "<NUMERO_SERIAL_LOJA>", Senha = "<SENHA>", UrlBase = _configuration["ChefWeb:UrlBase"], Usuario = "integrador" };
                DateTime diae = _vendaChefWebRepositorio.BuscarUltimaData("SAL E BRASA HORTO BELA VISTA");
                DateTime datainicial = diae;
                DateTime datafinal = datainicial.AddDays(1);
                do
                {
                    var _ApiChefWeb = RestService.For<IAPIChefWeb>(CongifurationChefWeb.UrlBase);
                    var AuthResponseLoginChefWeb = _ApiChefWeb.Auth(new UsuarioChefWeb { Usuario = CongifurationChefWeb.Usuario, Senha = CongifurationChefWeb.Senha, Chave = CongifurationChefWeb.Chave, NumeroSerialLoja = CongifurationChefWeb.NumeroSerialLoja }).Result;
                    var ResultLojas = _ApiChefWeb.Venda(new VendaChefWebRequest { Token = AuthResponseLoginChefWeb.Token, CodigoLoja = "6", DataInicialIntegracaoChefWeb = datainicial, DataFinalIntegracaoChefWeb = datafinal }).Result;
                    foreach (var venda in ResultLojas.Vendas)
                    {
                        VendaChefWeb vendas = new VendaChefWeb();
                        vendas.ChaveSefaz = venda.ChaveSefaz;
                        vendas.DataMovimento = venda.DataMovimento;
                        vendas.DataRecebimento = venda.DataRecebimento;
                        vendas.id = venda.id;
                        vendas.IDSetorVenda = venda.IDSetorVenda;
                        vendas.ModeloFiscal = venda.ModeloFiscal;
                        vendas.NumeroCupom = venda.NumeroCupom;
                        vendas.NumeroNota = venda.NumeroNota;
                        vendas.ProtocoloAutorizacaoSefaz = venda.ProtocoloAutorizacaoSefaz;
                        vendas.QuantidadePessoas = venda.QuantidadePessoas;
                        vendas.SerieECF = venda.SerieECF;
                        vendas.SerieNota = venda.SerieNota;
                        vendas.SerieSAT = venda.SerieSAT;
                        vendas.statusNotaNFCe = venda.statusNotaNFCe;
                        vendas.StatusVenda = venda.StatusVenda;
                        vendas.SubSerieNota = venda.SubSerieNota;
                        vendas.Sucesso = venda.Sucesso;
                        CaixaChefWebVenda caixaChefWebVenda = new CaixaChefWebVenda();
                        caixaChefWebVenda.Data = venda.Caixa.Data;
                        caixaChefWebVenda.Numero = venda.Caixa.Numero;
                        caixaChefWebVenda.NumeroFechamento = venda.Caixa.NumeroFechamento;
                        caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(venda.Caixa.Operador);
                        vendas.Caixa = caixaChefWebVenda;
                        vendas.Loja = _mapper.Map<LojaChefWeb>(venda.Loja);
                        vendas.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(venda.TotalizadorVenda);
                        if (venda.Comissoes != null)
                        {
                            foreach (var Comissoes in venda.Comissoes)
                            {
                                ComissoesChefWebVenda comissoesChefWebVenda = new ComissoesChefWebVenda();
                                comissoesChefWebVenda.Tipo = Comissoes.Tipo;
                                comissoesChefWebVenda.Valor = Comissoes.Valor;
                                comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(Comissoes.Funcionario);
                                vendas.Comissoes.Add(comissoesChefWebVenda);
                            }
                        }
                        if (venda.Pagamentos != null)
                        {
                            foreach (var pagamentos in venda.Pagamentos)
                            {
                                var pag = _mapper.Map<PagamentosChefWeb>(pagamentos);
                                vendas.Pagamentos.Add(pag);
                            }
                        }
                        if (venda.Itens != null)
                        {
                            foreach (var itens in venda.Itens)
                            {
                                ItensChefWeb itensChefWeb = new ItensChefWeb();
                                itensChefWeb.CEST = itens.CEST;
                                itensChefWeb.Cfop = itens.Cfop;
                                itensChefWeb.Csosn = itens.Csosn;
                                itensChefWeb.Cst = itens.Cst;
                                itensChefWeb.quantidade = itens.quantidade;
                                itensChefWeb.Status = itens.Status;
                                itensChefWeb.Tributo = itens.Tributo;
                                itensChefWeb.ValorAcrescimo = itens.ValorAcrescimo;
                                itensChefWeb.ValorDesconto = itens.ValorDesconto;
                                itensChefWeb.ValorTotal = itens.ValorTotal;
                                itensChefWeb.ValorUnitario = itens.ValorUnitario;
                                itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(itens.Icms);
                                itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(itens.PCofinsis);
                                itensChefWeb.Pis = _mapper.Map<PisChefWeb>(itens.Pis);
                                itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(itens.produto);
                                vendas.Itens.Add(itensChefWeb);
                            }
                        }
                        if (_vendaChefWebRepositorio.ValidarId(vendas.ChaveSefaz, vendas.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(vendas);
                        }
                    }
                    datainicial = datainicial.AddDays(1);
                    datafinal = datafinal.AddDays(1);
                } while (datafinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
            return Ok();
        }

        [HttpGet("api/CapaVenda/ListPorDataIntegracaoChefWeb/MANAIRA")]
        public ActionResult VendaMANAIRA()
        {
            try
            {
                var CongifurationChefWeb = new CongifurationChefWeb { Chave = "Chave", NumeroSerialLoja = "<NUMERO_SERIAL_LOJA>", Senha = "<SENHA>", UrlBase = _configuration["ChefWeb:UrlBase"], Usuario = "integrador" };
                DateTime diae = _vendaChefWebRepositorio.BuscarUltimaData("SAL E BRASA MANAIRA");
                DateTime datainicial = diae;
                DateTime datafinal = datainicial.AddDays(1);
                do
                {
                    var _ApiChefWeb = RestService.For<IAPIChefWeb>(CongifurationChefWeb.UrlBase);
                    var AuthResponseLoginChefWeb = _ApiChefWeb.Auth(new UsuarioChefWeb { Usuario = CongifurationChefWeb.Usuario, Senha = CongifurationChefWeb.Senha, Chave = CongifurationChefWeb.Chave, NumeroSerialLoja = CongifurationChefWeb.NumeroSerialLoja }).Result;
                    var ResultLojas = _ApiChefWeb.Venda(new VendaChefWebRequest { Token = AuthResponseLoginChefWeb.Token, CodigoLoja = "20", DataInicialIntegracaoChefWeb = datainicial, DataFinalIntegracaoChefWeb = datafinal }).Result;
                    foreach (var venda in ResultLojas.Vendas)
                    {
                        VendaChefWeb vendas = new VendaChefWeb();
                        vendas.ChaveSefaz = venda.ChaveSefaz;
                        vendas.DataMovimento = venda.DataMovimento;
                        vendas.DataRecebimento = venda.DataRecebimento;
                        vendas.id = venda.id;
                        vendas.IDSetorVenda = venda.IDSetorVenda;
                        vendas.ModeloFiscal = venda.ModeloFiscal;
                        vendas.NumeroCupom = venda.NumeroCupom;
                        vendas.NumeroNota = venda.NumeroNota;
                        vendas.ProtocoloAutorizacaoSefaz = venda.ProtocoloAutorizacaoSefaz;
                        vendas.QuantidadePessoas = venda.QuantidadePessoas;
                        vendas.SerieECF = venda.SerieECF;
                        vendas.SerieNota = venda.SerieNota;
                        vendas.SerieSAT = venda.SerieSAT;
                        vendas.statusNotaNFCe = venda.statusNotaNFCe;
                        vendas.StatusVenda = venda.StatusVenda;
                        vendas.SubSerieNota = venda.SubSerieNota;
                        vendas.Sucesso = venda.Sucesso;
                        CaixaChefWebVenda caixaChefWebVenda = new CaixaChefWebVenda();
                        caixaChefWebVenda.Data = venda.Caixa.Data;
                        caixaChefWebVenda.Numero = venda.Caixa.Numero;
                        caixaChefWebVenda.NumeroFechamento = venda.Caixa.NumeroFechamento;
                        caixaChefWebVenda.Operador = _mapper.Map<OperadorChefWeb>(venda.Caixa.Operador);
                        vendas.Caixa = caixaChefWebVenda;
                        vendas.Loja = _mapper.Map<LojaChefWeb>(venda.Loja);
                        vendas.TotalizadorVenda = _mapper.Map<TotalizadorVendaChefWeb>(venda.TotalizadorVenda);
                        if (venda.Comissoes != null)
                        {
                            foreach (var Comissoes in venda.Comissoes)
                            {
                                ComissoesChefWebVenda comissoesChefWebVenda = new ComissoesChefWebVenda();
                                comissoesChefWebVenda.Tipo = Comissoes.Tipo;
                                comissoesChefWebVenda.Valor = Comissoes.Valor;
                                comissoesChefWebVenda.Funcionario = _mapper.Map<Funcionario>(Comissoes.Funcionario);
                                vendas.Comissoes.Add(comissoesChefWebVenda);
                            }
                        }
                        if (venda.Pagamentos != null)
                        {
                            foreach (var pagamentos in venda.Pagamentos)
                            {
                                var pag = _mapper.Map<PagamentosChefWeb>(pagamentos);
                                vendas.Pagamentos.Add(pag);
                            }
                        }
                        if (venda.Itens != null)
                        {
                            foreach (var itens in venda.Itens)
                            {
                                ItensChefWeb itensChefWeb = new ItensChefWeb();
                                itensChefWeb.CEST = itens.CEST;
                                itensChefWeb.Cfop = itens.Cfop;
                                itensChefWeb.Csosn = itens.Csosn;
                                itensChefWeb.Cst = itens.Cst;
                                itensChefWeb.quantidade = itens.quantidade;
                                itensChefWeb.Status = itens.Status;
                                itensChefWeb.Tributo = itens.Tributo;
                                itensChefWeb.ValorAcrescimo = itens.ValorAcrescimo;
                                itensChefWeb.ValorDesconto = itens.ValorDesconto;
                                itensChefWeb.ValorTotal = itens.ValorTotal;
                                itensChefWeb.ValorUnitario = itens.ValorUnitario;
                                itensChefWeb.Icms = _mapper.Map<IcmsChefWeb>(itens.Icms);
                                itensChefWeb.PCofinsis = _mapper.Map<CofinsChefWeb>(itens.PCofinsis);
                                itensChefWeb.Pis = _mapper.Map<PisChefWeb>(itens.Pis);
                                itensChefWeb.produto = _mapper.Map<ProdutoChefWeb>(itens.produto);
                                vendas.Itens.Add(itensChefWeb);
                            }
                        }
                        if (_vendaChefWebRepositorio.ValidarId(vendas.ChaveSefaz, vendas.ProtocoloAutorizacaoSefaz))
                        {
                            _vendaChefWebRepositorio.Adicionar(vendas);
                        }
                    }
                    datainicial = datainicial.AddDays(1);
                    datafinal = datafinal.AddDays(1);
                } while (datafinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            }
            return Ok();
        }

        [HttpGet("apiFechamentoCaixa/ObterFechamentoCaixa")]
        public ActionResult Fechamento()
        {
            try
            {
                var CongifurationChefWeb = new CongifurationChefWeb { Chave = "Chave", NumeroSerialLoja = "<NUMERO_SERIAL_LOJA>", Senha = "<SENHA>", UrlBase = _configuration["ChefWeb:UrlBase"], Usuario = "integrador" };
                DateTime dataeFechamento = _fechamentoChefWebRepositorio.BuscarUltimaData();
                DateTime datainicial = dataeFechamento;
                DateTime datafinal = datainicial.AddDays(30);

                do
                {
                    var _ApiChefWeb = RestService.For<IAPIChefWeb>(CongifurationChefWeb.UrlBase);
                    var AuthResponseLoginChefWeb = _ApiChefWeb.Auth(new UsuarioChefWeb { Usuario = CongifurationChefWeb.Usuario, Senha = CongifurationChefWeb.Senha, Chave = CongifurationChefWeb.Chave, NumeroSerialLoja = CongifurationChefWeb.NumeroSerialLoja }).Result;
                    var ResultLojas = _ApiChefWeb.Fechamento(new FechamentoChefWebRequests { Lojas = new int[] { 1, 2, 3, 4, 5, 6, 20 }, Token = AuthResponseLoginChefWeb.Token, DataFinal = datafinal, DataInicial = datainicial }).Result;

                    foreach (var Fechamentos in ResultLojas.Fechamentos)
                    {
                        FechamentoChefWeb ofchef = new FechamentoChefWeb();
                        ofchef.Caixa = Fechamentos.Caixa;
                        ofchef.CNPJ = Fechamentos.CNPJ;
                        ofchef.DataAbertura = Fechamentos.DataAbertura;
                        ofchef.DataCaixa = Fechamentos.DataCaixa;
                        ofchef.DataCriacao = Fechamentos.DataCriacao;
                        ofchef.DataFechamento = Fechamentos.DataFechamento;
                        ofchef.DescricaoLoja = Fechamentos.DescricaoLoja;
                        ofchef.Filial = Fechamentos.Filial;
                        ofchef.IdLoja = Fechamentos.IdLoja;
                        ofchef.IdOperadorCaixa = Fechamentos.IdOperadorCaixa;
                        ofchef.IdOperadorCaixaFechamento = Fechamentos.IdOperadorCaixaFechamento;
                        ofchef.IdUsuarioConferencia = Fechamentos.IdUsuarioConferencia;
                        ofchef.NrFechamentoBordero = Fechamentos.NrFechamentoBordero;
                        ofchef.NumeroCaixaMapping = Fechamentos.NumeroCaixaMapping;
                        ofchef.OperadorCaixa = Fechamentos.OperadorCaixa;
                        ofchef.OperadorCaixaFechamento = Fechamentos.OperadorCaixaFechamento;
                        ofchef.PeriodoMovimento = Fechamentos.PeriodoMovimento;
                        ofchef.Sucesso = Fechamentos.Sucesso;
                        ofchef.TipoUsuarioConferencia = Fechamentos.TipoUsuarioConferencia;
                        ofchef.UsuarioConferencia = Fechamentos.UsuarioConferencia;
                        ofchef.ValorDiferencaChequeBordero = Fechamentos.ValorDiferencaChequeBordero;
                        ofchef.ValorDiferencaChequeRecebido = Fechamentos.ValorDiferencaChequeRecebido;
                        ofchef.ValorDiferencaDinheiroBordero = Fechamentos.ValorDiferencaDinheiroBordero;
                        ofchef.ValorDiferencaDinheiroRecebido = Fechamentos.ValorDiferencaDinheiroRecebido;
                        ofchef.ValorTotalBordero = Fechamentos.ValorTotalBordero;
                        ofchef.ValorTotalCheque = Fechamentos.ValorTotalCheque;
                        ofchef.ValorTotalDinheiro = Fechamentos.ValorTotalDinheiro;
                        ofchef.ValorTotalRecebido = Fechamentos.ValorTotalRecebido;
                        ofchef.ValorTotalSistema = Fechamentos.ValorTotalSistema;
                        if (Fechamentos.Itens != null)
                        {
                            foreach (var itens in Fechamentos.Itens)
                            {
                                ItensFechamento itensFechamento = _mapper.Map<ItensFechamento>(itens);
                                ofchef.Itens.Add(itensFechamento);
                            }
                        }
                        if (_fechamentoChefWebRepositorio.ValidarId(ofchef.CNPJ, ofchef.DataCriacao, ofchef.DataAbertura, ofchef.DataFechamento, ofchef.ValorTotalBordero))
                        {
                            _fechamentoChefWebRepositorio.Adicionar(ofchef);
                        }
                    }
                    datainicial = datainicial.AddDays(30);
                    datafinal = datafinal.AddDays(30);
                } while (datafinal <= DateTime.Now);
            }
            catch (Exception ex)
            {
                return BadRequest(ex.Message);
            };
            return Ok();
        }
    }
}
