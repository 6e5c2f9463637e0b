/*
 * New-version details: version id, update text in two languages, remarks, download link and the
 * file's MD5 value.
 */
using SydaTia.Models;
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class VersionDataModel : DataModel
    {
        public string NewVersionId { get; set; }

        public string UpdateMessage { get; set; }

        public string UpdateTitle { get; set; }

        public string UpdateMessageEN { get; set; }

        public string UpdateTitleEN { get; set; }

        public string Remarks { get; set; }

        public string UpdateUrl { get; set; }

        public string FileMd5 { get; set; }
    }
}
