namespace VellaLix.Service.Types
{
    /// <summary>
    /// One device of the signed-in user; its members come with their first reader.
    /// </summary>
    public class UserDevice
    {
        public long id { get; set; }
    }
}
