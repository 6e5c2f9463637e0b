/*
 * Result envelope whose Data is a list of DataModel-derived items.
 */
using System.Collections.Generic;

namespace SydaTia.Models.Response{
   public class ResultWithListData<T> : BaseResultWithData<List<T>> where T : DataModel
    {
    }
}
