using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class ApiChefWebController : Controller
    {
        private readonly IVendaChefWebRepositorio _vendaChefWebRepositorio;
        private readonly IFechamentoChefWebRepositorio _fechamentoChefWebRepositorio;
        private readonly IMapper _mapper;

        /// <summary>
        /// All three dependencies come from DI for each request and are stored in the fields above.
        /// </summary>
        public ApiChefWebController(IVendaChefWebRepositorio vendaChefWebRepositorio
                                   ,IFechamentoChefWebRepositorio fechamentoChefWebRepositorio
                                   ,IMapper mapper)
        {
            _vendaChefWebRepositorio = vendaChefWebRepositorio;
            _fechamentoChefWebRepositorio = fechamentoChefWebRepositorio;
            _mapper = mapper;
        }
    }//ApiChefWebController
}//V1
