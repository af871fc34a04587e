/*
 * Defines the contract for SMS backends: settings are applied with SetConfig, then messages are
 * sent with SendSMS, and both return an APIResult.
 */
using Us.Core.FrameWork;
using Us.Core.FrameWork.Utils;

namespace Us.Core.Ext.Phone
{
    /// <summary>
    /// 短信插件
    /// </summary>
    public interface ISendSMS
    {
        APIResult SetConfig(Us_Core_SMS_Set config);
        APIResult SendSMS(Us_Core_SMS_Send_V2 data);
    }
}
