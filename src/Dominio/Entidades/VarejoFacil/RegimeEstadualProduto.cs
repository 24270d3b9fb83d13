/*
 * Pairs a store id with a regimeEstadualId under a string id; it holds no logic.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class RegimeEstadualProduto
    {
        public string id { get; set; }
        public int lojaId { get; set; }
        public int regimeEstadualId { get; set; }
    }
}
