/*
 * Response data carrying a single result message string.
 */
namespace SydaTia.Models.Response
{
    public class ResultMessageModel : DataModel
    {
        public string ResultMessage
        {
            get;
            set;
        }
    }
}
