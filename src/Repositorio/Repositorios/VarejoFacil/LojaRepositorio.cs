using System.Linq;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class LojaRepositorio : RepositorioBase<Loja>, ILojaRepositorio
    {
        public LojaRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }

        /// <summary>
        /// The document number of this subscriber's store whose remote id is lojaId; null when
        /// there is none.
        /// </summary>
        public string PegarCNPJ(int lojaId, Assinante assinante)
        {
            var idVarejoFacil = lojaId.ToString();
            return DoAssinante(assinante).Where(x => x.idVarejoFacil == idVarejoFacil).Select(x => x.numeroDoDocumento).FirstOrDefault();
        }
    }
}
