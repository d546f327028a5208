// Stand-in for the AutoUpdater.NET library (not served here): only AutoUpdater.Start(string), which the
// app calls at start with the address of its update list. The stand-in checks that the address is an
// absolute URI and makes no network call; no update is ever offered.
using System;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static void Start(string appCast)
        {
            if (!Uri.TryCreate(appCast, UriKind.Absolute, out _))
            {
                throw new ArgumentException("The update list address is not an absolute URI: " + appCast, nameof(appCast));
            }
        }
    }
}
