/*
 * Validates settings for the Taobao SMS backend and returns an APIResult, where 0 means the
 * settings passed every check.
 */
using System;
using Us.Core.FrameWork;
using Us.Core.FrameWork.Utils;

namespace Us.Core.Ext.Phone
{
    /// <summary>
    /// 发送短信功能的实现
    /// </summary>
    internal class TaobaoSMS : ISendSMS
    {
        private Us_Core_SMS_Set _config;
        /// <summary>
        /// These are the same order-dependent checks as the Aliyun backend plus a required server
        /// URL, so the last failing check sets the code. An empty URL always reports 2004, whatever
        /// else is missing.
        /// </summary>
        public APIResult SetConfig(Us_Core_SMS_Set config)
        {
            var vrt = new APIResult();
            vrt.result = 0; vrt.msg = "系统配置数据正常";
            // The config is stored before validation, so invalid settings are still kept.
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
            if (string.IsNullOrEmpty(config.smsserverurl))
            {
                vrt.result = 2004; vrt.msg = "请输入发送短信服务端地址；正常的值为：http://gw.api.taobao.com/router/rest";
            }
            return vrt;
        }

        public APIResult SendSMS(Us_Core_SMS_Send_V2 data)
        {
            var vrt = new APIResult();
            vrt.result = 0;
            vrt.msg = "短信发送成功";
            try
            {
            }
            catch (Exception ex)
            {
                vrt.result = 2010;
                vrt.msg = "发送短信错误";
                vrt.data = ex;
            }
            return vrt;
        }
    }
}
