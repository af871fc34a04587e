/*
 * Stand-in for the Aliyun SMS service (at /) and the Taobao TOP gateway (at /router/rest), on
 * 127.0.0.1: it checks each call as the services do and delivers a message by printing it.
 * Start: dotnet run --project stubs/SmsServer -- PORT APPKEY SECRET SIGNNAME
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;
using Aliyun.Acs.Core;

public class SmsServer
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string appkey, secret, signname;

    public SmsServer(int port, string appkey, string secret, string signname)
    {
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        this.appkey = appkey;
        this.secret = secret;
        this.signname = signname;
    }

    public static void Main(string[] args)
    {
        new SmsServer(int.Parse(args[0]), args[1], args[2], args[3]).Start();
        Console.WriteLine($"SMS service on http://127.0.0.1:{args[0]}/ (Aliyun at /, TOP at /router/rest)");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                var context = listener.GetContext();
                var (status, body) = context.Request.Url.AbsolutePath == "/router/rest" ? Top(context.Request) : Aliyun(context.Request);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json;charset=utf-8";
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    private (int, string) Aliyun(HttpListenerRequest request)
    {
        var query = request.QueryString;
        string requestId = Guid.NewGuid().ToString();
        string Answer(string code, string message) => JsonSerializer.Serialize(new { Code = code, Message = message, RequestId = requestId });
        if (query["AccessKeyId"] != appkey)
            return (404, Answer("InvalidAccessKeyId.NotFound", "Specified access key is not found."));
        // This stub checks only the access key and the signature, unlike the Aliyun service, which
        // also rejects an expired Timestamp and a SignatureNonce it has already seen.
        var signed = query.AllKeys.Where(k => k != "Signature").OrderBy(k => k, StringComparer.Ordinal).Select(k => KeyValuePair.Create(k, query[k]));
        if (query["Signature"] != DefaultAcsClient.Sign(request.HttpMethod, signed, secret))
            return (400, Answer("SignatureDoesNotMatch", "Specified signature is not matched with our calculation."));
        if (query["Action"] != "SendSms")
            return (404, Answer("InvalidAction.NotFound", "Specified api is not found, please check your url and method."));
        var refused = Deliver(query["PhoneNumbers"], query["SignName"], query["TemplateCode"], query["TemplateParam"]);
        if (refused != null)
            return (200, Answer(refused[0], refused[1]));
        return (200, JsonSerializer.Serialize(new { Code = "OK", Message = "OK", RequestId = requestId, BizId = Guid.NewGuid().ToString("N") }));
    }

    private (int, string) Top(HttpListenerRequest request)
    {
        NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
        string Error(int code, string msg, string subCode, string subMsg) => JsonSerializer.Serialize(new
        {
            error_response = new { code, msg, sub_code = subCode, sub_msg = subMsg, request_id = Guid.NewGuid().ToString("N") }
        });
        if (form["app_key"] != appkey)
            return (200, Error(29, "Invalid app Key", "isv.appkey-not-exists", "Specified app key is not found."));
        // Only an MD5 sign is accepted and sign_method is ignored, unlike the TOP gateway, which
        // also takes HMAC signatures when sign_method asks for them.
        string signText = secret + string.Concat(form.AllKeys.Where(k => k != "sign").OrderBy(k => k, StringComparer.Ordinal).Select(k => k + form[k])) + secret;
        if (form["sign"] != Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signText))))
            return (200, Error(25, "Invalid signature", "isv.invalid-signature", "Specified sign is not matched with our calculation."));
        if (form["method"] != "alibaba.aliqin.fc.sms.num.send")
            return (200, Error(22, "Invalid method", "isv.method-not-exists", "Specified method is not found."));
        var refused = Deliver(form["rec_num"], form["sms_free_sign_name"], form["sms_template_code"], form["sms_param"]);
        if (refused != null)
            return (200, Error(15, "Remote service error", refused[0], refused[1]));
        return (200, JsonSerializer.Serialize(new
        {
            alibaba_aliqin_fc_sms_num_send_response = new
            {
                result = new { err_code = "0", success = true, model = Guid.NewGuid().ToString("N") },
                request_id = Guid.NewGuid().ToString("N")
            }
        }));
    }

    /// <summary>
    /// Checks a send and prints one line for each number; returns the refusal's code and message,
    /// or null once delivered.
    /// </summary>
    private string[] Deliver(string phones, string sign, string template, string param)
    {
        var numbers = (phones ?? "").Split(',');
        if (!numbers.All(n => n.Length == 11 && n.All(char.IsAsciiDigit)))
            return ["isv.MOBILE_NUMBER_ILLEGAL", "Illegal phone number: " + phones];
        if (sign != signname)
            return ["isv.SMS_SIGNATURE_ILLEGAL", "Illegal signature: " + sign];
        if (string.IsNullOrEmpty(template))
            return ["isv.SMS_TEMPLATE_ILLEGAL", "No template code"];
        try
        {
            if (JsonNode.Parse(param) is not JsonObject)
                return ["isv.INVALID_JSON_PARAM", "Template parameters are not a JSON object"];
        }
        catch (Exception)
        {
            return ["isv.INVALID_JSON_PARAM", "Template parameters are not JSON"];
        }
        foreach (var number in numbers)
            Console.WriteLine($"SMS to {number} [{sign}] {template} {param}");
        return null;
    }
}
