/*
 * Result of IAPIChefWeb.Auth. Erro stays null when the reply omits it, so check Sucesso before
 * using Token.
 */
using System;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.ChefWebResponse
{
    public class AuthResponseLoginChefWeb
    {
        public string Token { get; set; }
        public DateTime DataExpiração { get; set; }
        public bool Sucesso { get; set; }
        public ICollection<string> Erro { get; set; }
    }
}
