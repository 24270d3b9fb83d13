namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    /// <summary>
    /// Has no members.
    /// </summary>
    public class PDVTrocasDevolucaoCuponResponse
    {
        
    }
}
