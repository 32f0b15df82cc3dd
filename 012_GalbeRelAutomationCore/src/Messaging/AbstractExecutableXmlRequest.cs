/*
 * Runs a request against a handler of type S and returns a new T even when DoExecute throws. The
 * exception is logged, its message goes into ErrorMessage, and fields set before it stay.
 */
using System;
using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging
{
	[Serializable]
	public abstract class AbstractExecutableXmlRequest<S,T> : XmlRequest, IExecutableXmlRequest<S> 
		where T : XmlResponse, new()
	{		
		#region IExecutableXmlRequest<S> Members

		public XmlResponse Execute(S doer)
		{
			T response = new T();

			try
			{
				DoExecute(doer, response);
			}
			catch (Exception e)
			{
                Logger.Error(e);

				response.ErrorMessage = e.Message;
 			}
			
			return response;
		}

		#endregion

        protected abstract void DoExecute(S doer, T response);
	}
}
