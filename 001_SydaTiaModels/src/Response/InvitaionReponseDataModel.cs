/*
 * Invitation template reply; TemplateType is kept as a plain string here, not as the TemplateType
 * enum.
 */
using System;

namespace SydaTia.Models.Response
{
    public class InvitaionReponseDataModel:DataModel
    {
        public String ConfId { get; set; }

        public String TemplateType { get; set; }//模板类型（MSM：短信，EMAIL：邮箱）

        public int MessageType { get; set; }

        public String Content { get; set; }
    }
}
