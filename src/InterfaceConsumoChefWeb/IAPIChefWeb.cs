/*
 * Refit client contract. Each method POSTs its argument as the JSON body to a path relative to the
 * client's base address, then deserializes the reply into the return type. The token travels
 * inside the request body objects, not in a header.
 */
using APICalsarex.Contratos.V1.ChefWebRequests;
using APICalsarex.Contratos.V1.ChefWebResponse;
using Refit;
using System.Threading.Tasks;

namespace APICalsarex.InterfaceConsumoChefWeb
{
    public interface IAPIChefWeb
    {
        [Post("/Token/GerarToken")]
        Task <AuthResponseLoginChefWeb> Auth([Body]UsuarioChefWeb user);

        [Post("/FechamentoCaixa/ObterFechamentoCaixa")]
        Task <FechamentoChefWebResponse> Fechamento([Body]FechamentoChefWebRequests fechamento);

        [Post("/CapaVenda/ListPorDataIntegracaoChefWeb")]
        Task <VendaChefWebResponse> Venda([Body]VendaChefWebRequest venda);
    }
}
