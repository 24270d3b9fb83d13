/*
 * Per-store stock limits for a product, held in Produto.EstoqueDoProduto: store id, minimum and
 * maximum.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class EstoqueDoProduto
    {
        public string id { get; set; }
        public int lojaId { get; set; }
        public double estoqueMinimo { get; set; }
        public double estoqueMaximo { get; set; }
    }
}
