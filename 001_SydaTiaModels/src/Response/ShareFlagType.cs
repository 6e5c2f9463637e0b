/*
 * Room type whose members take the implicit values 0 and 1.
 */
namespace SydaTia.Models.Response
{
    public enum ShareFlagType
    {
        PrivateRoom,//个人PMI
        ShareRoom//共享会议视
    }
}
