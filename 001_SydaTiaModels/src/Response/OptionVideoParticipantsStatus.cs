/*
 * Video display option for participants, with no zero member defined.
 */
namespace SydaTia.Models.Response
{
    public enum OptionVideoParticipantsStatus
    {
        Yes=1,//显示
        No=2//不显示
    }
}
