namespace TelsaFen.MeldaVel.Client.Scenes.MapBox
{
	using System;
	using Mapbox;

    /// <summary>
    ///    This class responds with the Response synchronously.
    /// </summary>
    internal class InstantAsyncRequest : IAsyncRequest
    {
		/// <summary>
		/// Cleared after the first Fire or on Cancel, so the callback runs at most once.
		/// </summary>
		private Action<Response> callback;

		public InstantAsyncRequest(Action<Response> callback)
		{
			this.callback = callback;
		}
        
        /// <summary>Invokes the callback once with the given response.</summary>
        /// <param name="response">Response object to pass to the Callback.</param>
        public IAsyncRequest Fire(Response response)
        {
			if (callback != null)
			{
				callback(response);
				// Nulled after invoking so a second Fire or a late Cancel has no effect.
				callback = null;
			}

            return this;
        }

        /// <summary>
        /// Cancels the request.
        /// </summary>
        public void Cancel()
        {
			callback = null;
        }
    }
}
