/*
 * Login body with lower-case username and password keys.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilRequests
{
    public class Usuario
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
