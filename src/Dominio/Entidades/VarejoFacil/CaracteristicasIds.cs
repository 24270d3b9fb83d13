/*
 * Wrapper for one int id, so that Produto can hold a list of them in caracteristicasIds.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class CaracteristicasIds
    {
        public int caracteristicasIds { get; set; }
    }
}
