using System;
using System.Linq;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.ChefWeb
{
    public class VendaChefWebRepositorio : RepositorioBase<VendaChefWeb>, IVendaChefWebRepositorio
    {
        public VendaChefWebRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }

        /// <summary>
        /// The day of the newest stored sale of the store with this name; today when there is none.
        /// </summary>
        public DateTime BuscarUltimaData(string nomeLoja)
        {
            var ultima = _contexto.Set<VendaChefWeb>().Where(x => x.Loja.Nome == nomeLoja)
                .OrderByDescending(x => x.DataMovimento).Select(x => (DateTime?)x.DataMovimento).FirstOrDefault();
            return (ultima ?? DateTime.Now).Date;
        }

        /// <summary>
        /// True when no stored sale has this SEFAZ key and protocol.
        /// </summary>
        public bool ValidarId(string chaveSefaz, string protocolo)
        {
            return !_contexto.Set<VendaChefWeb>().Any(x => x.ChaveSefaz == chaveSefaz && x.ProtocoloAutorizacaoSefaz == protocolo);
        }
    }
}
