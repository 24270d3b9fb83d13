/*
 * Deserialized reply of IAPIChefWeb.Venda: a list of sales. Each sale nests its store, its cash
 * register with operator, its totals, item lines with PIS, COFINS and ICMS data, commissions and
 * payments. Fiscal status fields use enums from APICalsarex.Dominio.Enumerados, and each sale has
 * its own Sucesso and Erros. No attributes rename properties, so under default settings each
 * property name, odd casing included, is the key the serializer binds to.
 */
using APICalsarex.Dominio.Enumerados;
using System;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.ChefWebResponse
{
    public class VendaChefWebResponse
    {
        /// <summary>
        /// Null when the reply omits the key, so iterate with a null check.
        /// </summary>
        public ICollection<VendaChefWebItem> Vendas { get; set; }
    }
    public class VendaChefWebItem
    {
        public int id { get; set; }
        public DateTime DataMovimento { get; set; }
        public DateTime DataRecebimento { get; set; }
        public int NumeroCupom { get; set; }
        public int NumeroNota { get; set; }
        public string SerieNota { get; set; }
        public string SubSerieNota { get; set; }
        public string SerieSAT { get; set; }
        public string SerieECF { get; set; }
        /// <summary>
        /// A non-nullable enum takes its zero value when the field is missing, and that value may
        /// not be a defined member.
        /// </summary>
        public ModeloFiscalChefEnum ModeloFiscal { get; set; }
        public int IDSetorVenda { get; set; }
        public StatusVendaChefEnum StatusVenda { get; set; }
        public int QuantidadePessoas { get; set; }
        /// <summary>
        /// Nullable, unlike ModeloFiscal and StatusVenda, so a missing value stays null instead of
        /// becoming the enum's zero value.
        /// </summary>
        public StatusNotaNFCeChefEnum? statusNotaNFCe { get; set; }
        public string ChaveSefaz { get; set; }
        public string ProtocoloAutorizacaoSefaz { get; set; }
        public LojaChefWebResponse Loja { get; set; }
        public CaixaChefWebResponse Caixa { get; set; }
        public TotalizadorVendaChefWebResponse TotalizadorVenda { get; set; }
        public ICollection<ItensChefWebResponse> Itens { get; set; }
        public ICollection<ComissoesChefWebResponse> Comissoes { get; set; }
        public ICollection<PagamentosChefWebResponse> Pagamentos { get; set; }
        public bool Sucesso { get; set; }
        public ICollection<string> Erros { get; set; }
    }

    public class LojaChefWebResponse
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string CNPJ { get; set; }
        public string InscricaoEstadual { get; set; }
    }

    public class CaixaChefWebResponse
    {
        public DateTime Data { get; set; }
        public int Numero { get; set; }
        public int NumeroFechamento { get; set; }
        public virtual OperadorChefWebResponse Operador { get; set; }
    }

    public class OperadorChefWebResponse
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Cpf { get; set; }
    }

    /// <summary>
    /// Product data nested in each ItensChefWebResponse. NCM is text, so any leading zeros are
    /// kept.
    /// </summary>
    public class ProdutoChefWebResponse
    {
        public int Codigo { get; set; }
        public string Nome { get; set; }
        public string Unidade { get; set; }
        public string Grupo { get; set; }
        public string SubGrupo { get; set; }
        public string NCM { get; set; }
    }

    /// <summary>
    /// One sale line. quantidade is text, so it must be parsed before multiplying by ValorUnitario.
    /// </summary>
    public class ItensChefWebResponse
    {
        public int Status { get; set; }
        public string quantidade { get; set; }
        public double ValorUnitario { get; set; }
        public double ValorDesconto { get; set; }
        public double ValorAcrescimo { get; set; }
        public double ValorTotal { get; set; }
        public string Cfop { get; set; }
        public string Cst { get; set; }
        public string Csosn { get; set; }
        public string CEST { get; set; }
        public string Tributo { get; set; }
        /// <summary>
        /// The lower-case property name is kept as it stands, and renaming it changes the JSON key
        /// it binds to.
        /// </summary>
        public virtual ProdutoChefWebResponse produto { get; set; }
        public PisChefWebResponse Pis { get; set; }
        /// <summary>
        /// PCofinsis is the property that holds the COFINS data. Its name is the key the serializer
        /// looks for, so the reply must use that key.
        /// </summary>
        public CofinsChefWebResponse PCofinsis { get; set; }
        public IcmsChefWebResponse Icms { get; set; }
    }

    /// <summary>
    /// Aliquota is a string here and in CofinsChefWebResponse and IcmsChefWebResponse, while the
    /// bases and values are double.
    /// </summary>
    public class PisChefWebResponse
    {
        public string Aliquota { get; set; }
        public string Cst { get; set; }
        public double BaseCalculo { get; set; }
        public double Valor { get; set; }
    }

    public class CofinsChefWebResponse
    {
        public string Aliquota { get; set; }
        public string Cst { get; set; }
        public double BaseCalculo { get; set; }
        public double Valor { get; set; }
    }

    public class IcmsChefWebResponse
    {
        public string Aliquota { get; set; }
        public double BaseCalculo { get; set; }
        public double Valor { get; set; }
    }

    /// <summary>
    /// Tipo is a plain int with no enum, so this type does not constrain its meaning.
    /// </summary>
    public class ComissoesChefWebResponse
    {
        public int Tipo { get; set; }
        public double Valor { get; set; }
        public FuncionarioResponse Funcionario { get; set; }
    }

    public class FuncionarioResponse
    {
        public int codigo { get; set; }
        public string Nome { get; set; }
        public string Cpf { get; set; }
    }

    /// <summary>
    /// tipoFormaPagamento is a non-nullable enum, so a missing field yields its zero value.
    /// </summary>
    public class PagamentosChefWebResponse
    {
        public TipoFormaPagamentoChefEnum tipoFormaPagamento { get; set; }
        public string Descricao { get; set; }
        public double ValorRecebido { get; set; }
        public double ValorEfetivo { get; set; }
    }

    /// <summary>
    /// Sale-level totals, all double. None is computed here; each is taken as sent.
    /// </summary>
    public class TotalizadorVendaChefWebResponse
    {
        public double ValorSubTotal { get; set; }
        public double ValorTotalDescontoFiscal { get; set; }
        public double ValorTotalDescontoSistema { get; set; }
        public double ValorTotalAcrescimo { get; set; }
        public double ValorTotalServico { get; set; }
        public double ValorTotalTaxaEntrega { get; set; }
        public double ValorTotal { get; set; }
        public double ValorTroco { get; set; }
        public double ValorTotalBaseCalculoICMS { get; set; }
        public double ValorTotalICMS { get; set; }
        public double ValorTotalBaseCalculoPIS { get; set; }
        public double ValorTotalPIS { get; set; }
        public double ValorTotalBaseCalculoCOFINS { get; set; }
        public double ValorTotalCOFINS { get; set; }
    }
}
