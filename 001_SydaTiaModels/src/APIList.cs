/*
 * Holds the relative request paths of the server's endpoints as string constants, so request code
 * names an endpoint by field rather than by literal. Being const, these values are copied into
 * every assembly that uses them at build time, so a changed path needs those assemblies rebuilt.
 * No path begins with a slash.
 */
namespace SydaTia.Models {
    public static class APIList {
        public const string Login = "appapi/login";//登录
        /// <summary>
        /// Unlike most entries, this path has no appapi/ prefix.
        /// </summary>
        public const string SingleLogin = "appsso";
        /// <summary>
        /// The path is case-sensitive as written, with a lowercase b in getConfBymeetingNumber.
        /// </summary>
        public const string GetConfByMeetingNumber = "appapi/getConfBymeetingNumber";//根据会议ID查询会议信息
        public const string GetConfsByLoginNameAndTime = "appapi/getConfsByLoginNameAndTime";//根据用户账号,起止日期查询会议列表接口
        public const string GetConfsByRoomId = "appapi/getConfsByRoomId";
        public const string GetRoomsAndConfs = "appapi/getRoomsAndConfs";//查询个人PMI会议室和共租会议室列表
        public const string CreatRoom = "appapi/creatRoom";//创建共享会议室
        public const string GetRoomNumParties = "appapi/getRoomNumParties";//查询可创建参会人数
        public const string ConfReservation = "appapi/confReservation";//PMI预约会议(个人账户)
        public const string ShareUserconfReservation = "appapi/shareUserconfReservation";//会议室PMI预约会议(共租会议室账户)
        public const string ConfModify = "appapi/confModify";//修改会议(个人账户)
        public const string ShareconfModify = "appapi/shareconfModify";//修改会议(共租会议室账户)
        public const string CancelConf = "appapi/cancelConf";//取消会议(共租会议室账户)
        public const string ModifyUserInfo = "appapi/modifyUserInfo";//个人账户修改资料
        public const string ChangePassword = "appapi/changePassword";//个人账户修改密码
        public const string UploadUserLogo = "appapi/uploadUserLogo";//个人账户上传图片
        public const string GetSMSInfo = "appapi/getSMSInfo";//已加入id获取会议短信模板
        public const string GetEmailInfo = "appapi/getEmailInfo";//已加入id获取会议邮件模板
        public const string SendMSM = "appapi/sendMSM";//发送会议短信
        public const string ZSConfModify = "appapi/zsconfModify";//我主持的会议修改资料
        /// <summary>
        /// This path sits under clientapi/ rather than appapi/, and its last segment differs from
        /// the field name.
        /// </summary>
        public const string CheckingUpdate = "clientapi/checkVersion";//检查更新
        public const string GetUserLogo = "appapi/getUserLogo";//加载WebBanner图片
        public const string GetAccountAbility = "appapi/getAccountAbility";//获取账户信息
        /// <summary>
        /// The field name and the path differ; the path segment is authlogin.
        /// </summary>
        public const string LoginByMeetingNumber = "appapi/authlogin";//根据会议ID进入会议
        public const string GetConfRemaindTime = "appapi/getConfRemaindTime";//通知超时
        public const string GetEmailInfoandAccountAbility = "appapi/getEmailInfoandAccountAbility";//获取账户信息
        public const string GetAvailableRooms = "appapi/getAvailableRooms";//查询可预约会议室
        /// <summary>
        /// The path segment is checkIstimeOn, not a form of the field name.
        /// </summary>
        public const string GetJoinInfo= "appapi/checkIstimeOn";//检查是否允许进入

    }
}
