using APICalsarex.Contratos.V1;
using APICalsarex.Contratos.V1.Requests;
using APICalsarex.Contratos.V1.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class EstoqueVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        public EstoqueVarejoFacilController()
        {

        }
    }
}
