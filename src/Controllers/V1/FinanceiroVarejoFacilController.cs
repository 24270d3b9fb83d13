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
    public class FinanceiroVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        private readonly IDevolucaoRepositorio _devolucaoRepositorio;
        private readonly ICategoriaFinanceiraRepositorio _financeiroCategoria;
        private readonly IAssinanteRepositorio _assinanteRepositorio;
        private readonly IMapper _mapper;
        public FinanceiroVarejoFacilController(IDevolucaoRepositorio devolucaoRepositorio, IMapper mapper, ICategoriaFinanceiraRepositorio financeiroCategoria, IAssinanteRepositorio assinanteRepositorio)
        {
            _financeiroCategoria = financeiroCategoria;
            _devolucaoRepositorio = devolucaoRepositorio;
            _assinanteRepositorio = assinanteRepositorio;
            _mapper = mapper;
        }


    }
}
