/*
 * Price contract: Adicionar plus an int query per Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IPrecoRepositorio : IRepositorioPadrao<Preco>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
