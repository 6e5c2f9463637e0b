/*
 * One indexed entry holding a name and a phone number.
 */
namespace SydaTia.ViewModels
{
    public class TextMsgInfo
    {
        public int Index
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string PhoneNum
        {
            get;
            set;
        }
    }
}
