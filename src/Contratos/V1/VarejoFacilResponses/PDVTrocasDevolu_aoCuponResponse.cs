namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    /// <summary>
    /// Has no members, and the type name contains a non-ASCII character.
    /// </summary>
    public class PDVTrocasDevoluçaoCuponResponse
    {
        
    }
}
