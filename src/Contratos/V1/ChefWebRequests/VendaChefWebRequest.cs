/*
 * Request body for IAPIChefWeb.Venda: a token, a single store code as text, and the integration
 * date range.
 */
using System;

namespace APICalsarex.Contratos.V1.ChefWebRequests
{
    public class VendaChefWebRequest
    {
        public string Token { get; set; }
        public string CodigoLoja { get; set; }
        public DateTime DataInicialIntegracaoChefWeb { get; set; }
        public DateTime DataFinalIntegracaoChefWeb { get; set; }
    }
}
