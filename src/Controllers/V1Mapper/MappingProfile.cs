/*
 * Registers AutoMapper maps from the response types of two remote sources, VarejoFacil and
 * ChefWeb, to the domain entities that the repositories add. Apart from the two maps that skip id,
 * each map uses AutoMapper's default matching, which copies a source member into the destination
 * member of the same name. If a property is renamed on either side, that value is no longer
 * copied.
 */
using APICalsarex.Contratos.V1.ChefWebResponse;
using APICalsarex.Contratos.V1.VarejoFacilResponses;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using AutoMapper;

namespace APICalsarex.Controllers.V1Mapper
{
    /// <summary>
    /// One map for every _mapper.Map the import controllers make, from the item the remote service
    /// sends to the entity that is stored.
    /// </summary>
    public class MappingProfile : Profile
    {
        /// <summary>
        /// AutoMapper runs this constructor when the profile is added to its configuration, and the
        /// maps exist only after that. Adding a new response-to-entity pair means one more
        /// CreateMap here.
        /// </summary>
        public MappingProfile()
        {
            CreateMap<AssinanteResponse, Assinante>();
            CreateMap<itemDevolucao, Devolucao>();
            CreateMap<itemFinanceiro, CategoriaFinanceira>();
            CreateMap<FinalizacaoPagamentoResponse, FinalizacaoPagamento>();
            CreateMap<ItemPagamentoResponse, ItemPagamento>();
            CreateMap<FinalizacaoRecebimentoResponse, FinalizacaoRecebimento>();
            CreateMap<ItemRecebimentoResponse, ItemRecebimento>();
            CreateMap<itemDevolucaoCupom, DevolucaoCupom>();
            CreateMap<itemPreco, Preco>();
            CreateMap<itemGenero, Genero>();
            CreateMap<itemCusto, Custo>();
            // The remote id of these two is a string; the import keeps it elsewhere and clears id,
            // the key the database fills.
            CreateMap<ComponenteProdutoResponse, Componente>().ForMember(x => x.id, o => o.Ignore());
            // ItemImpostoFederal.id is an int?, so with the member ignored a newly created
            // destination keeps id as null; the same holds for Componente.id above.
            CreateMap<ItemImpostoFederalResponse, ItemImpostoFederal>().ForMember(x => x.id, o => o.Ignore());
            CreateMap<RegimeEstadualProdutoResponse, RegimeEstadualProduto>();
            CreateMap<PautaDoProdutoResponse, PautaDoProduto>();
            CreateMap<EstoqueDoProdutoResponse, EstoqueDoProduto>();
            CreateMap<ItemSecao, Secao>();
            CreateMap<ItemGrupo, Grupo>();
            CreateMap<ItemSubGrupo, SubGrupo>();
            CreateMap<ItemVendaResponse, ItemVenda>();

            // The ChefWeb targets below have no assinante or idVarejoFacil members, unlike several
            // VarejoFacil targets above, so these maps copy only the fields the two sides share by
            // name.
            CreateMap<OperadorChefWebResponse, OperadorChefWeb>();
            CreateMap<LojaChefWebResponse, LojaChefWeb>();
            CreateMap<TotalizadorVendaChefWebResponse, TotalizadorVendaChefWeb>();
            CreateMap<FuncionarioResponse, Funcionario>();
            CreateMap<PagamentosChefWebResponse, PagamentosChefWeb>();
            CreateMap<IcmsChefWebResponse, IcmsChefWeb>();
            CreateMap<CofinsChefWebResponse, CofinsChefWeb>();
            CreateMap<PisChefWebResponse, PisChefWeb>();
            CreateMap<ProdutoChefWebResponse, ProdutoChefWeb>();
            CreateMap<ItensFechamentoResponse, ItensFechamento>();
        }
    }
}
