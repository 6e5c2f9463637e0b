/*
 * Response data holding one image value as a string.
 */
using Newtonsoft.Json;

namespace SydaTia.Models.Response
{
    public class ImageDataModel : DataModel
    {
        public string ImgFile { get; set; }
    }
}
