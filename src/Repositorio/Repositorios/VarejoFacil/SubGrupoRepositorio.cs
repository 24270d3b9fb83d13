using System.Linq;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class SubGrupoRepositorio : RepositorioBase<SubGrupo>, ISubGrupoRepositorio
    {
        public SubGrupoRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }

        /// <summary>
        /// True when this subscriber has no subgroup with this remote id in this section yet.
        /// </summary>
        public bool ValidarId(string idVarejoFacil, Assinante assinante, int secaoId)
        {
            return !DoAssinante(assinante).Any(x => x.idVarejoFacil == idVarejoFacil && x.secaoId == secaoId);
        }
    }
}
