namespace SydaTia.Models.Response
{
    public enum TemplateType
    {
         /// <summary>
         /// Implicit values: MSM is 0 and EMAIL is 1, so keep the order.
         /// </summary>
         MSM, // 短信 imf msm
         EMAIL // 邮件  mbx email
    }
}
