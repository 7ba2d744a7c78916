using System;
using UnityEngine;

    [NotConverted]
    public static class KGFCoreVersion
    {
        private static Version fCoreVersion = new System.Version(1, 1, 0, 0);

        public static System.Version GetCurrentVersion()
        {
            // Returns a copy, so callers never share the stored instance.
            return fCoreVersion.Clone() as System.Version;
        }
    }
