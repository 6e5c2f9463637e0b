/*
 * Signed request for password-reset mail content in a given language; it adds only Language to the
 * inherited login name and token.
 */
namespace SydaTia.Models.Request
{
    public class QueryRestPasswordEmailContentModel : BaseTokenDataModel
    {
        public QueryRestPasswordEmailContentModel() { }

        public QueryRestPasswordEmailContentModel(string userName, string password) : base(userName, password) { }

        public string Language { set; get; }
    }
}
