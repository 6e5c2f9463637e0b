using SydaTia.Models;

namespace SydaTia.Models.Response{
   public class ResultWithData1<T> : BaseResultWithData1<T> where T : DataModel
    {
    }
}
