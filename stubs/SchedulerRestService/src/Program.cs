// Stand-in for the external Scheduler REST service (a server that cannot be had here), on
// 127.0.0.1 through HttpListener:
//   POST /api/token  body {"SecretKey":..., "TokenData":{"UserName":..., "Permissions":[0=Read, 1=Write]}}
//                    -> a JWT (HS256, signed with the secret key) as a JSON string; 401 for a wrong key.
//   GET  /api/jobs   -> the job list (needs Read);  POST /api/jobs  body {"Name":...} -> the new job (needs Write).
// Calls other than /api/token carry the token in the cookie "<service name>.token".
// Usage: SchedulerRestService <prefix, e.g. http://127.0.0.1:8091/> <secret key> <service name>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SchedulerRestService {
  public static class Program {
    private static readonly string[] Sm_permissionNames = { "Read", "Write" };
    private static readonly List<JObject> Sm_jobs = new List<JObject>();

    public static int Main(string[] a_args) {
      if (a_args.Length != 3) {
        Console.Error.WriteLine("Usage: SchedulerRestService <prefix> <secret key> <service name>");
        return 2;
      }
      var listener = new HttpListener();
      listener.Prefixes.Add(a_args[0]);
      listener.Start();
      Console.WriteLine("Scheduler REST stand-in listening on " + a_args[0]);
      while (true) {
        var context = listener.GetContext();
        try {
          Handle(context, a_args[1], a_args[2]);
        }
        catch (Exception exception) {
          Write(context.Response, 500, JsonConvert.SerializeObject(new { error = exception.Message }));
        }
      }
    }

    private static void Handle(HttpListenerContext a_context, string a_secretKey, string a_serviceName) {
      var request = a_context.Request;
      var path = request.Url.AbsolutePath.TrimEnd('/');
      string body;
      using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        body = reader.ReadToEnd();

      if (path == "/api/token" && request.HttpMethod == "POST") {
        var tokenBody = JObject.Parse(body);
        if ((string)tokenBody["SecretKey"] != a_secretKey) {
          Write(a_context.Response, 401, JsonConvert.SerializeObject(new { error = "Invalid secret key" }));
          return;
        }
        var data = tokenBody["TokenData"];
        var payload = new JObject {
          ["userName"] = data["UserName"],
          ["permissions"] = new JArray(data["Permissions"].Select(a_permission => Sm_permissionNames[(int)a_permission])),
          ["exp"] = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds()
        };
        Write(a_context.Response, 200, JsonConvert.SerializeObject(Sign(payload, a_secretKey)));
        return;
      }

      var claims = Verify(request.Cookies[a_serviceName + ".token"]?.Value, a_secretKey);
      if (claims == null) {
        Write(a_context.Response, 401, JsonConvert.SerializeObject(new { error = "Missing or invalid token" }));
        return;
      }
      var permissions = claims["permissions"].Select(a_permission => (string)a_permission).ToList();

      if (path == "/api/jobs") {
        var needed = request.HttpMethod == "GET" ? "Read" : "Write";
        if (!permissions.Contains(needed)) {
          Write(a_context.Response, 403, JsonConvert.SerializeObject(new { error = needed + " permission required" }));
          return;
        }
        lock (Sm_jobs) {
          if (request.HttpMethod == "GET") {
            Write(a_context.Response, 200, JsonConvert.SerializeObject(Sm_jobs));
            return;
          }
          var job = JObject.Parse(body);
          job["Id"] = Sm_jobs.Count + 1;
          job["Owner"] = claims["userName"];
          Sm_jobs.Add(job);
          Write(a_context.Response, 201, job.ToString(Formatting.None));
        }
        return;
      }
      Write(a_context.Response, 404, JsonConvert.SerializeObject(new { error = "Not found: " + path }));
    }

    private static string Sign(JObject a_payload, string a_key) {
      var header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
      var payload = Base64Url(Encoding.UTF8.GetBytes(a_payload.ToString(Formatting.None)));
      using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(a_key)))
        return header + "." + payload + "." + Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(header + "." + payload)));
    }

    /// <summary>
    /// The payload of a token signed with the key and not expired, or null.
    /// </summary>
    private static JObject Verify(string a_token, string a_key) {
      var parts = a_token?.Split('.');
      if (parts == null || parts.Length != 3)
        return null;
      using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(a_key)))
        if (Base64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]))) != parts[2])
          return null;
      var payload = parts[1].Replace('-', '+').Replace('_', '/');
      var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '='))));
      return (long)claims["exp"] < DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? null : claims;
    }

    private static string Base64Url(byte[] a_bytes) => Convert.ToBase64String(a_bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static void Write(HttpListenerResponse a_response, int a_status, string a_json) {
      var bytes = Encoding.UTF8.GetBytes(a_json);
      a_response.StatusCode = a_status;
      a_response.ContentType = "application/json; charset=utf-8";
      a_response.ContentLength64 = bytes.Length;
      a_response.OutputStream.Write(bytes, 0, bytes.Length);
      a_response.Close();
    }
  }
}
