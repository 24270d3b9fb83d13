/*
 * Financial category from VarejoFacil, tied to a subscriber. It has a description, parent category
 * code, external accounting code, inactive flag, position, and classification and type enums. It
 * carries three separate string identifiers: id, idExterno and idVarejoFacil.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class CategoriaFinanceira
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        /// <summary>
        /// Parent category held as a plain int code, with no navigation to another
        /// CategoriaFinanceira.
        /// </summary>
        public int codigoDaCategoriaPai { get; set; }
        public int codigoContabilExterno { get; set; }
        public bool inativa { get; set; }
        public int posicao { get; set; }
        public ClassificacaoDaCategoriaEnum classificacaoDaCategoria { get; set; }
        public TipoDeCategoriaEnum tipoDeCategoria { get; set; }
        public string idVarejoFacil { get; set; }
        /// <summary>
        /// The owning subscriber, the same type ICategoriaFinanceiraRepositorio.PegarUltimoValor
        /// takes as its scope.
        /// </summary>
        public Assinante assinante { get; set; }
    }
}
