/*
 * Result envelope whose Data is one object derived from DataModel.
 */
namespace SydaTia.Models.Response{
   public class ResultWithData<T> : BaseResultWithData<T> where T : DataModel
    {
    }
}
