/*
 * API controller that receives IGeneroRepositorio, ICustoRepositorio, IProdutoRepositorio,
 * IAssinanteRepositorio and an AutoMapper mapper from dependency injection, storing each in a
 * read-only field.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class ProdutoVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        private readonly IAssinanteRepositorio _assinanteRepositorio;
        private readonly IGeneroRepositorio _generoRepositorio;
        private readonly ICustoRepositorio _custoRepositorio;
        private readonly IProdutoRepositorio _produtoRepositorio;
        private readonly IMapper _mapper;

        /// <summary>
        /// Parameters are resolved by type, so assigning them in a different order is harmless; all
        /// five services must be registered or construction fails.
        /// </summary>
        public ProdutoVarejoFacilController(IGeneroRepositorio generoRepositorio, ICustoRepositorio custoRepositorio, IProdutoRepositorio produtoRepositorio, IAssinanteRepositorio assinanteRepositorio, IMapper mapper)
        {
            _assinanteRepositorio = assinanteRepositorio;
            _produtoRepositorio = produtoRepositorio;
            _generoRepositorio = generoRepositorio;
            _custoRepositorio = custoRepositorio;
            _mapper = mapper;
        }
    }
}
