/*
 * Base for handlers that share one SscCommon. A handler registers itself under its base property
 * and forwards its subscribe, unsubscribe and send calls to that SscCommon. Each incoming message
 * is routed to an action in the Handlers dictionary, chosen by the message's first property name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Elrofen.Cameras.MikeAutomation.Sennheiser.Lib
{
    public abstract class ABaseHandler
    {
		#region Properties
		private string mBaseProperty;
        protected virtual string BaseProperty
		{
			get { return mBaseProperty; } 
		}
		#endregion

		protected SscCommon Common;
        protected Dictionary<string, Action<JContainer>> Handlers = new Dictionary<string, Action<JContainer>>();

        public ABaseHandler(SscCommon common, string baseProperty)
        {
			this.mBaseProperty = baseProperty;
            this.Common = common;
            // Every Responding event from the shared SscCommon calls PollOnResponse, which does
            // nothing unless a subclass overrides it.
            this.Common.Responding += (a, b) => PollOnResponse();
			
			// BaseProperty is virtual, so an override supplies the key used here, and that
			// override runs before the derived constructor body.
			common.AddHandler(this.BaseProperty, this);
        }

        protected virtual void PollOnResponse()
		{
		}

        public void Subscribe(params string[] path)
        {
            Common.AddSubscription(path);
        }

        public void Unsubscribe(bool sendCancel, params string[] path)
        {
            Common.RemoveSubscriptions(sendCancel, path);
        }

        public void ResubscribeAll()
        {
            Common.ReSubscribe();
        }

        protected void Send(string data)
        {
            Common.Send(data);
        }

        protected void Send(object value, params string[] path)
        {
            Common.Send(value, path);
        }

        internal void DispatchMessage(JObject data)
        {
            // Only the first property is dispatched, and a name with no handler is ignored. An
            // empty object makes First null, so the cast and the Name access throw.
            string propname = ((JProperty)data.First).Name;
            Action<JContainer> action;

            if (Handlers.TryGetValue(propname, out action))
                action((JContainer)data.First);
        }
    }
}
