// Stand-in for Katana's System.Web host (package Microsoft.Owin.Host.SystemWeb, not served): the
// OWIN environment dictionary of one ASP.NET request. The keys of the OWIN specification that
// describe the request and response are read from, and written to, the HttpContext; any other key
// is kept in the dictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Web;

namespace Microsoft.Owin.Host.SystemWeb {
  internal sealed class OwinEnvironment : IDictionary<string, object> {
    private readonly HttpContextBase m_context;
    private readonly Dictionary<string, object> m_items = new Dictionary<string, object>(StringComparer.Ordinal);
    private readonly Dictionary<string, Func<object>> m_getters;
    private readonly Dictionary<string, Action<object>> m_setters;

    public OwinEnvironment(HttpContextBase a_context) {
      m_context = a_context;
      var request = a_context.Request;
      var response = a_context.Response;
      // owin.CallCancelled is always CancellationToken.None here, which never fires; Katana's host
      // gives a token that is cancelled when the client disconnects.
      m_getters = new Dictionary<string, Func<object>>(StringComparer.Ordinal) {
        { "owin.Version", () => "1.0" },
        { "owin.RequestMethod", () => request.HttpMethod },
        { "owin.RequestScheme", () => request.Url.Scheme },
        { "owin.RequestPathBase", () => request.ApplicationPath == "/" ? string.Empty : request.ApplicationPath },
        { "owin.RequestPath", () => request.AppRelativeCurrentExecutionFilePath.Substring(1) + request.PathInfo },
        { "owin.RequestQueryString", () => request.Url.Query.TrimStart('?') },
        { "owin.RequestProtocol", () => request.ServerVariables["SERVER_PROTOCOL"] },
        { "owin.RequestHeaders", () => RequestHeaders },
        { "owin.RequestBody", () => request.InputStream },
        { "owin.ResponseHeaders", () => ResponseHeaders },
        { "owin.ResponseBody", () => response.OutputStream },
        { "owin.ResponseStatusCode", () => response.StatusCode },
        { "owin.ResponseReasonPhrase", () => response.StatusDescription },
        { "owin.CallCancelled", () => CancellationToken.None },
        { "server.RemoteIpAddress", () => request.UserHostAddress },
        { "server.LocalIpAddress", () => request.ServerVariables["LOCAL_ADDR"] },
        { "server.RemotePort", () => request.ServerVariables["REMOTE_PORT"] },
        { "server.LocalPort", () => request.Url.Port.ToString() },
        { "server.IsLocal", () => request.IsLocal },
        { "server.User", () => m_context.User },
        { typeof(HttpContextBase).FullName, () => m_context }
      };
      m_setters = new Dictionary<string, Action<object>>(StringComparer.Ordinal) {
        { "owin.ResponseStatusCode", a_value => response.StatusCode = (int)a_value },
        { "owin.ResponseReasonPhrase", a_value => response.StatusDescription = (string)a_value },
        { "server.User", a_value => m_context.User = (IPrincipal)a_value }
      };
    }

    private IDictionary<string, string[]> m_requestHeaders;
    private IDictionary<string, string[]> m_responseHeaders;

    /// <summary>
    /// The request headers are a copy taken on first read, so changes to it never reach the ASP.NET
    /// request; Katana's request header dictionary works on HttpRequest.Headers itself.
    /// </summary>
    private IDictionary<string, string[]> RequestHeaders {
      get {
        if (m_requestHeaders == null) {
          var headers = m_context.Request.Headers;
          m_requestHeaders = headers.AllKeys.Where(a_key => a_key != null)
            .ToDictionary(a_key => a_key, a_key => headers.GetValues(a_key), StringComparer.OrdinalIgnoreCase);
        }
        return m_requestHeaders;
      }
    }

    private IDictionary<string, string[]> ResponseHeaders => m_responseHeaders ?? (m_responseHeaders = new ResponseHeaderDictionary(m_context.Response));

    #region IDictionary

    /// <summary>
    /// Keys that have a getter but no setter, such as owin.RequestPath, owin.RequestPathBase or
    /// owin.ResponseBody, throw NotSupportedException when set in this stub; Katana's environment
    /// accepts new values for them, and its Map middleware relies on that.
    /// </summary>
    public object this[string a_key] {
      get => TryGetValue(a_key, out var value) ? value : null;
      set {
        if (m_setters.TryGetValue(a_key, out var setter))
          setter(value);
        else if (!m_getters.ContainsKey(a_key))
          m_items[a_key] = value;
        else
          throw new NotSupportedException($"The OWIN key '{a_key}' is read-only.");
      }
    }

