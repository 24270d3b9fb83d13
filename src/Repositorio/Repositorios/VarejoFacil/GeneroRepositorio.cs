/*
 * Genero records use only RepositorioBase; PegarUltimoValor returns 0 for a subscriber without
 * stored rows, so paging starts at the beginning.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class GeneroRepositorio : RepositorioBase<Genero>, IGeneroRepositorio
    {
        public GeneroRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
