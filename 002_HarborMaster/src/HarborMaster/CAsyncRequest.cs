using System;

namespace HarborMaster
{
	/// <summary>
    /// Base class for requests.
    /// </summary>
    public abstract class CAsyncRequest : IAsyncRequest
    {
        private CDralaviaGenericDelegate<Action<CAsyncResponse>> m_ResponseDelegate = null;

        protected abstract void ReleaseResources();

        /// <summary>
        /// Registers a response callback on the request.
        /// </summary>
        public void AddCallback(Action<CAsyncResponse> _callback)
        {
            // Several callbacks may be registered; each receives the same response.
            this.m_ResponseDelegate += _callback;
        }   

        /// <summary>
        /// Removes a registered response callback from the request.
        /// </summary>
        public void RemoveCallback(Action<CAsyncResponse> _callback)
        {
            this.m_ResponseDelegate -= _callback;
        }      

        public void Destroy()
        {
            if (this.m_ResponseDelegate != null)
            {
                // Callbacks are dropped before resources are released, so a later DispatchResponse
                // reaches no one.
                this.m_ResponseDelegate.Clear();
            }
            
            this.ReleaseResources();
        }

        protected void DispatchResponse(CAsyncResponse _response)
        {
            // Skips dispatch when nothing is registered or the delegate reports itself invalid.
            if (this.m_ResponseDelegate != null && this.m_ResponseDelegate.Valid)
            {
                this.m_ResponseDelegate.Invoke(_response);
            }
        }
    }
}
