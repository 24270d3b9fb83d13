/*
 * Wrapper holding one store id as an int.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class LocaisDaLojaId
    {
        public int idLoja { get; set; }
    }
}
