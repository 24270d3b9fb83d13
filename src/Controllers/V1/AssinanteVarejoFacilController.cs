/*
 * API controller that receives an IAssinanteRepositorio and an AutoMapper mapper from dependency
 * injection and keeps them in read-only fields, next to three string constants whose values match
 * their names.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class AssinanteVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        private readonly IAssinanteRepositorio _assinanteRepositorio;
        private readonly IMapper _mapper;

        public AssinanteVarejoFacilController(IAssinanteRepositorio assinanteRepositorio, IMapper mapper)
        {
            _assinanteRepositorio = assinanteRepositorio;
            _mapper = mapper;
        }
    }
}
