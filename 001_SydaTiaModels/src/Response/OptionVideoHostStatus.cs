/*
 * Video display option for the host, with no zero member defined.
 */
namespace SydaTia.Models.Response
{
    public enum OptionVideoHostStatus
    {
        Yes = 1,//显示
        No = 2//不显示
    }
}
