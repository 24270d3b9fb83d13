/*
 * Stores subscribers and finds them by remote id or CNPJ; other repositories scope their queries
 * to the key a stored subscriber gets.
 */
using System.Linq;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class AssinanteRepositorio : RepositorioBase<Assinante>, IAssinanteRepositorio
    {
        public AssinanteRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }

        /// <summary>
        /// True when no stored subscriber has this remote id.
        /// </summary>
        public bool ValidarId(string idVarejoFacil, Assinante assinante)
        {
            // Checks idVarejoFacil against all stored subscribers.
            return !_contexto.Set<Assinante>().Any(x => x.idVarejoFacil == idVarejoFacil);
        }

        public Assinante ObterPorCNPJ(string cnpj)
        {
            // Exact match; null when none, and an unspecified one among duplicates since no order
            // is applied.
            return _contexto.Set<Assinante>().FirstOrDefault(x => x.cnpj == cnpj);
        }
    }
}
