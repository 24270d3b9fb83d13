/*
 * Generic base contract whose one member, Adicionar, takes an entity; TEntidade must be a
 * reference type.
 */
namespace APICalsarex.Dominio.Contratos
{
    public interface IRepositorioPadrao<TEntidade> where TEntidade : class
    {
        void Adicionar(TEntidade entidade);
    }
}
