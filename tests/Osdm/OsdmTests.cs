using GalbeRel.Osdm;
using Xunit;

namespace GalbeRel.Tests.Osdm
{
	/// <summary>The CAD API on the stand-in of its host's native side (stubs/Osdm).</summary>
	public class OsdmTests
	{
		[Fact]
		public void ApplicationServesMathComputedOnTheNativeSide()
		{
			var app = new Application();
			Assert.False(string.IsNullOrEmpty(app.Version));

			var math = (IMathUtility)app.GetService(typeof(IMathUtility));
			IVector3D z = math.ICreateVector3D(2, 0, 0).CalcICrossProduct(math.ICreateVector3D(0, 3, 0));
			Assert.Equal(new[] { 0.0, 0.0, 6.0 }, new[] { z.X, z.Y, z.Z });
		}

		[Fact]
		public void NativeFailureReachesTheCallerAsItsOsdmException()
		{
			var ex = Assert.Throws<InvalidParameterException>(() => new Application().InqMathUtility().CreateTransform3DFromValues(new double[3]));
			Assert.Contains("CreateTransform3DFromValues", ex.Message);
		}
	}
}
