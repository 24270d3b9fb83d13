/*
 * API controller with an empty parameterless constructor; apart from that, it holds only three
 * string constants for token and CNPJ keys.
 */
using Microsoft.AspNetCore.Mvc;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class ContaEmailVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        public ContaEmailVarejoFacilController()
        {

        }
    }
}
