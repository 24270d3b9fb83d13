using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using Microsoft.EntityFrameworkCore;

namespace APICalsarex.Repositorio.RepositorioPadrao
{
    public class RepositorioBase<TEntidade> : IRepositorioPadrao<TEntidade> where TEntidade : class
    {
        protected readonly APICalsarexContexto _contexto;

        public RepositorioBase(APICalsarexContexto contexto)
        {
            _contexto = contexto;
        }

        /// <summary>
        /// Saves the record at once, with its children.
        /// </summary>
        public void Adicionar(TEntidade entidade)
        {
            _contexto.Set<TEntidade>().Add(entidade);
            _contexto.SaveChanges();
        }

        /// <summary>
        /// How many records of this subscriber are stored: the offset the import resumes paging at.
        /// </summary>
        public int PegarUltimoValor(Assinante assinante)
        {
            return DoAssinante(assinante).Count();
        }

        public async Task<IEnumerable<TEntidade>> ObterTodos()
        {
            return await _contexto.Set<TEntidade>().Include("assinante").ToListAsync();
        }

        /// <summary>
        /// The records of this subscriber (of none, when it is null), matched on the key column
        /// that the database gave the stored subscriber.
        /// </summary>
        protected IQueryable<TEntidade> DoAssinante(Assinante assinante)
        {
            var chave = assinante == null ? null : (int?)_contexto.Entry(assinante).Property("Chave").CurrentValue;
            return _contexto.Set<TEntidade>().Where(x => EF.Property<int?>(x, "assinanteChave") == chave);
        }
    }
}
