/*
 * API controller with no dependencies, holding only two token key constants and an empty
 * constructor.
 */
using Microsoft.AspNetCore.Mvc;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class AutenticacaoVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        public AutenticacaoVarejoFacilController()
        {

        }
    }
}
