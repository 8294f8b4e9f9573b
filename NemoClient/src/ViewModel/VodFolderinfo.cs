using System;
using System.Collections.Generic;

namespace NemoClient.ViewModel
{
    /// <summary>
    /// 名称：录制服务器地址类
    /// </summary>
    public class VodFolderinfo
    {        
        /// <summary>
        /// 账户域名
        /// </summary>
        public string cloudDomainName { get; set; }
        /// <summary>
        /// Elements arrive as untyped JSON; with Newtonsoft and an object target they become
        /// JObject instances, not typed items.
        /// </summary>
        public List<Object> nemos { get; set; }
        /// <summary>
        /// 企业会议中心ID
        /// </summary>
        public string enterpriseShareCenterId { get; set; }
        /// <summary>
        /// 企业会议中心名称
        /// </summary>
        public string enterpriseShareCenterDisplayName { get; set; }
        /// <summary>
        /// 企业账号ID
        /// </summary>
        public long userProfileId { get; set; }
        /// <summary>
        /// 客户端版本
        /// </summary>
        public string clientVersion { get; set; }

        /// <summary>
        /// 企业定制信息
        /// </summary>
        public object customizedConfig { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public int ownerType { get; set; }

        /// <summary>
        /// 自研账户
        /// </summary>
        public bool dev { get; set; }

        /// <summary>
        /// 当前账户是否为管理员
        /// </summary>
        public bool manager { get; set; }
    }

    /// <summary>
    /// Response envelope. data stays null when the response carries no data field, so check it
    /// before reading folder info.
    /// </summary>
    public class VodFolderData
    {
        public VodFolderinfo data { get; set; }
        public int code { get; set; }
        public string msg { get; set; }
    }
    /// <summary>
    /// 设备会议提醒配置
    /// </summary>
    public class ReminderConfig
    {
        /// <summary>
        /// ConfAuxProperties
        /// </summary>
        public string confAuxProperties { get; set; }
    }

    /// <summary>
    /// 会议提醒配置对象
    /// </summary>
    public class ConfAuxProperties
    {
        /// <summary>
        /// 强制显示视频
        /// </summary>
        public string forceVideoOn { get; set; }
        /// <summary>
        /// 入会提醒
        /// </summary>
        public string inoutReminder { get; set; }
        /// <summary>
        /// 水印配置
        /// </summary>
        public string watermark { get; set; }
    }

    /// <summary>
    /// 水印配置类型
    /// </summary>
    public class WatermarkType
    {
        /// <summary>
        /// 关闭
        /// </summary>
        public const string NotOpen = "0";
        /// <summary>
        /// 可见
        /// </summary>
        public const string Apparent = "1";
        /// <summary>
        /// 隐藏
        /// </summary>
        public const string Concealed = "2";
        /// <summary>
        /// 可见和隐藏
        /// </summary>
        public const string ApparentConcealed = "3";
    }
}
