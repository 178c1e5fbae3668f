namespace Core.Common.Server
{
    /// <summary>
    /// One entry of the update server's version list (an XML ArrayOfActualAssemblyInfo).
    /// </summary>
    public class ActualAssemblyInfo
    {
        public OSVersion OSVersion { get; set; }
    }
}
