namespace NemoClient.ViewModel
{
    /// <summary>
    /// The access server's notice that the user's profile changed.
    /// </summary>
    public class NotificationUserinfo
    {
        public string displayName { get; set; }
    }
}
