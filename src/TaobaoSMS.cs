/*
 * Validates SMS settings for the Taobao provider, which, unlike the Aliyun path, also requires a
 * server URL. SetConfig returns the first missing setting as a code from 2001 to 2004, or 0 when
 * all are present, and keeps the configuration either way. SendSMS posts the message to the TOP
 * gateway at smsserverurl: 0 when it is delivered, 2010 when the call fails or is refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Us.Core.FrameWork;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.Utils;

namespace Us.Core.Ext.Phone
{
    /// <summary>
    /// 淘宝老集群逻辑
    /// </summary>
    internal class TaobaoSMS : ISendSMS
    {
        private Us_Core_SMS_Set _config;
        /// <summary>
        /// Checks run in a fixed order: app key, secret, signature, server URL. For example, with
        /// only the URL missing the result is 2004.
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
            if (string.IsNullOrEmpty(config.smsserverurl))
            {
                apiResult.result = 2004;
                apiResult.msg = KRF_Ext.Ext_EnterSMSServerAddress;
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
            try
            {
                // TOP call: every parameter but sign, in name order, between two secrets, signed with md5.
                var para = new SortedDictionary<string, string>(StringComparer.Ordinal)
                {
                    { "method", "alibaba.aliqin.fc.sms.num.send" }, { "app_key", _config.smsappkey },
                    { "timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") }, { "format", "json" }, { "v", "2.0" },
                    { "sign_method", "md5" }, { "sms_type", "normal" }, { "sms_free_sign_name", _config.smsname },
                    { "rec_num", data.phone }, { "sms_template_code", data.smstemplatecode }, { "sms_param", data.smspara }
                };
                string signstr = _config.smssecret + string.Concat(para.Select(p => p.Key + p.Value)) + _config.smssecret;
                para.Add("sign", Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(signstr))));
                using HttpClient client = new HttpClient();
                string json = client.PostAsync(_config.smsserverurl, new FormUrlEncodedContent(para)).Result.Content.ReadAsStringAsync().Result;
                if (json.Contains("\"error_response\""))
                {
                    throw new Exception(json);
                }
            }
            catch (Exception ex)
            {
                apiResult.result = 2010;
                apiResult.msg = KRF_Ext.Ext_SMSSendError;
                apiResult.data = ex;
            }
            return apiResult;
        }
    }
}
