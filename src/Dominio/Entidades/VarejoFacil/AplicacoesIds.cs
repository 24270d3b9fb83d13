/*
 * Wrapper for one int id, so that Produto can keep a list of them in AplicacoesIds.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class AplicacoesIds
    {
        public int aplicacoesIds { get; set; }
    }
}
