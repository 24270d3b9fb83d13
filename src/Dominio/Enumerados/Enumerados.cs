/*
 * Declares the coded-value enums as int-based types with no members, so each accepts any int by
 * cast or deserialization, defaults to 0 when unset, compares and sorts by its number, and gives
 * digits from ToString.
 */
namespace APICalsarex.Dominio.Enumerados
{
    // Values travel as numbers; no member is named anywhere.
    public enum AgenteValidacaoEnum { }
    /// <summary>
    /// Enum.IsDefined is false for every value of these types and Enum.GetValues returns nothing,
    /// so no check or list can be built from names; code tests raw numbers such as
    /// (AssociacaoEnum)1.
    /// </summary>
    public enum AssociacaoEnum { }
    public enum ClassificacaoDaCategoriaEnum { }
    public enum ClassificacaoDePessoaEnum { }
    public enum ComposicaoEnum { }
    public enum ConciliadoraEnum { }
    public enum CondicaoDePagamentoEnum { }
    public enum ContasReceberStatusEnum { }
    public enum EspecieDocumentoEnum { }
    public enum FinalidadeProdutoEnum { }
    public enum FiscalCsosnEnum { }
    public enum GeneroEspecieDocumentoEnum { }
    public enum IncidenciaIPIEnum { }
    public enum IndiceATEnum { }
    public enum LocalTefEnum { }
    public enum ModalidadeEspecieDocumentoEnum { }
    public enum ModeloFiscalChefEnum { }
    public enum MotivoDesoneracaoICMSEnum { }
    public enum PerfilFiscalEnum { }
    public enum PesoVariavelEnum { }
    public enum ProducaoEnum { }
    public enum SituacaoEnum { }
    public enum StatusNotaNFCeChefEnum { }
    public enum StatusVendaChefEnum { }
    public enum StatusXMLNotaEnum { }
    public enum TabelaAEnum { }
    public enum TipoAgregacaoEnum { }
    public enum TipoBonificacaoEnum { }
    public enum TipoContaCorrenteEnum { }
    public enum TipoContribuinteEnum { }
    public enum TipoDeCategoriaEnum { }
    public enum TipoDeEstoqueEnum { }
    public enum TipoDeOperacaoEnum { }
    public enum TipoDePautaEnum { }
    public enum TipoEspecieDocumentoEnum { }
    public enum TipoFatorKitEnum { }
    public enum TipoFormaPagamentoChefEnum { }
    public enum TipoFrenteLojaEnum { }
    public enum TipoIPIEnum { }
    public enum TipoImpostoEnum { }
    public enum TipoNfeEspecieDocumentoEnum { }
    public enum TipoPessoaEnum { }
    public enum TipoRecebimentoEnum { }
    public enum VersaoNFeEnum { }
}
