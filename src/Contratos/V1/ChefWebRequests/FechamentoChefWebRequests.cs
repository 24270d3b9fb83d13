/*
 * Request body for IAPIChefWeb.Fechamento: a token, several numeric store ids, and a date range.
 */
using System;

namespace APICalsarex.Contratos.V1.ChefWebRequests
{
    public class FechamentoChefWebRequests
    {
        public string Token { get; set; }
        public int[] Lojas { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
    }
}
