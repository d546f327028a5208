namespace Valberio.Lansatix.Core.Controls
{
    /// <summary>
    /// The answers a message box hands back to its caller.
    /// </summary>
    public static class MessageboxNew
    {
        public enum ButtonResults
        {
            OK,
            Cancel
        }
    }
}
