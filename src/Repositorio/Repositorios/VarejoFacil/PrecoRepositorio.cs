/*
 * Prices need nothing beyond RepositorioBase: one immediate save per record and a per-subscriber
 * row count as the paging offset.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class PrecoRepositorio : RepositorioBase<Preco>, IPrecoRepositorio
    {
        public PrecoRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
