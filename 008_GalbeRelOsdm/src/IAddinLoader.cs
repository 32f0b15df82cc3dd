namespace GalbeRel.Osdm
{
    /// <summary>
    /// Loads add-ins of one kind (source file, assembly, System.AddIn add-in) and keeps them by
    /// id. Unload answers 1 when it forgot the add-in and 0 otherwise; GetAddinNameFromService names the
    /// loaded add-in that provides a service, or null.
    /// </summary>
    internal interface IAddinLoader
    {
        IOsdmAddin Load(string addinid, string filename, string addinClassName);

        int Unload(string addinid);

        string GetAddinNameFromService(string serviceName);
    }
}
