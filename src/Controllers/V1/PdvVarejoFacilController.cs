/*
 * API controller whose constructor receives IRecebimentoRepositorio, IPagamentoRepositorio,
 * IDevolucaoCupomRepositorio, IAssinanteRepositorio and an AutoMapper mapper from dependency
 * injection, storing each in a read-only field.
 */
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public class PdvVarejoFacilController : Controller
    {
        private const string REFRESHTOKEN = "RefreshToken";
        private const string ACESSTOKEN = "AcessToken";
        private const string ASSINANTECNPJ = "ASSINANTECNPJ";

        private readonly IAssinanteRepositorio _assinanteRepositorio;
        private readonly IRecebimentoRepositorio _recebimentoRepositorio;
        private readonly IPagamentoRepositorio _pagamentoRepositorio;
        private readonly IDevolucaoCupomRepositorio _devolucaoCupomRepositorio;
        private readonly IMapper _mapper;

        /// <summary>
        /// Parameters are resolved by type, so the assignment order below, which differs from the
        /// parameter order, has no effect; all five services must be registered or construction
        /// fails.
        /// </summary>
        public PdvVarejoFacilController(IRecebimentoRepositorio recebimentoRepositorio, IPagamentoRepositorio pagamentoRepositorio, IDevolucaoCupomRepositorio devolucaoCupomRepositorio, 
                                        IAssinanteRepositorio assinanteRepositorio, IMapper mapper)
        {
            _assinanteRepositorio = assinanteRepositorio;
            _devolucaoCupomRepositorio = devolucaoCupomRepositorio;
            _pagamentoRepositorio = pagamentoRepositorio;
            _recebimentoRepositorio = recebimentoRepositorio;
            _mapper = mapper;
        }

    }
}
