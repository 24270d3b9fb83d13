/*
 * Returned-coupon contract adding an int query, PegarUltimoValor, per Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IDevolucaoCupomRepositorio : IRepositorioPadrao<DevolucaoCupom>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
