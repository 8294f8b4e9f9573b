namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// The enterprise contacts reply; its members come with their first reader.
    /// </summary>
    public class EntContResponse
    {
    }
}
