/*
 * Holds the response body together with an HttpWebResponse and a UnityWebRequest; the constructor
 * stores all three as given, nulls included, and the getters return them without any check.
 */
using System.Net;
using UnityEngine.Networking;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
	public class ResultWrapper
	{
		private readonly byte[] bytes;
		private readonly HttpWebResponse response;
		private readonly UnityWebRequest unityResponse;

		public ResultWrapper(byte[] bytes, HttpWebResponse response, UnityWebRequest unityResponse)
		{
			this.bytes = bytes;
			this.response = response;
			this.unityResponse = unityResponse;
		}

		public byte[] Bytes { get { return bytes; } }

		public HttpWebResponse Response { get { return response; } }

		public UnityWebRequest UnityResponse { get { return unityResponse; } }
	}
}
