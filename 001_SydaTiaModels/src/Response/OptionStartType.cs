/*
 * Start option with no zero member, so a default value is unnamed.
 */
namespace SydaTia.Models.Response {
    public enum OptionStartType {
        Open = 1,
        /// <summary>
        /// 关闭
        /// </summary>
        Close = 2
    }
}
