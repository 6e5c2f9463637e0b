/*
 * Version-check response: status and message, VersionDataModel data, plus a Result flag.
 */
using SydaTia.Models;

namespace SydaTia.Models.Response
{
    public class CheckingVerstionResult : ResultWithData<VersionDataModel> {
        public bool Result {
            get;
            set;
        }
    }
}
