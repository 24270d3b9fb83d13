/*
 * Devolucao records through RepositorioBase alone; ObterTodos eagerly loads the assinante and no
 * other navigation.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class DevolucaoRepositorio : RepositorioBase<Devolucao>, IDevolucaoRepositorio
    {
        public DevolucaoRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
