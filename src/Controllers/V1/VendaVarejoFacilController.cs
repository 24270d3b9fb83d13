/*
 * API controller that receives IVendaRepositorio, IAssinanteRepositorio and an AutoMapper mapper
 * from dependency injection and stores them in read-only fields.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class VendaVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        private readonly IAssinanteRepositorio _assinanteRepositorio;
        private readonly IVendaRepositorio _vendaRepositorio;
        private readonly IMapper _mapper;

        /// <summary>
        /// All three services must be registered with the container, or the controller cannot be
        /// created.
        /// </summary>
        public VendaVarejoFacilController(IVendaRepositorio vendaRepositorio, IAssinanteRepositorio assinanteRepositorio, IMapper mapper)
        {
            _assinanteRepositorio = assinanteRepositorio;
            _vendaRepositorio = vendaRepositorio;
            _mapper = mapper;
        }

    }
}
