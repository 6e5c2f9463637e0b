/*
 * Generic base that adds a typed Data payload to SimpleResult.
 */
using SydaTia.Models;

namespace SydaTia.Models.Response {
    public abstract class BaseResultWithData<T> : SimpleResult {
        public T Data {
            get;
            set;
        }
    }
}
