// Stand-in for UnityEngine.Networking (UnityWebRequest, pre-2017.2 API) and WWW: real HTTP through System.Net.Http on a worker thread, done on a later frame.
// Only this machine is reachable: a request to any other host fails as on a device without a network,
// unless the start resolves that host to this machine in Hosts (as a device's network would).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
  public class UnityWebRequest : IDisposable
  {
    internal static readonly HttpClient Http = new HttpClient();
    /// <summary>Host name -> root on this machine ("http://127.0.0.1:PORT") that requests to that host go to.</summary>
    public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>();
    private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

    public UnityWebRequest(string url, string method)
    {
      this.url = url;
      this.method = method;
    }

    public string url { get; set; }
    public string method { get; set; }
    public DownloadHandler downloadHandler { get; set; }
    public UploadHandler uploadHandler { get; set; }
    public bool disposeDownloadHandlerOnDispose { get; set; } = true;
    public bool isError { get; private set; }
    public bool isDone { get; private set; }
    public long responseCode { get; private set; }
    public string error { get; private set; }

    public static UnityWebRequest GetTexture(string uri, bool nonReadable)
    {
      return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture(!nonReadable) };
    }

    public void SetRequestHeader(string name, string value)
    {
      headers[name] = value;
    }

    public AsyncOperation Send()
    {
      var op = new AsyncOperation();
      var message = new HttpRequestMessage(new HttpMethod(method), url);
      if (message.RequestUri.IsAbsoluteUri && Hosts.TryGetValue(message.RequestUri.Host, out var root)) message.RequestUri = new Uri(root + message.RequestUri.PathAndQuery);
      if (uploadHandler != null && uploadHandler.data != null)
      {
        message.Content = new ByteArrayContent(uploadHandler.data);
        if (uploadHandler.contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
      }
      foreach (var h in headers)
        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
        {
          message.Content.Headers.Remove(h.Key);
          message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
        }
      Fetch.Run(message, (code, body, err) =>
      {
        responseCode = code;
        error = err;
        isError = err != null;
        if (downloadHandler != null && body != null) downloadHandler.Receive(body);
        isDone = true;
        op.isDone = true;
      });
      return op;
    }

    /// <summary>
    /// Dispose does nothing in this stub. Unity's Dispose releases the request and, when
    /// disposeDownloadHandlerOnDispose is true, its handlers as well.
    /// </summary>
    public void Dispose()
    {
    }
  }

  internal static class Fetch
  {
    // Runs the request on a worker thread and hands (status, body, error) to the main thread.
    internal static void Run(HttpRequestMessage message, Action<long, byte[], string> done)
    {
      long code = 0;
      byte[] body = null;
      string err = null;
      var finish = EngineLoop.ThisRun(() => done(code, body, err));
      Task.Run(async () =>
      {
        try
        {
          var host = message.RequestUri.Host;
          if (message.RequestUri.IsFile)
          {
            body = File.ReadAllBytes(message.RequestUri.LocalPath);
            code = 200;
          }
          else if (host != "localhost" && !(IPAddress.TryParse(host.Trim('[', ']'), out var ip) && IPAddress.IsLoopback(ip)))
            err = "Cannot resolve destination host";
          else
            using (var response = await UnityWebRequest.Http.SendAsync(message))
            {
              code = (long) response.StatusCode;
              body = await response.Content.ReadAsByteArrayAsync();
            }
        }
        catch (Exception e)
        {
          err = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
        }
        EngineLoop.Post(finish);
      });
    }
  }

  public abstract class DownloadHandler
  {
    public byte[] data { get; private set; }
    public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }

    internal virtual void Receive(byte[] body)
    {
      data = body;
    }
  }

  public sealed class DownloadHandlerBuffer : DownloadHandler
  {
  }

  public sealed class DownloadHandlerTexture : DownloadHandler
  {
    /// <summary>
    /// The readable argument is ignored here. In Unity, false gives a texture whose pixel data
    /// scripts cannot read.
    /// </summary>
    public DownloadHandlerTexture(bool readable)
    {
    }

    public Texture2D texture { get; private set; }

    internal override void Receive(byte[] body)
    {
      base.Receive(body);
      texture = Texture2D.FromImage(body);
    }
  }

  public abstract class UploadHandler
  {
    public byte[] data { get; protected set; }
    public string contentType { get; set; }
  }

  public sealed class UploadHandlerRaw : UploadHandler
  {
    public UploadHandlerRaw(byte[] data)
    {
      this.data = data;
    }
  }
}

namespace UnityEngine
{
  public class WWW : CustomYieldInstruction, IDisposable
  {
    public WWW(string url)
    {
      this.url = url;
      var uri = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri("file://" + url.Substring(7).TrimStart('/').Insert(0, "/")) : new Uri(url);
      Networking.Fetch.Run(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, uri), (code, body, err) =>
      {
        bytes = body ?? new byte[0];
        error = err ?? (code >= 400 ? code + " " + (System.Net.HttpStatusCode) code : null);
        isDone = true;
      });
    }

    public string url { get; private set; }
    public bool isDone { get; private set; }
    public string error { get; private set; }
    public byte[] bytes { get; private set; }
    public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
    public override bool keepWaiting { get { return !isDone; } }

    /// <summary>
    /// The clip is made from the url alone with zero samples, and the downloaded bytes are never
    /// decoded. Unity decodes the fetched audio into the clip.
    /// </summary>
    public AudioClip GetAudioClip(bool threeD, bool stream)
    {
      return AudioClip.Create(url, 0, 1, 44100, threeD, stream);
    }

    public void Dispose()
    {
    }
  }
}
