/*
 * Stand-in for the host framework's types that the plug-in uses (Us.Core.FrameWork,
 * Us.Standard.UsTools): the members src reads, no more. The host itself is not rebuilt.
 */
using System.Text.Json;

namespace Us.Core.FrameWork
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public class APIResult
    {
        public int result { get; set; }
        public string msg { get; set; }
        public object data { get; set; }
    }
}

namespace Us.Core.FrameWork.Utils
{
    public enum Us_Core_SMS_ServerType
    {
        taobao,
        aliyun
    }

    /// <summary>
    /// 短信服务配置
    /// </summary>
    public class Us_Core_SMS_Set
    {
        public string smsappkey { get; set; }
        public string smssecret { get; set; }
        public string smsname { get; set; }
        public string smsserverurl { get; set; }
        public Us_Core_SMS_ServerType servertype { get; set; }
        public bool isenable { get; set; }
        public object data { get; set; }
    }

    /// <summary>
    /// 阿里云短信附加配置
    /// </summary>
    public class Us_Core_SMS_Set_AliyunAdd
    {
        public string smsaliyunprofile { get; set; }
        public string smsaliyundomain { get; set; }
        public string smsaliyunversion { get; set; }
        public string smsaliyunaction { get; set; }
    }

    /// <summary>
    /// 发送短信数据
    /// </summary>
    public class Us_Core_SMS_Send_V2
    {
        public string phone { get; set; }
        public string smstemplatecode { get; set; }
        public string smspara { get; set; }
    }
}

namespace Us.Core.FrameWork.Resources
{
    /// <summary>
    /// 插件文字资源
    /// </summary>
    public static class KRF_Ext
    {
        public const string Ext_EnterSMSAppKey = "请输入发送短信的AppKey";
        public const string Ext_EnterSMSSecretKey = "请输入发送短信的秘钥";
        public const string Ext_EnterSMSSignature = "请输入发送短信的签名，必须是在后台申请的才可以";
        public const string Ext_EnterSMSServerAddress = "请输入发送短信服务端地址；正常的值为：http://gw.api.taobao.com/router/rest";
        public const string Ext_SystemConfigDataOK = "系统配置数据正常";
        public const string Ext_SMSSentSuccess = "短信发送成功";
        public const string Ext_SMSSendError = "发送短信错误";
        public const string Ext_SMSFeatureNotEnabled = "您没有启动短信发送功能，因此无法发送!";
    }
}

namespace Us.Standard.UsTools
{
    public static class UsKJSONTools
    {
        public static T DeserializeObject<T>(string json) => JsonSerializer.Deserialize<T>(json);
    }
}
