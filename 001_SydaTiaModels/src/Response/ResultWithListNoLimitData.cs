/*
 * Result envelope whose Data may be any type, with no DataModel constraint.
 */
namespace SydaTia.Models.Response{
   public class ResultWithListNoLimitData<T> : BaseResultWithData<T>
    {
    }
}
