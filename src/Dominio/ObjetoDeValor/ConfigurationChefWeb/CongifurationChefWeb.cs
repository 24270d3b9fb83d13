namespace APICalsarex.Dominio.ObjetoDeValor.ConfigurationChefWeb
{
    /// <summary>
    /// Sign-in and address of the ChefWeb service.
    /// </summary>
    public class CongifurationChefWeb
    {
        public string Chave { get; set; }
        public string NumeroSerialLoja { get; set; }
        public string Senha { get; set; }
        public string UrlBase { get; set; }
        public string Usuario { get; set; }
    }
}
