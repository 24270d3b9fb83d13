/*
 * Refit contract for ChefWeb: each method POSTs its argument as the body to its path under the
 * client's base address and returns the deserialized reply.
 */
using APICalsarex.Contratos.V1.ChefWebRequests;
using APICalsarex.Contratos.V1.ChefWebResponse;
using Refit;
using System.Threading.Tasks;

namespace APICalsarex.InterfaceConsumoChefWeb
{
    public interface IAPI
    {
        [Post("/Auth")]
        Task<AuthResponseLoginChefWeb> Auth(UsuarioChefWeb user);

        [Post("/Fechamento")]
        Task<FechamentoChefWebResponse> Fechamento(FechamentoChefWebRequests fechamento);

        [Post("/Venda")]
        Task<VendaChefWebResponse> Venda(VendaChefWebRequest venda);
    }
}
