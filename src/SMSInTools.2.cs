/*
 * Routes SMS calls to a backend chosen from the configuration, where taobao selects TaobaoSMS and
 * any other server type selects AliyunSMS. SetConfig must be called before SendSMS.
 */
using Us.Core.FrameWork;
using Us.Core.FrameWork.Utils;

namespace Us.Core.Ext.Phone
{
    public class SMSInTools : ISendSMS
    {
        private ISendSMS smstools;
        public Us_Core_SMS_Set _config;
        public APIResult SetConfig(Us_Core_SMS_Set config)
        {
            if(config.servertype == Us_Core_SMS_ServerType.taobao)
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
            // Only isenable blocks sending here, so a nonzero validation result from SetConfig
            // does not stop the backend call.
            if (!_config.isenable)
            {
                var rst = new APIResult();
                rst.result = -1;
                rst.msg = "您没有启动短信发送功能，因此无法发送!";
                return rst;
            }
            return smstools.SendSMS(data);
        }
    }
}
