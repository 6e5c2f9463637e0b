/*
 * Checks that the shared Meeting stays uninitialized when the SDK licence check fails, and that
 * starting or joining a meeting then throws RalbeVikSDKException carrying the check's code.
 */
using SydaTia.Service;
using Xunit;

namespace SydaTia.Tests
{
    [Collection("Static state")]
    public class MeetingTests
    {
        [Fact]
        public void UnlicensedSdkStaysUninitializedAndMeetingCallsThrowItsCode()
        {
            var meeting = Meeting.SharedInstance;
            meeting.Initialize("en-us", null);
            Assert.False(meeting.Initialized);
            // App.config leaves ChannelID and SDKKey empty: AuthSdk answers AUTHRET_KEYORSECRETEMPTY (1).
            var start = Assert.Throws<RalbeVikSDKException>(() => meeting.StartMeeting("1", "alice", "t", "123456", "c"));
            Assert.Equal("1", start.Message);
            var join = Assert.Throws<RalbeVikSDKException>(() => meeting.JoinMeeting("alice", "123456", "1", "t"));
            Assert.Equal("1", join.Message);
        }
    }
}
