using System;
using Xunit;

namespace DorlaTra.Tests
{
	/// <summary>
	/// Runs a test's static method in a new AppDomain, so the program's static state (the data log,
	/// the engine) starts fresh; a failure there fails the test.
	/// </summary>
	public static class FreshDomain
	{
		public static void Run(CrossAppDomainDelegate action)
		{
			AppDomain domain = AppDomain.CreateDomain(action.Method.Name, null, AppDomain.CurrentDomain.SetupInformation);
			try
			{
				domain.SetData("action", action);
				domain.DoCallBack(new CrossAppDomainDelegate(RunAction));
				Assert.Null(domain.GetData("failure"));
			}
			finally
			{
				AppDomain.Unload(domain);
			}
		}

		private static void RunAction()
		{
			try
			{
				((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("action"))();
			}
			catch (Exception e)
			{
				AppDomain.CurrentDomain.SetData("failure", e.ToString());
			}
		}
	}
}
