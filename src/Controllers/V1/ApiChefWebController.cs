using AutoMapper;
using APICalsarex.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Net.Http;
using System.Security.Cryptography;
using APICalsarex.Dominio;
using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class ApiChefWebController : Controller
    {
        private readonly IVendaChefWebRepositorio _vendachefwebRepositorio;
        private readonly IFechamentoChefWebRepositorio _fechamentochefwebRepositorio;
        private readonly IMapper _mapper;

        /// <summary>
        /// All three dependencies come from DI for each request and are stored in the fields above.
        /// </summary>
        public ApiChefWebController(IVendaChefWebRepositorio vendachefwebRepositorio
                                   ,IFechamentoChefWebRepositorio fechamentochefwebRepositorio
                                   ,IMapper mapper)
        {
            _vendachefwebRepositorio = vendachefwebRepositorio;
		    _fechamentochefwebRepositorio = fechamentochefwebRepositorio;
            _mapper = mapper;
        }
    }//ApiChefWebController
}//V1
