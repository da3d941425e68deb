// Stands in for the Fabric Crashlytics SDK (Fabric.Crashlytics): the cheat panel's test crashes.
// Nothing is sent: a non-fatal is kept in a list, a crash is thrown as an exception.
using System;
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        internal static readonly List<Exception> s_NonFatals = new List<Exception>();

        public static void ThrowNonFatal()
        {
            s_NonFatals.Add(new InvalidOperationException("Crashlytics non-fatal test exception"));
        }

        public static void Crash()
        {
            throw new InvalidOperationException("Crashlytics test crash");
        }
    }
}
