namespace SydaTia.Models
{
    public enum UserType
    {
        /// <summary>
        /// Implicit values 0, 1 and 2. Reordering changes the numbers.
        /// </summary>
        All,//全部
        Shared,//会议室
        Privated//个人PMI
    }
}
