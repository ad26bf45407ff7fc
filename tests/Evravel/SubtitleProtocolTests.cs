/*
 * Sends a subtitle request and a subtitle response through UdpHelper over loopback UDP and checks
 * that they arrive unchanged, and that a truncated response datagram is read as Failed. Each
 * exchange starts the blocking receive on a worker task and then repeats the send, because a
 * datagram sent before the receiver has bound its port is lost.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Evravel.Subtitle;
using Xunit;

namespace Tests.Evravel
{
    /// <summary>
    /// The subtitle request and response, sent as XML datagrams to the protocol's ports on
    /// 127.0.0.1.
    /// </summary>
    public class SubtitleProtocolTests
    {
        /// <summary>
        /// Sends until the receiver, which binds its port on its own thread, has got a datagram.
        /// </summary>
        private static T Exchange<T>(Func<T> receive, Action send)
        {
            Task<T> receiver = Task.Run(receive);
            // The loop sends once for every 250 ms wait that the receiver does not finish, at most
            // 20 times, so it retries for about five seconds. The 6000 ms wait after it gives the
            // last datagram time to be read.
            for (int i = 0; i < 20 && !receiver.Wait(250); i++)
            {
                send();
            }
            Assert.True(receiver.Wait(6000));
            return receiver.Result;
        }

        [Fact]
        public void ARequestArrivesAsItWasSent()
        {
            Request sent = new Request { Type = RequestType.HasSMI, Title = "Film", FileName = "film.avi", FromAddress = "127.0.0.1" };

            Request received = Exchange(UdpHelper.ReceiveRequest, () => UdpHelper.SendRequest(sent, "127.0.0.1"));

            Assert.Equal(RequestType.HasSMI, received.Type);
            Assert.Equal("Film", received.Title);
            Assert.Equal("film.avi", received.FileName);
            Assert.Equal("127.0.0.1", received.FromAddress);
        }

        [Fact]
        public void AResponseArrivesAndAMalformedOneReadsAsFailed()
        {
            Response sent = new Response { RequestResult = ResponseStatus.SMISupported, File = "film.smi" };
            Response received = Exchange(UdpHelper.ReceiveResponse, () => UdpHelper.SendResponse(sent, "127.0.0.1"));
            Assert.Equal(ResponseStatus.SMISupported, received.RequestResult);
            Assert.Equal("film.smi", received.File);

            Response broken = Exchange(UdpHelper.ReceiveResponse, () =>
            {
                // The raw bytes go straight to port 4884, which ReceiveResponse must be reading,
                // without going through UdpHelper's serialization.
                using (UdpClient client = new UdpClient("127.0.0.1", 4884))
                {
                    // The XML stops inside an open element, so it cannot parse. ReceiveResponse
                    // must still return a response, marked Failed, rather than throw.
                    byte[] data = Encoding.UTF8.GetBytes("<Response><RequestResult>");
                    client.Send(data, data.Length);
                }
            });
            Assert.Equal(ResponseStatus.Failed, broken.RequestResult);
        }
    }
}
