namespace SydaTia.Models.Request
{
    /// <summary>
    /// operating platform
    /// </summary>
   public enum Platform {
        Windows=0,
        /// <summary>
        /// Explicit numbers. Keep them stable if the enum is serialized as a number.
        /// </summary>
        Androiid=1
    }
}
