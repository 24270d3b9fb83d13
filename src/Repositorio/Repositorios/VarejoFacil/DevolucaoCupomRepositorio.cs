/*
 * Only RepositorioBase's members; each Adicionar is its own SaveChanges, so a failing record does
 * not undo ones saved before it.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class DevolucaoCupomRepositorio : RepositorioBase<DevolucaoCupom>, IDevolucaoCupomRepositorio
    {
        public DevolucaoCupomRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
