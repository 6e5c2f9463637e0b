/*
 * Concrete subclass of its generic base that adds no members; T must be a DataModel.
 */
using SydaTia.Models;

namespace SydaTia.Models.Response{
   public class RemaindTimeResultWithData<T> : BaseRemaindTimeResultWithData<T> where T : DataModel
    {
    }
}
