/*
 * Validates Aliyun SMS settings and sends a templated message through the Aliyun SDK's generic
 * request. SetConfig must run before SendSMS, which reads the stored credentials, signature and
 * provider data. Results use these codes: 0 for success, 2001 to 2003 for missing settings, 2011
 * and 2012 for SDK server and client exceptions, and 2013 for a non-OK provider code.
 */
using Aliyun.Acs.Core;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using System;
using System.Text;
using Us.Core.FrameWork;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.Utils;
using Us.Standard.UsTools;

namespace Us.Core.Ext.Phone
{
    /// <summary>
    /// 阿里云逻辑分支
    /// </summary>
    internal class AliyunSMS : ISendSMS
    {
        /// <summary>
        /// Set by SetConfig and read by SendSMS; it holds the configuration even when validation
        /// fails.
        /// </summary>
        private Us_Core_SMS_Set _config;

        /// <summary>
        /// Returns the first empty or null setting in the order key, secret, signature; e.g. a set
        /// key with an empty secret gives 2002.
        /// </summary>
        public APIResult SetConfig(Us_Core_SMS_Set config)
        {
            APIResult apiResult = new APIResult();
            _config = config;
            //校验
            if (string.IsNullOrEmpty(config.smsappkey))
            {
                apiResult.result = 2001;
                apiResult.msg = KRF_Ext.Ext_EnterSMSAppKey;
                return apiResult;
            }
            if (string.IsNullOrEmpty(config.smssecret))
            {
                apiResult.result = 2002;
                apiResult.msg = KRF_Ext.Ext_EnterSMSSecretKey;
                return apiResult;
            }
            if (string.IsNullOrEmpty(config.smsname))
            {
                apiResult.result = 2003;
                apiResult.msg = KRF_Ext.Ext_EnterSMSSignature;
                return apiResult;
            }
            apiResult.result = 0;
            apiResult.msg = KRF_Ext.Ext_SystemConfigDataOK;

            return apiResult;

        }

        public APIResult SendSMS(Us_Core_SMS_Send_V2 data)
        {
            APIResult apiResult = new APIResult();
            apiResult.result = 0;
            apiResult.msg = KRF_Ext.Ext_SMSSentSuccess;

            // The generic data field is cast to the Aliyun-specific settings, which supply the
            // region profile, endpoint domain, API version and action name.
            Us_Core_SMS_Set_AliyunAdd config_aliyun = (Us_Core_SMS_Set_AliyunAdd)_config.data;
            IClientProfile profile = DefaultProfile.GetProfile(config_aliyun.smsaliyunprofile, _config.smsappkey, _config.smssecret);
            DefaultAcsClient client = new DefaultAcsClient(profile);
            CommonRequest request = new CommonRequest();
            request.Method = MethodType.POST;
            request.Domain = config_aliyun.smsaliyundomain;
            request.Version = config_aliyun.smsaliyunversion;
            request.Action = config_aliyun.smsaliyunaction;
            request.AddQueryParameters("PhoneNumbers", data.phone);
            request.AddQueryParameters("SignName", _config.smsname);
            request.AddQueryParameters("TemplateCode", data.smstemplatecode);
            request.AddQueryParameters("TemplateParam", data.smspara);
            try
            {
                CommonResponse response = client.GetCommonResponse(request);
                string json = Encoding.UTF8.GetString(response.HttpResponse.Content);

                AliyunMSGReturn msgobj = UsKJSONTools.DeserializeObject<AliyunMSGReturn>(json);
                // The response body is read as UTF-8 JSON. Any Code other than ok, compared
                // case-insensitively so that OK also passes, turns the result into 2013 with the
                // provider's message.
                if (msgobj.Code.ToLower() != "ok")
                {
                    apiResult.result = 2013;
                    apiResult.msg = msgobj.Message;
                }
            }
            catch (ServerException es)
            {

                // SDK exceptions are split by type: server-side errors give 2011 and client-side
                // ones give 2012, with the exception object returned in data.
                apiResult.result = 2011;
                apiResult.msg = es.Message;
                apiResult.data = es;
            }
            catch (ClientException ec)
            {

                apiResult.result = 2012;
                apiResult.msg = ec.Message;
                apiResult.data = ec;
            }
            return apiResult;
        }
    }

    /// <summary>
    /// 阿里云短信接口返回信息
    /// </summary>
    public class AliyunMSGReturn
    {
        public string Message { get; set; }
        public string RequestId { get; set; }
        public string BizId { get; set; }
        public string Code { get; set; }
    }

}
