/*
 * Runs the client's service classes over real HTTP against the in-process ApiServer, which the
 * constructor starts on a loopback port found by BaseServiceErrorTests.FreePort and Dispose stops
 * again. Because xUnit builds a new instance of the class for every test, each test talks to a
 * server started just for it. The Login and RemaindTime helpers wrap the two calls that several
 * tests make. The names, numbers and statuses asserted here come from the server's seeded accounts
 * and meetings, so changing that seed means changing these expectations.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SydaTia.Backend;
using SydaTia.Models;
using SydaTia.Models.Request;
using SydaTia.Models.Response;
using SydaTia.Service;
using Xunit;

namespace SydaTia.Tests
{
    /// <summary>
    /// The client's calls through BaseService/RemaindTimeService against the backend stand-in
    /// (stubs/ApiServer), with the models built the way 003's ServiceLogic builds them.
    /// </summary>
    public class BackendTests : IDisposable
    {
        private const string Alice = "alice@example.com";
        private const string LiveMeeting = "500100200";
        /// <summary>
        /// The hashed password that token-bearing models such as QueryConfsModel take directly,
        /// whereas Login takes the plain password and hashes it itself.
        /// </summary>
        private static readonly string AlicePwd = BaseTokenDataModel.MD5Hash("Alice#2024");

        private readonly ApiServer server = new ApiServer();
        private readonly string root;

        public BackendTests()
        {
            Bootstrap.Initialize();
            int port = BaseServiceErrorTests.FreePort();
            server.Start(port);
            // The root ends in a slash so each call can append a path such as appapi/login.
            root = string.Format("http://127.0.0.1:{0}/", port);
        }

        public void Dispose()
        {
            // Stops the server that the constructor started for this test.
            server.Stop();
        }

        /// <summary>
        /// Only carries the version string that CheckUpdateModel is built from.
        /// </summary>
        private class VersionConfig : IVersionConfig
        {
            public string Version { get; set; }
        }

        /// <summary>
        /// Keeps just the latest reported value, so the download test can check that the final
        /// report is 100.
        /// </summary>
        private class Reporter : IProgress<double>
        {
            public double Last;

            public void Report(double value)
            {
                Last = value;
            }
        }

        /// <summary>
        /// Hashes the plain password with MD5Hash before posting, so callers pass plain text,
        /// including a wrong one when they want a refusal.
        /// </summary>
        private ResultWithData<LoginDataModel> Login(string name, string password)
        {
            using (var service = new BaseService<ResultWithData<LoginDataModel>>(root + "appapi/login"))
            {
                return service.PostData(new LoginModel { LoginName = name, LoginPass = BaseTokenDataModel.MD5Hash(password) });
            }
        }

        private RemaindTimeResultWithData<ConfRemaindTimerDataModel> RemaindTime(string meetingNumber)
        {
            // Goes through RemaindTimeService rather than BaseService, and sends isStart as the
            // string true.
            using (var service = new RemaindTimeService<RemaindTimeResultWithData<ConfRemaindTimerDataModel>>(root + "appapi/getConfRemaindTime"))
            {
                return service.PostData(new ConfRemaindModels { meetingNumber = meetingNumber, isStart = "true" });
            }
        }

        [Fact]
        public void SignInAnswersTheAccountWithSdkIdentity()
        {
            var result = Login(Alice, "Alice#2024");

            Assert.Equal("success", result.Message);
            Assert.Equal(Alice, result.Data.LoginName);
            Assert.Equal("Alice", result.Data.NickName);
            Assert.Equal("8001000001", result.Data.PmiId);
            Assert.Equal("u-alice", result.Data.UserId);
            Assert.Equal("tk-alice", result.Data.Token);
            Assert.False(result.Data.IsShareUser);
        }

        [Fact]
        public void MeetingListCarriesStatusAndUtcStart()
        {
            using (var service = new BaseService<ResultWithListData<MeetingDataModel>>(root + "appapi/getConfsByLoginNameAndTime"))
            {
                // The window runs from one day back to two days ahead and is sent as UTC in
                // yyyy-MM-dd HH:mm, wide enough to take in the three meetings the next assertion
                // expects.
                var query = new QueryConfsModel(Alice, AlicePwd)
                {
                    StartTime = DateTime.Now.AddDays(-1).ToUniversalTime().ToString("yyyy-MM-dd HH:mm"),
                    EndTime = DateTime.Now.AddDays(2).ToUniversalTime().ToString("yyyy-MM-dd HH:mm")
                };
                var result = service.GetData(query);

                Assert.Equal("100", result.Status);
                Assert.Equal(new[] { "500100202", LiveMeeting, "500100201" }, result.Data.Select(m => m.MeetingNumber));
                // Index 1 is the live meeting in the expected order; index 2, 500100201, has not
                // started yet and must still report Success.
                var live = result.Data[1];
                Assert.Equal(ConfStatus.Progressing, live.ConfStatus);
                Assert.Equal(ConfStatus.Success, result.Data[2].ConfStatus);
                Assert.Equal(2, result.Data[2].ConfType);
                // The test expects the live meeting to have started 30 minutes ago, so StartTime
                // must be in UTC; the two-minute slack covers State.Load cutting its clock down to
                // the whole minute and the time the test itself takes.
                Assert.InRange((live.StartTime - DateTime.UtcNow.AddMinutes(-30)).TotalMinutes, -2, 2);
                Assert.Equal("tk-alice", live.TToken);
            }
        }

        [Fact]
        public void JoinCheckAnswersRawJson()
        {
            using (var service = new BaseService<SimpleResult>(root + "appapi/checkIstimeOn"))
            {
                var live = new GetJoinInfoModel { MeetingNumber = LiveMeeting, TimeStamp = BaseTokenDataModel.GetActiveTimeStamp().ToString() };
                // PostDataEx hands back the body as a raw JSON string, so fields such as confName
                // and the refusal messages are read straight from it through JObject.
                var allowed = JObject.Parse(service.PostDataEx(live));
                Assert.Equal("100", allowed["status"].ToString());
                Assert.Equal("Weekly sync", allowed["confName"].ToString());

                var later = new GetJoinInfoModel { MeetingNumber = "500100201", TimeStamp = BaseTokenDataModel.GetActiveTimeStamp().ToString() };
                var refused = JObject.Parse(service.PostDataEx(later));
                // Any status other than 100 counts as a refusal, and both the English and the
                // Chinese message must be present.
                Assert.NotEqual("100", refused["status"].ToString());
                Assert.Equal("The meeting has not started yet", refused["message_en"].ToString());
                Assert.False(string.IsNullOrEmpty(refused["message_cn"].ToString()));
            }
        }

        [Fact]
        public void RemainingTimeComesBackAtTopLevelOverMultipart()
        {
            var result = RemaindTime(LiveMeeting);

            Assert.Equal("100", result.Status);
            Assert.InRange(result.remaind_time, 1600, 1800);
            Assert.Equal(15, result.excess_time);
            // The top-level value must match the one inside Data, so both places in the answer
            // have to be filled.
            Assert.Equal(result.remaind_time, result.Data.remaind_time);
        }

        [Fact]
        public async Task UploadedAvatarIsAnsweredAndServed()
        {
            // The bytes are compared whole after the round trip, so any byte the multipart upload
            // changed or dropped fails the test.
            var image = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0x0D, 0x0A, 0xFF, 0x2D, 0x2D, 1, 2, 3 };
            string uploaded;
            using (var service = new BaseService<ResultWithData<ImageDataModel>>(root + "appapi/uploadUserLogo"))
            {
                // The upload returns in ImgFile the URL the image is served at; getUserLogo must
                // then return the same URL, and a plain HTTP GET on it must return the same bytes.
                var result = service.UploadFile("imgFile", new MemoryStream(image), new UploadUserLogoModel(Alice, AlicePwd));
                Assert.Equal("100", result.Status);
                uploaded = result.Data.ImgFile;
            }
            using (var service = new BaseService<ResultWithData<ImageDataModel>>(root + "appapi/getUserLogo"))
            {
                Assert.Equal(uploaded, service.GetData(new BaseTokenDataModel(Alice, AlicePwd)).Data.ImgFile);
            }
            using (var client = new HttpClient())
            {
                Assert.Equal(image, await client.GetByteArrayAsync(uploaded));
            }
        }

        [Fact]
        public async Task NewerVersionDownloadsWithProgress()
        {
            CheckingVerstionResult current, older;
            using (var service = new BaseService<CheckingVerstionResult>(root + "clientapi/checkVersion"))
            {
                // Asking with 1.0.0 reports an update (Result true) and its NewVersionId; asking
                // again with that id must report none, so the offered version is not treated as
                // newer than itself.
                older = service.GetData(new CheckUpdateModel(new VersionConfig { Version = "1.0.0" }));
                current = service.GetData(new CheckUpdateModel(new VersionConfig { Version = older.Data.NewVersionId }));
            }
            Assert.True(older.Result);
            Assert.False(current.Result);

            var progress = new Reporter();
            var file = new MemoryStream();
            using (var service = new BaseService<SimpleResult>(older.Data.UpdateUrl))
            {
                // Download writes the installer into the MemoryStream while reporting progress;
                // the last report must be 100, and the lowercase hex MD5 of the bytes must equal
                // FileMd5.
                await service.Download(older.Data.UpdateUrl, progress, file, CancellationToken.None);
            }
            Assert.Equal(100, progress.Last);
            Assert.Equal(older.Data.FileMd5, Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(file.ToArray())));
        }

        [Fact]
        public void RefusalsCarryTheStatusesTheClientBranchesOn()
        {
            // A wrong password is caught only through a Message other than success; every other
            // refusal is checked by its exact status code, such as 301 for the old account.
            Assert.NotEqual("success", Login(Alice, "wrong").Message);
            Assert.Equal("301", Login("old@example.com", "Old#2019").Status);

            using (var service = new BaseService<ResultWithListData<MeetingDataModel>>(root + "appapi/getConfsByLoginNameAndTime"))
            {
                // A token hashed from a wrong password gives 102.
                var forged = new QueryConfsModel(Alice, BaseTokenDataModel.MD5Hash("wrong")) { StartTime = "2024-01-01 00:00", EndTime = "2024-02-01 00:00" };
                Assert.Equal("102", service.GetData(forged).Status);
            }

            using (var service = new BaseService<ResultWithData<DataModel>>(root + "appapi/cancelConf"))
            {
                // Cancelling the meeting that is live is refused with 206.
                Assert.Equal("206", service.PostData(new QueryConfModel(Alice, AlicePwd) { MeetingNumber = LiveMeeting }).Status);
            }

            var overrun = RemaindTime("500100202");
            Assert.Equal("201", overrun.Status);
            Assert.False(string.IsNullOrEmpty(overrun.message_en));
        }
    }
}
