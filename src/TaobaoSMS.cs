/*
 * Validates SMS settings for the Taobao provider, which, unlike the Aliyun path, also requires a
 * server URL. SetConfig returns the first missing setting as a code from 2001 to 2004, or 0 when
 * all are present, and keeps the configuration either way. SendSMS returns an APIResult whose
 * default is success.
 */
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
            }
            catch (System.Exception ex)
            {
                apiResult.result = 2010;
                apiResult.msg = KRF_Ext.Ext_SMSSendError;
                apiResult.data = ex;
            }
            return apiResult;
        }
    }
}
