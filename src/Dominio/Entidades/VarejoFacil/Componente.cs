/*
 * Component line of a composite product, held in Produto.Componentes: product id, quantity, three
 * prices, and the remote component id as a string.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Componente
    {
        /// <summary>
        /// Nullable int; MappingProfile ignores it, so components built by the mapper start with id
        /// null.
        /// </summary>
        public int? id { get; set; }
        public int produtoId { get; set; }
        public double quantidade { get; set; }
        public double preco1 { get; set; }
        public double preco2 { get; set; }
        public double preco3 { get; set; }
        public string ComponenteId { get; set; }
    }
}
