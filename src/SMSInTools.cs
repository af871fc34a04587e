/*
 * Picks the Taobao or Aliyun sender from the configured server type and forwards calls to it,
 * putting an on/off switch in front of sending.
 */
using Us.Core.FrameWork;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.Utils;

namespace Us.Core.Ext.Phone
{
    /// <summary>
    /// 按配置选择短信服务商并转发调用
    /// </summary>
    public class SMSInTools : ISendSMS
    {
        private ISendSMS smstools;
        public Us_Core_SMS_Set _config;
        /// <summary>
        /// Any server type other than taobao falls to Aliyun. This must run before SendSMS, which
        /// reads both fields it sets.
        /// </summary>
        public APIResult SetConfig(Us_Core_SMS_Set config)
        {
            if (config.servertype == Us_Core_SMS_ServerType.taobao)
            {
                smstools = new TaobaoSMS();
            }
            else
            {
                smstools = new AliyunSMS();
            }
            _config = config;

            return smstools.SetConfig(config);
        }
        public APIResult SendSMS(Us_Core_SMS_Send_V2 data)
        {
            // When disabled, -1 is returned and the provider is never called.
            if (!_config.isenable)
            {
                APIResult apiResult = new APIResult();
                apiResult.result = -1;
                apiResult.msg = KRF_Ext.Ext_SMSFeatureNotEnabled;
                return apiResult;
            }
            return smstools.SendSMS(data);
        }

    }
}
