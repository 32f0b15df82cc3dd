/*
 * Runs a request against a handler of type S and always returns a fresh T. An exception from
 * DoExecute is logged and its message is placed in ErrorMessage, so callers check the response
 * instead of catching.
 */
using System;

using GalbeRel.AutomationCore.Logging;

namespace GalbeRel.AutomationCore.Messaging
{
    [Serializable]
    public abstract class AbstractExecutableXmlRequest<S, T> : XmlRequest, IExecutableXmlRequest<S> where T : XmlResponse, new()
    {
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

        protected abstract void DoExecute(S doer, T response);
    }
}