    public ICollection<string> Keys => m_getters.Keys.Concat(m_items.Keys).ToList();
    public ICollection<object> Values => Keys.Select(a_key => this[a_key]).ToList();
    public int Count => m_getters.Count + m_items.Count;
    public bool IsReadOnly => false;

    public void Add(string a_key, object a_value) {
      if (ContainsKey(a_key))
        throw new ArgumentException($"The key '{a_key}' is already present.", nameof(a_key));
      this[a_key] = a_value;
    }

    public void Add(KeyValuePair<string, object> a_item) => Add(a_item.Key, a_item.Value);
    public void Clear() => m_items.Clear();
    public bool Contains(KeyValuePair<string, object> a_item) => TryGetValue(a_item.Key, out var value) && Equals(value, a_item.Value);
    public bool ContainsKey(string a_key) => m_getters.ContainsKey(a_key) || m_items.ContainsKey(a_key);

    public void CopyTo(KeyValuePair<string, object>[] a_array, int a_index) {
      foreach (var pair in this)
        a_array[a_index++] = pair;
    }

    public bool Remove(string a_key) => m_items.Remove(a_key);
    public bool Remove(KeyValuePair<string, object> a_item) => Contains(a_item) && Remove(a_item.Key);

    public bool TryGetValue(string a_key, out object a_value) {
      if (m_getters.TryGetValue(a_key, out var getter)) {
        a_value = getter();
        return true;
      }
      return m_items.TryGetValue(a_key, out a_value);
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() =>
      Keys.Select(a_key => new KeyValuePair<string, object>(a_key, this[a_key])).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion
  }

  /// <summary>
  /// OWIN response headers written through to the ASP.NET response.
  /// </summary>
  internal sealed class ResponseHeaderDictionary : IDictionary<string, string[]> {
    private readonly HttpResponseBase m_response;
    /// <summary>
    /// This dictionary starts empty, so headers that ASP.NET or the application set on the response
    /// earlier are not seen through it; Katana's response header dictionary reads
    /// HttpResponse.Headers directly.
    /// </summary>
    private readonly Dictionary<string, string[]> m_headers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

    public ResponseHeaderDictionary(HttpResponseBase a_response) {
      m_response = a_response;
    }

    public string[] this[string a_key] {
      get => m_headers[a_key];
      set {
        RemoveFromResponse(a_key);
        m_headers[a_key] = value;
        foreach (var item in value ?? new string[0])
          m_response.AppendHeader(a_key, item);
      }
    }

    public ICollection<string> Keys => m_headers.Keys;
    public ICollection<string[]> Values => m_headers.Values;
    public int Count => m_headers.Count;
    public bool IsReadOnly => false;

    public void Add(string a_key, string[] a_value) {
      if (m_headers.ContainsKey(a_key))
        throw new ArgumentException($"The header '{a_key}' is already present.", nameof(a_key));
      this[a_key] = a_value;
    }

    public void Add(KeyValuePair<string, string[]> a_item) => Add(a_item.Key, a_item.Value);

    public void Clear() {
      foreach (var key in m_headers.Keys.ToList())
        Remove(key);
    }

    public bool Contains(KeyValuePair<string, string[]> a_item) => ((ICollection<KeyValuePair<string, string[]>>)m_headers).Contains(a_item);
    public bool ContainsKey(string a_key) => m_headers.ContainsKey(a_key);
    public void CopyTo(KeyValuePair<string, string[]>[] a_array, int a_index) => ((ICollection<KeyValuePair<string, string[]>>)m_headers).CopyTo(a_array, a_index);

    public bool Remove(string a_key) {
      RemoveFromResponse(a_key);
      return m_headers.Remove(a_key);
    }

    public bool Remove(KeyValuePair<string, string[]> a_item) => Contains(a_item) && Remove(a_item.Key);
    public bool TryGetValue(string a_key, out string[] a_value) => m_headers.TryGetValue(a_key, out a_value);
    public IEnumerator<KeyValuePair<string, string[]>> GetEnumerator() => m_headers.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    private void RemoveFromResponse(string a_key) {
      if (!m_headers.ContainsKey(a_key))
        return;
      try {
        m_response.Headers.Remove(a_key);
      }
      catch (PlatformNotSupportedException) {
        // Outside the integrated pipeline headers already appended cannot be taken back.
      }
    }
  }
}
