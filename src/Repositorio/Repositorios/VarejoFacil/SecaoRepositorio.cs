using System.Linq;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class SecaoRepositorio : RepositorioBase<Secao>, ISecaoRepositorio
    {
        public SecaoRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }

        /// <summary>
        /// True when this subscriber has no section with this remote id yet.
        /// </summary>
        public bool ValidarId(string idVarejoFacil, Assinante assinante)
        {
            return !DoAssinante(assinante).Any(x => x.idVarejoFacil == idVarejoFacil);
        }
    }
}
