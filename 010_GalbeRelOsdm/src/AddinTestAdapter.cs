/*
 * Forwards the host's test-contract calls to an IAddinTests view and tolerates a null view by
 * doing nothing or returning defaults.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;

namespace GalbeRel.Osdm
{
	public class AddinTestAdapter : ContractBase, GalbeRel.Osdm.Contracts.IAddinTestsContract
	{
		IAddinTests _testView;

		public AddinTestAdapter(IAddinTests testView)
		{
			_testView = testView;
		}

		public virtual void RunTest(int testIndex,  ref Object userParam)
		{
			// testIndex is passed through without a range check; any bounds handling is left to
			// the view.
			if (_testView != null) _testView.RunTest(testIndex, ref userParam);
			GC.KeepAlive(this);
		}

		public virtual void SetUp( ref Object userParam)
		{
			if (_testView != null) _testView.SetUp( ref userParam);
			GC.KeepAlive(this);
		}

		public virtual void TearDown()
		{
			if (_testView != null) _testView.TearDown();
			GC.KeepAlive(this);
		}

		public virtual String TestName(int testIndex)
		{
			// With no view, TestName yields null and Count yields 0, so a host loop over Count
			// runs no tests.
			var result = _testView == null ? default(String) : _testView.TestName(testIndex);
			GC.KeepAlive(this);
			return result;
		}

		public virtual int Count
		{
			get
			{
				var result = _testView == null ? default(int) : _testView.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
