/*
 * Two-value flag whose No member is zero, so an unset field reads as No.
 */
namespace SydaTia.Models.Response
{
    public enum OptionJbhStatus
    {
        No=0,//非JBH
        Yes=1//JBH
    }
}
