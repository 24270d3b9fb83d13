/*
 * API controller that receives ISetorRepositorio, ISubGrupoRepositorio, IGrupoRepositorio,
 * ISecaoRepositorio, IAssinanteRepositorio and an AutoMapper mapper from dependency injection,
 * storing each in a read-only field.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class SecaoVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        private readonly IAssinanteRepositorio _assinanteRepositorio;
        private readonly ISecaoRepositorio _secaoRepositorio;
        private readonly IGrupoRepositorio _grupoRepositorio;
        private readonly ISubGrupoRepositorio _subGrupoRepositorio;
        private readonly ISetorRepositorio _setorRepositorio;
        private readonly IMapper _mapper;

        /// <summary>
        /// The container matches the six parameters by type, so the assignment order below does not
        /// matter; every one of them must be registered, or the controller cannot be created.
        /// </summary>
        public SecaoVarejoFacilController(ISetorRepositorio setorRepositorio, ISubGrupoRepositorio subGrupoRepositorio, IGrupoRepositorio grupoRepositorio, ISecaoRepositorio secaoRepositorio, IAssinanteRepositorio assinanteRepositorio, IMapper mapper)
        {
            _assinanteRepositorio = assinanteRepositorio;
            _subGrupoRepositorio = subGrupoRepositorio;
            _grupoRepositorio = grupoRepositorio;
            _setorRepositorio = setorRepositorio;
            _secaoRepositorio = secaoRepositorio;
            _mapper = mapper;
        }
    }
}
