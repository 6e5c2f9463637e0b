using SydaTia.Models;

namespace SydaTia.Models.Response
{
    public abstract class BaseResultWithData1<T> : SimpleResult1
    {
        public T Data
        {
            get;
            set;
        }
    }
}
