/*
 * Checks that request models build their tokens as the lowercase hex MD5 of a pipe-joined string
 * ending in the model's own timestamp, recomputed here with the UTF-8 helper. Also checks that
 * generated stamps stay unique under parallel calls and that the password setter stores a hash.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SydaTia.Models.Request;
using Xunit;

namespace SydaTia.Tests
{
    public class TokenTests
    {
        private static string Md5(string text)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void TokenHashesNamePasswordAndTheStampItExposes()
        {
            var model = new QueryRoomsModel("alice", "5ebe2294ecd0e0f08eab7690d2a6ee69");
            // Token is read before TimeStamp, so the assertion shows that the stamp exposed
            // afterwards is the one that was hashed.
            string token = model.Token;
            Assert.False(string.IsNullOrEmpty(model.TimeStamp));
            Assert.Equal(Md5("alice|5ebe2294ecd0e0f08eab7690d2a6ee69|" + model.TimeStamp), token);
        }

        [Fact]
        public void MeetingModelsHashTheirFixedKeys()
        {
            var auth = new AuthLoginModel { MeetingNumber = "123456" };
            Assert.Equal(Md5("123456|YOUR_VIRTUAL_USER_AUTH_KEY|" + auth.TimeStamp), auth.Token);

            // A fixed TimeStamp makes the whole expected hash input a constant.
            var join = new GetJoinInfoModel { MeetingNumber = "123456", TimeStamp = "638000000000000000" };
            Assert.Equal(Md5("123456|YOUR_VIRTUAL_USER_AUTH_KEY|638000000000000000"), join.Token);

            var query = new QueryConfWithoutLoginModel { MeetingNumber = "123456" };
            string token = query.Token;
            Assert.Equal(Md5("123456|YOUR_EMAIL_INFO_AUTH_KEY|" + query.TimeStamp), token);
        }

        [Fact]
        public void ActiveTimeStampNeverRepeats()
        {
            var stamps = new ConcurrentBag<long>();
            // Any duplicate among these 20000 parallel calls makes the distinct count smaller than
            // the bag count.
            Parallel.For(0, 20000, _ => stamps.Add(BaseTokenDataModel.GetActiveTimeStamp()));
            Assert.Equal(stamps.Count, stamps.Distinct().Count());
        }

        [Fact]
        public void SetPasswordAsHashStoresLowercaseMd5()
        {
            var login = new LoginModel();
            // The non-ASCII input checks that the hash uses UTF-8 bytes, as the helper does.
            login.SetPassworkAsHash("密码Secret");
            Assert.Equal(Md5("密码Secret"), login.LoginPass);
        }
    }
}
