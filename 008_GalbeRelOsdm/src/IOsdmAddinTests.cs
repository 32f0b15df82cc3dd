using System.Runtime.InteropServices;

namespace GalbeRel
{
    /// <summary>
    /// The self-tests an add-in offers: SetUp, then RunTest for each index below Count, then
    /// TearDown; the same userParam goes to SetUp and RunTest.
    /// </summary>
    [ComVisible(true)]
    public interface IOsdmAddinTests
    {
        int Count { get; }

        void SetUp(ref object userParam);

        void RunTest(int testIndex, ref object userParam);

        void TearDown();

        string TestName(int testIndex);
    }
}
