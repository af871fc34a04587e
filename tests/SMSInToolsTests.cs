/*
 * Runs SMSInTools end to end against one SmsServer on a loopback port, which every test shares.
 * Send needs SetConfig to answer 0 before it sends one templated message. The tests check
 * SetConfig's codes for missing settings and SendSMS's codes for success, refusal and an
 * unreachable service; the success tests redirect Console output to read the server's delivery
 * lines.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Aliyun.Acs.Core.Exceptions;
using Us.Core.Ext.Phone;
using Us.Core.FrameWork;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.Utils;
using Xunit;

public class SMSInToolsTests
{
    /// <summary>
    /// This is a static initializer, so the server starts once for the class and not once for each
    /// test instance that xUnit creates.
    /// </summary>
    private static readonly int Port = StartServer();

    /// <summary>
    /// Binding to port 0 lets the OS choose a free port, and stopping the listener leaves that port
    /// free. The tests also use such a port as an address where nothing answers.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static int StartServer()
    {
        int port = FreePort();
        new SmsServer(port, "key", "secret", "Sign").Start();
        return port;
    }

    private static Us_Core_SMS_Set Aliyun(string key = "key", string secret = "secret", string sign = "Sign", int port = 0) => new Us_Core_SMS_Set
    {
        servertype = Us_Core_SMS_ServerType.aliyun, smsappkey = key, smssecret = secret, smsname = sign, isenable = true,
        data = new Us_Core_SMS_Set_AliyunAdd { smsaliyunprofile = "cn-hangzhou", smsaliyundomain = $"127.0.0.1:{(port == 0 ? Port : port)}", smsaliyunversion = "2017-05-25", smsaliyunaction = "SendSms" }
    };

    /// <summary>
    /// Only a null url selects the gateway at /router/rest, which the server routes to its Taobao
    /// handler. An empty string is kept as it is, which the 2004 case relies on.
    /// </summary>
    private static Us_Core_SMS_Set Taobao(string key = "key", string secret = "secret", string url = null, int port = 0) => new Us_Core_SMS_Set
    {
        servertype = Us_Core_SMS_ServerType.taobao, smsappkey = key, smssecret = secret, smsname = "Sign", isenable = true,
        smsserverurl = url ?? $"http://127.0.0.1:{(port == 0 ? Port : port)}/router/rest"
    };

    private static APIResult Send(Us_Core_SMS_Set config, string phone = "13800000000")
    {
        var sms = new SMSInTools();
        Assert.Equal(0, sms.SetConfig(config).result);
        return sms.SendSMS(new Us_Core_SMS_Send_V2 { phone = phone, smstemplatecode = "SMS_1", smspara = "{\"code\":\"1234\"}" });
    }

    [Fact]
    public void AliyunSetConfigAnswersTheFirstMissingSetting()
    {
        Assert.Equal(0, new SMSInTools().SetConfig(Aliyun()).result);
        // Key and secret are both empty here and the answer is 2001. On the next line secret is
        // null and sign is empty and the answer is 2002, so null counts as missing.
        Assert.Equal(2001, new SMSInTools().SetConfig(Aliyun(key: "", secret: "")).result);
        Assert.Equal(2002, new SMSInTools().SetConfig(Aliyun(secret: null, sign: "")).result);
        var result = new SMSInTools().SetConfig(Aliyun(sign: ""));
        Assert.Equal(2003, result.result);
        Assert.Equal(KRF_Ext.Ext_EnterSMSSignature, result.msg);
    }

    [Fact]
    public void TaobaoSetConfigAlsoNeedsTheServerAddress()
    {
        Assert.Equal(0, new SMSInTools().SetConfig(Taobao()).result);
        Assert.Equal(2001, new SMSInTools().SetConfig(Taobao(key: "")).result);
        Assert.Equal(2004, new SMSInTools().SetConfig(Taobao(url: "")).result);
    }

    [Fact]
    public void SwitchedOffSenderRefusesWithoutCallingTheProvider()
    {
        var config = Aliyun();
        config.isenable = false;
        config.data = null; // the Aliyun sender would fail on it
        var result = Send(config);
        Assert.Equal(-1, result.result);
        Assert.Equal(KRF_Ext.Ext_SMSFeatureNotEnabled, result.msg);
    }

    [Fact]
    public void AliyunSendsToTheService()
    {
        var printed = new StringWriter();
        Console.SetOut(printed);
        // The second number shows that each number in a comma list is delivered.
        var result = Send(Aliyun(), "13800000000,13900000000");
        Assert.Equal(0, result.result);
        Assert.Equal(KRF_Ext.Ext_SMSSentSuccess, result.msg);
        Assert.Contains("SMS to 13900000000 [Sign] SMS_1 {\"code\":\"1234\"}", printed.ToString());
    }

    [Fact]
    public void AliyunRefusalsAndFailedCallsHaveTheirCodes()
    {
        // Seven digits fail the server's eleven-digit check and give 2013. A wrong secret gives a
        // 400, which DefaultAcsClient throws as ServerException (2011). A free port with no
        // listener fails the HTTP call, which is thrown as ClientException (2012).
        var refused = Send(Aliyun(), "1380000");
        Assert.Equal(2013, refused.result);
        Assert.Contains("1380000", refused.msg);
        var rejected = Send(Aliyun(secret: "wrong"));
        Assert.Equal(2011, rejected.result);
        Assert.IsType<ServerException>(rejected.data);
        var unreachable = Send(Aliyun(port: FreePort()));
        Assert.Equal(2012, unreachable.result);
        Assert.IsType<ClientException>(unreachable.data);
    }

    [Fact]
    public void TaobaoSendsThroughTheGateway()
    {
        var printed = new StringWriter();
        Console.SetOut(printed);
        var result = Send(Taobao());
        Assert.Equal(0, result.result);
        Assert.Equal(KRF_Ext.Ext_SMSSentSuccess, result.msg);
        Assert.Contains("SMS to 13800000000 [Sign] SMS_1 {\"code\":\"1234\"}", printed.ToString());
    }

    [Fact]
    public void TaobaoRefusedOrUnreachableGatewayAnswers2010()
    {
        // The gateway answers a bad sign with status 200 and an error_response body. This still
        // ends as 2010, with that body in the exception's message.
        var refused = Send(Taobao(secret: "wrong"));
        Assert.Equal(2010, refused.result);
        Assert.Contains("error_response", Assert.IsAssignableFrom<Exception>(refused.data).Message);
        var unreachable = Send(Taobao(port: FreePort()));
        Assert.Equal(2010, unreachable.result);
        Assert.IsAssignableFrom<Exception>(unreachable.data);
    }
}
