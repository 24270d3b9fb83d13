/*
 * Failure reply that lists error messages in Erros, which is null if never assigned.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.Responses
{
    public class AuthFailedResponse
    {
        public IEnumerable<string> Erros { get; set; }
    }
}
