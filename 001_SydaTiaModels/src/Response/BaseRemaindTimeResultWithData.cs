/*
 * Generic base that adds a typed Data payload to RemaindTimeResult.
 */
using SydaTia.Models;

namespace SydaTia.Models.Response
{
    public abstract class BaseRemaindTimeResultWithData<T> : RemaindTimeResult
    {
        public T Data
        {
            get;
            set;
        }
    }
}
