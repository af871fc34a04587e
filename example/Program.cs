/*
 * The host's part and no more: builds the settings from the arguments, creates SMSInTools,
 * calls SetConfig, then SendSMS, and prints each result code and message.
 */
using System;
using Us.Core.Ext.Phone;
using Us.Core.FrameWork.Utils;

if (args.Length != 9)
{
    Console.WriteLine("usage: taobao|aliyun APPKEY SECRET SIGNNAME SERVERADDRESS true|false PHONE TEMPLATECODE TEMPLATEPARAM");
    return 1;
}
var config = new Us_Core_SMS_Set
{
    servertype = Enum.Parse<Us_Core_SMS_ServerType>(args[0]),
    smsappkey = args[1],
    smssecret = args[2],
    smsname = args[3],
    smsserverurl = args[4],
    isenable = bool.Parse(args[5])
};
if (config.servertype == Us_Core_SMS_ServerType.aliyun)
{
    config.data = new Us_Core_SMS_Set_AliyunAdd { smsaliyunprofile = "cn-hangzhou", smsaliyundomain = args[4], smsaliyunversion = "2017-05-25", smsaliyunaction = "SendSms" };
}
var sms = new SMSInTools();
var result = sms.SetConfig(config);
Console.WriteLine($"SetConfig: {result.result} {result.msg}");
if (result.result == 0)
{
    result = sms.SendSMS(new Us_Core_SMS_Send_V2 { phone = args[6], smstemplatecode = args[7], smspara = args[8] });
    Console.WriteLine($"SendSMS: {result.result} {result.msg}");
}
return 0;
