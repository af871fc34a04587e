using Us.Core.FrameWork;
using Us.Core.FrameWork.Resources;
using Us.Core.FrameWork.Utils;

namespace Us.Core.Ext.Phone
{
    /// <summary>
    /// <para>-singleton:true</para>
    /// <para>-des:发送验证码接口</para>
    /// </summary>
    public interface ISendSMS
    {
        /// <summary>
        /// 设置服务器
        /// </summary>
        /// <returns></returns>
        APIResult SetConfig(Us_Core_SMS_Set config);
        /// <summary>
        /// 发送验证码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        APIResult SendSMS(Us_Core_SMS_Send_V2 data);
    }
}
