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
        /// <summary>
        /// These fields are static, so every request's constructor call overwrites the same
        /// instance for all controller instances. All concurrent requests share whichever
        /// repositories were assigned last.
        /// </summary>
        private static IVendaChefWebRepositorio _vendachefwebRepositorio;
        private static IFechamentoChefWebRepositorio _fechamentochefwebRepositorio;
        private static IMapper _mapper;

        /// <summary>
        /// All three dependencies come from DI for each request and are stored in the shared static
        /// fields above.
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
