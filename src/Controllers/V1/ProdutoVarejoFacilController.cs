using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using APICalsarex.Contratos.V1;
using APICalsarex.Contratos.V1.Requests;
using APICalsarex.Contratos.V1.Responses;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades;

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
