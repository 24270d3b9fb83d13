/*
 * Custo storage through RepositorioBase alone; the count it returns per subscriber is where an
 * import resumes paging.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class CustoRepositorio : RepositorioBase<Custo>, ICustoRepositorio
    {
        public CustoRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
