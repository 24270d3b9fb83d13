/*
 * API controller that receives IDevolucaoRepositorio, ICategoriaFinanceiraRepositorio,
 * IAssinanteRepositorio and an AutoMapper mapper from dependency injection and stores each in a
 * read-only field.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class FinanceiroVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        private readonly IDevolucaoRepositorio _devolucaoRepositorio;
        private readonly ICategoriaFinanceiraRepositorio _categoriaFinanceiraRepositorio;
        private readonly IAssinanteRepositorio _assinanteRepositorio;
        private readonly IMapper _mapper;
        /// <summary>
        /// The container resolves parameters by type, so their order here and the assignment order
        /// below are unrelated; all four services must be registered or the controller cannot be
        /// created.
        /// </summary>
        public FinanceiroVarejoFacilController(IDevolucaoRepositorio devolucaoRepositorio, IMapper mapper, ICategoriaFinanceiraRepositorio categoriaFinanceiraRepositorio, IAssinanteRepositorio assinanteRepositorio)
        {
            _categoriaFinanceiraRepositorio = categoriaFinanceiraRepositorio;
            _devolucaoRepositorio = devolucaoRepositorio;
            _assinanteRepositorio = assinanteRepositorio;
            _mapper = mapper;
        }


    }
}
