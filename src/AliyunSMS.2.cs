/*
 * Sends one SMS through the Aliyun SDK's generic request API and reports the outcome as an
 * APIResult, where 0 means success. SetConfig must run first, because it stores the shared
 * settings that SendSMS later reads for the credentials, the signature and the Aliyun-specific
 * endpoint data. Each send builds a fresh profile, client and POST request, then maps either the
 * service reply or an SDK exception to a numeric result code.
 */
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using System.Text;
using Us.Core.FrameWork;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;

namespace Us.Core.Ext.Phone
{
    /// <summary>
    /// 发送短信功能的实现
    /// </summary>
    internal class AliyunSMS : ISendSMS
    {
        private Us_Core_SMS_Set _config;
        /// <summary>
        /// The checks run in order and each failure overwrites the previous one, so the last
        /// failing check wins: with both AppKey and signature empty the result is 2003. The config
        /// is stored even when it is invalid.
        /// </summary>
        public APIResult SetConfig(Us_Core_SMS_Set config)
        {
            var vrt = new APIResult();
            vrt.result = 0;
            vrt.msg = "系统配置数据正常";
            _config = config;
            if (string.IsNullOrEmpty(config.smsappkey))
            {
                vrt.result = 2001; vrt.msg = "请输入发送短信的AppKey"; 
            }
            if (string.IsNullOrEmpty(config.smssecret))
            {
                vrt.result = 2002; vrt.msg = "请输入发送短信的秘钥";
            }
            if (string.IsNullOrEmpty(config.smsname))
            {
                vrt.result = 2003; vrt.msg = "请输入发送短信的签名，必须是在后台申请的才可以";
            }
            return vrt;
        }

        public APIResult SendSMS(Us_Core_SMS_Send_V2 data)
        {
            var vrt = new APIResult();
            vrt.result = 0;
            vrt.msg = "短信发送成功";
            // This throws if SetConfig was never called, or if data holds a different settings
            // type.
            var smscfg = (Us_Core_SMS_Set_AliyunAdd)_config.data;
            IClientProfile profile = DefaultProfile.GetProfile(smscfg.smsaliyunprofile, _config.smsappkey, _config.smssecret);
            DefaultAcsClient client = new DefaultAcsClient(profile);
            CommonRequest request = new CommonRequest();
            request.Method = MethodType.POST;//"POST"; 
            request.Domain = smscfg.smsaliyundomain;
            request.Version = smscfg.smsaliyunversion;
            request.Action = smscfg.smsaliyunaction;
            // The four SMS parameters are sent in the query string, with the signature taken from
            // the stored settings rather than from data.
            request.AddQueryParameters("PhoneNumbers", data.phone);
            request.AddQueryParameters("SignName", _config.smsname);
            request.AddQueryParameters("TemplateCode", data.smstemplatecode);
            request.AddQueryParameters("TemplateParam", data.smspara);
            try
            {
                CommonResponse response = client.GetCommonResponse(request);
                var responsestr = Encoding.UTF8.GetString(response.HttpResponse.Content);
                var responsecontent = UsKJSONTools.DeserializeObject<AliyunMSGReturn>(responsestr);

                // The reply's Code is compared to OK regardless of case, and any other value gives
                // 2013 with the service's own message.
                if (responsecontent.Code.ToLower()!="ok")
                {
                    vrt.result = 2013;
                    vrt.msg = responsecontent.Message;
                }
            }
            catch (ServerException ex)
            {
                // For a server-side SDK error the code is 2011, and the exception object is
                // returned in data.
                vrt.result = 2011;
                vrt.msg = ex.Message;
                vrt.data = ex;
            }
            catch (ClientException e)
            {
                // For a client-side SDK error the code is 2012, again with the exception in data.
                vrt.result = 2012;
                vrt.msg = e.Message;
                vrt.data = e;
            }
            return vrt;
        }
    }
    /// <summary>
    /// 阿里云短信服务返回信息
    /// </summary>
    public class AliyunMSGReturn
    {
        /// <summary>
        /// These properties mirror the JSON reply fields, and only Code and Message are read by
        /// SendSMS.
        /// </summary>
        public string Message { get; set; }
        public string RequestId { get; set; }
        public string BizId { get; set; }
        public string Code { get; set; }
    }
}
