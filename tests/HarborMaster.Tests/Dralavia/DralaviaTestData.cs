using System;
using System.IO;

namespace HarborMaster.Tests.Dralavia
{
    /// <summary>
    /// Points the engine stand-in's Resources at the test data under Dralavia/Assets (copied to
    /// the output) for the time of one test.
    /// </summary>
    public abstract class DralaviaTestData : IDisposable
    {
        readonly string m_PreviousRoot = UnityEngine.Resources.RootPath;

        protected DralaviaTestData()
        {
            UnityEngine.Resources.RootPath = Path.Combine(AppContext.BaseDirectory, "Dralavia", "Assets");
        }

        public void Dispose()
        {
            UnityEngine.Resources.RootPath = m_PreviousRoot;
        }
    }
}
