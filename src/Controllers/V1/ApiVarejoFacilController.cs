/*
 * Exposes an HTTP GET endpoint that, once called, repeats a fixed sequence of method calls with no
 * pause between passes. The controller receives its repositories, an AutoMapper mapper and the
 * application configuration through constructor injection and keeps them in readonly fields for
 * those calls to use. The request ends only when one of the calls throws. The exception's message
 * is then returned as a 400 response.
 */
using APICalsarex.Dominio.Contratos;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;

namespace APICalsarex.Controllers.V1
{
    [ApiController]
    public partial class ApiVarejoFacilController : Controller
    {
        /// <summary>
        /// Every dependency field is readonly and assigned exactly once, in the constructor.
        /// Nothing in this class replaces them afterwards, so they stay the same for the
        /// controller's lifetime.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly IVendaRepositorio _vendaRepositorio;
        private readonly IDevolucaoRepositorio _devolucaoRepositorio;
        private readonly ICategoriaFinanceiraRepositorio _categoriaFinanceiraRepositorio;
        private readonly IAssinanteRepositorio _assinanteRepositorio;
        private readonly IRecebimentoRepositorio _recebimentoRepositorio;
        private readonly IPagamentoRepositorio _pagamentoRepositorio;
        private readonly IDevolucaoCupomRepositorio _devolucaoCupomRepositorio;
        private readonly ILojaRepositorio _lojaRepositorio;
        private readonly IPrecoRepositorio _precoRepositorio;
        private readonly IGeneroRepositorio _generoRepositorio;
        private readonly ICustoRepositorio _custoRepositorio;
        private readonly IProdutoRepositorio _produtoRepositorio;
        private readonly ISecaoRepositorio _secaoRepositorio;
        private readonly IGrupoRepositorio _grupoRepositorio;
        private readonly ISubGrupoRepositorio _subGrupoRepositorio;
        private readonly ISetorRepositorio _setorRepositorio;
        private readonly IVendaChefWebRepositorio _vendaChefWebRepositorio;
        private readonly IFechamentoChefWebRepositorio _fechamentoChefWebRepositorio;
        private readonly IConfiguration _configuration;
        /// <summary>
        /// Each parameter is stored in its matching field with no null check. A dependency that
        /// arrives null is only noticed when a method first uses that field.
        /// </summary>
        public ApiVarejoFacilController(IVendaChefWebRepositorio vendaChefWebRepositorio, IFechamentoChefWebRepositorio fechamentoChefWebRepositorio, IVendaRepositorio vendaRepositorio,
                                        ISetorRepositorio setorRepositorio,
                                         ISubGrupoRepositorio subGrupoRepositorio,
                                         IGrupoRepositorio grupoRepositorio,
                                         ISecaoRepositorio secaoRepositorio,
                                         IGeneroRepositorio generoRepositorio,
                                         ICustoRepositorio custoRepositorio, 
                                         IProdutoRepositorio produtoRepositorio,
                                         IPrecoRepositorio precoRepositorio,
                                         ILojaRepositorio lojaRepositorio,
                                         IRecebimentoRepositorio recebimentoRepositorio,
                                         IPagamentoRepositorio pagamentoRepositorio,
                                         IDevolucaoCupomRepositorio devolucaoCupomRepositorio,
                                         IDevolucaoRepositorio devolucaoRepositorio,
                                         ICategoriaFinanceiraRepositorio categoriaFinanceiraRepositorio,
                                         IAssinanteRepositorio assinanteRepositorio,
                                         IMapper mapper,
                                         IConfiguration configuration)
        {
            _vendaChefWebRepositorio = vendaChefWebRepositorio;
            _fechamentoChefWebRepositorio = fechamentoChefWebRepositorio;
            _categoriaFinanceiraRepositorio = categoriaFinanceiraRepositorio;
            _devolucaoRepositorio = devolucaoRepositorio;
            _assinanteRepositorio = assinanteRepositorio;
            _devolucaoCupomRepositorio = devolucaoCupomRepositorio;
            _pagamentoRepositorio = pagamentoRepositorio;
            _recebimentoRepositorio = recebimentoRepositorio;
            _precoRepositorio = precoRepositorio;
            _lojaRepositorio = lojaRepositorio;
            _produtoRepositorio = produtoRepositorio;
            _generoRepositorio = generoRepositorio;
            _custoRepositorio = custoRepositorio;
            _subGrupoRepositorio = subGrupoRepositorio;
            _grupoRepositorio = grupoRepositorio;
            _setorRepositorio = setorRepositorio;
            _secaoRepositorio = secaoRepositorio;
            _vendaRepositorio = vendaRepositorio;
            _mapper = mapper;
            _configuration = configuration;
        } 

        /// <summary>
        /// Bound to the literal route api/GERAL, without a controller or version token. The action
        /// has no parameters, so every call runs the same sequence.
        /// </summary>
        [HttpGet("api/GERAL")]
        public ActionResult GERAL()
        {
            // The try block encloses the whole loop. A single catch therefore ends the loop and
            // the request together.
            try
            {
                // The loop has no break and no exit condition, so a normal return is never
                // reached. One pass runs every call below in source order, then the next pass
                // starts at once. A run that never throws keeps the request open indefinitely.
                while (true)
                {
                    // The calls are made one after another on the same thread. Each starts only
                    // after the previous one returns, and an exception from any of them skips the
                    // rest of the pass.
                    APIVarejoFacilPARQUE_SHOP_MACEIO_AL();
                    APIVarejoFacilMELVORIO();
                    APIVarejoFacilSHOPPING_PARALELA();
                    APIVarejoFacilSHOPPING_CENTER_LAPA();
                    APIVarejoFacilDORTEZA_JD_SE();
                    APIVarejoFacilSHOPPING_RIO_MAR_SE();
                    APIVarejoFacilPATIO_SHOPPING_MACEIO_AL();
                    APIVarejoFacilSHOPPING_GUARARAPES_PE();
                    APIVarejoFacilSHOPPING_RECIFE_PE();
                    APIVarejoFacilSHOPPING_PAULISTA_PE();
                    APIVarejoFacilSHOPPING_TORVARO_PE();
                    APIVarejoFacilSHOPPING_FENVITEC_OLINDA_PE();
                    APIVarejoFacilSHOPPING_LORVALOR_PE();
                    APIVarejoFacilTALDEMEX_CAMPINA_GRANDE_PB();
                    APIVarejoFacilSYREVEX_SHOPPING_PB();
                    APIVarejoFacilNATAL_SHOPPING_RN();
                    APIVarejoFacilSHOPPING_RIO_MAR_CE();
                    APIVarejoFacilOFF_OUTLET_CE();
                    APIVarejoFacilJOQUEI_CE();
                    APIVarejoFacilIMPERATRIZ_SHOPPING_MA();
                    APIVarejoFacilSHOPP_DOCA_BOULEVARD_PA();
                    APIVarejoFacilSHOPPING_RIO_POTY_PI();
                    APIVarejoFacilEXTRA_PARALELA();
                    VendaIGUATEMI();
                    VendaBELAVISTA();
                    VendaFSA();
                    VendaMANAIRA();
                    VendaNORTE();
                    VendaSSA();
                    // Fechamento runs last in each pass. It runs only after every earlier call in
                    // that pass has returned without throwing.
                    Fechamento();
                }
            }
            catch (Exception m)
            {
                // Any exception from any call ends the loop. Only its Message text is sent back
                // with status 400, so the stack trace and inner exceptions are not included in the
                // response.
                return BadRequest(m.Message);
            }
        }

    }
}
