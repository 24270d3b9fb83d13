/*
 * Federal tax item held in Produto.ItemImpostoFederal: a nullable int id, left null by the mapper,
 * and the remote id as a string.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class ItemImpostoFederal
    {
        public int? id { get; set; }
        public string ItemImpostoFederalId { get; set; }
    }
}
