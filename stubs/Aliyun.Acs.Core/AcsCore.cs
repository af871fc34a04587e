/*
 * Stand-in for the Aliyun SDK core (Aliyun.Acs.Core), which NuGet does not serve here: only the
 * members AliyunSMS calls. It does the SDK's work for a generic RPC call: common parameters,
 * HMAC-SHA1 signature, the HTTP call to http://{Domain}/ and the body handed back as bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;

namespace Aliyun.Acs.Core.Profile
{
    public interface IClientProfile
    {
        string RegionId { get; }
        string AccessKeyId { get; }
        string Secret { get; }
    }

    public class DefaultProfile : IClientProfile
    {
        public string RegionId { get; private set; }
        public string AccessKeyId { get; private set; }
        public string Secret { get; private set; }

        public static DefaultProfile GetProfile(string regionId, string accessKeyId, string secret)
        {
            return new DefaultProfile { RegionId = regionId, AccessKeyId = accessKeyId, Secret = secret };
        }
    }
}

namespace Aliyun.Acs.Core.Http
{
    public enum MethodType { GET, POST }

    public class HttpResponse
    {
        public byte[] Content { get; set; }
    }
}

namespace Aliyun.Acs.Core.Exceptions
{
    /// <summary>The call could not be made or could not reach the service.</summary>
    public class ClientException : Exception
    {
        public ClientException(string errorCode, string errorMessage, Exception inner = null)
            : base(errorCode + " : " + errorMessage, inner)
        {
        }
    }

    /// <summary>The service answered the call with an error.</summary>
    public class ServerException : Exception
    {
        public ServerException(string errorCode, string errorMessage)
            : base(errorCode + " : " + errorMessage)
        {
        }
    }
}

namespace Aliyun.Acs.Core
{
    public class CommonRequest
    {
        public MethodType Method { get; set; } = MethodType.GET;
        public string Domain { get; set; }
        public string Version { get; set; }
        public string Action { get; set; }
        public Dictionary<string, string> QueryParameters { get; } = new Dictionary<string, string>();

        public void AddQueryParameters(string name, string value)
        {
            QueryParameters[name] = value;
        }
    }

    /// <summary>
    /// Only the raw body is carried here, unlike Aliyun's SDK, whose CommonResponse also gives the
    /// body as the Data string and the status as HttpStatus.
    /// </summary>
    public class CommonResponse
    {
        public HttpResponse HttpResponse { get; set; }
    }

    public class DefaultAcsClient
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly IClientProfile profile;

        public DefaultAcsClient(IClientProfile profile)
        {
            this.profile = profile;
        }

        public CommonResponse GetCommonResponse(CommonRequest request)
        {
            var query = new SortedDictionary<string, string>(request.QueryParameters, StringComparer.Ordinal)
            {
                ["AccessKeyId"] = profile.AccessKeyId,
                ["Action"] = request.Action,
                ["Version"] = request.Version,
                ["RegionId"] = profile.RegionId,
                ["Format"] = "JSON",
                ["Timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"),
                ["SignatureMethod"] = "HMAC-SHA1",
                ["SignatureVersion"] = "1.0",
                ["SignatureNonce"] = Guid.NewGuid().ToString()
            };
            query["Signature"] = Sign(request.Method.ToString(), query, profile.Secret);

            HttpResponseMessage answer;
            byte[] body;
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(request.Method.ToString()), "http://" + request.Domain + "/?" + Join(query));
                answer = http.Send(message);
                body = answer.Content.ReadAsByteArrayAsync().Result;
            }
            catch (Exception e)
            {
                throw new ClientException("SDK.HttpError", e.Message, e);
            }
            if ((int)answer.StatusCode >= 400)
            {
                var error = JsonNode.Parse(body);
                throw new ServerException((string)error["Code"], (string)error["Message"]);
            }
            return new CommonResponse { HttpResponse = new HttpResponse { Content = body } };
        }

        /// <summary>
        /// RPC signature: base64 of HMAC-SHA1 over METHOD &amp; "%2F" &amp; the encoded, sorted query
        /// string, keyed with secret + "&amp;".
        /// </summary>
        public static string Sign(string method, IEnumerable<KeyValuePair<string, string>> sortedParameters, string secret)
        {
            string stringToSign = method + "&" + Encode("/") + "&" + Encode(Join(sortedParameters));
            using var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret + "&"));
            return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
        }

        /// <summary>
        /// The sorted, percent-encoded query string (RFC 3986: only A-Z a-z 0-9 - _ . ~ stay).
        /// </summary>
        private static string Join(IEnumerable<KeyValuePair<string, string>> parameters)
        {
            return string.Join("&", parameters.Select(p => Encode(p.Key) + "=" + Encode(p.Value)));
        }

        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }
    }
}
