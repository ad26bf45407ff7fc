/*
 * Exchanges Request and Response messages as UTF-8 XML, one message per UDP datagram: requests go
 * to port 3883 and replies go to port 4884. Each receive opens a new socket on its port, waits for
 * a single datagram and then closes the socket. A datagram that arrives before the matching
 * receive call has bound its port is not picked up. The send and receive methods catch their own
 * errors and report failure only through their return values.
 */
using DMCStack.Utils;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Evravel.Subtitle
{
    public static class UdpHelper
    {
        #region Constants
        private const int ListenPort = 3883;

        private const int ResponseListenPort = 4884;
        private const bool EnableTimeout = false;
        /// <summary>
        /// Receive timeout in milliseconds: after 5000 ms with no datagram, Receive throws and the
        /// method takes its catch path.
        /// </summary>
        private const int Timeout = 5000;
        #endregion

        private static ILog Logger = FileLogger.Instance;
        #region Receive methods
        public static Request ReceiveRequest()
        {
            Encoding encoding = System.Text.Encoding.UTF8;
            UdpClient udpClient = null;
            byte[] data = null;
            try
            {

                // Binding the port inside the try block means a port that is already in use also
                // ends in the catch block.
                udpClient = new UdpClient(ListenPort, AddressFamily.InterNetwork);
                udpClient.Client.ReceiveTimeout = Timeout;
                // The any-address, port-zero endpoint accepts a datagram from any sender; Receive
                // overwrites groupEP with the sender's endpoint.
                var groupEP = new IPEndPoint(IPAddress.Any, 0);
                data = udpClient.Receive(ref groupEP);
            }
            catch (Exception)
            {

            }
            finally
            {
                if (udpClient != null)
                {
                    udpClient.Close();
                }
            }

            // data stays null after a timeout or socket error, so the method returns null; a
            // datagram that is not valid Request XML is logged and also returns null.
            if (data != null)
            {
                try
                {
                    return Request.FromXml(encoding.GetString(data));
                }
                catch (InvalidOperationException ex)
                {
                    Logger.Log(LogLevel.Error, "Parse request failed " + ex);
                }
            }
            return null;

        }

        public static Response ReceiveResponse()
        {
            Encoding encoding = System.Text.Encoding.UTF8;
            UdpClient udpClient = null;
            Response response = null;
            byte[] data = null;
            try
            {
                udpClient = new UdpClient(ResponseListenPort, AddressFamily.InterNetwork);
                udpClient.Client.ReceiveTimeout = Timeout;
                var groupEP = new IPEndPoint(IPAddress.Any, 0);
                data = udpClient.Receive(ref groupEP);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, "Receive response failed " + ex);
                // A timeout or socket error yields a Response marked Failed, so callers check
                // RequestResult instead of testing for null.
                response = new Response();
                response.RequestResult = ResponseStatus.Failed;
            }
            finally
            {
                if (udpClient != null)
                {
                    udpClient.Close();
                }
            }

            if (data != null)
            {
                try
                {
                    response = Response.FromXml(encoding.GetString(data));
                }
                catch (InvalidOperationException ex)
                {
                    Logger.Log(LogLevel.Error, "Parse response failed " + ex);
                    response = new Response();
                    response.RequestResult = ResponseStatus.Failed;
                }
            }
            return response;
        }
        #endregion

        #region Send methods
        public static void SendRequest(Request request, string address)
        {
            Encoding encoding = System.Text.Encoding.UTF8;
            UdpClient udpClient = null;
            try
            {
                // Binds local source port 3333 before connecting to the receiver's ListenPort; if
                // 3333 is already bound, the constructor throws and the failure is only logged.
                udpClient = new UdpClient(3333, AddressFamily.InterNetwork);
                udpClient.Connect(address, ListenPort);
                var sendString = request.ToXml();
                // UTF-8 needs at most three bytes per UTF-16 char, so Length * 3 + 1 always fits:
                // a 10-char string gets a 31-byte buffer, and only the count GetBytes returns is
                // sent.
                var sendBytes = new byte[sendString.Length * 3 + 1];
                var length = encoding.GetBytes(sendString.ToCharArray(), 0, sendString.Length, sendBytes, 0);
                udpClient.Send(sendBytes, length);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, "Send request failed " + ex);
            }
            finally
            {
                if (udpClient != null)
                {
                    udpClient.Close();
                }
            }

        }

        public static void SendResponse(Response response, string address)
        {
            Encoding encoding = System.Text.Encoding.UTF8;
            UdpClient udpClient = null;
            try
            {
                // Same steps as SendRequest, but sent from source port 5555 to ResponseListenPort
                // on the requester.
                udpClient = new UdpClient(5555, AddressFamily.InterNetwork);
                udpClient.Connect(address, ResponseListenPort);
                var sendString = response.ToXml();
                var sendBytes = new byte[sendString.Length * 3 + 1];
                var length = encoding.GetBytes(sendString.ToCharArray(), 0, sendString.Length, sendBytes, 0);
                udpClient.Send(sendBytes, length);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, "Send response failed " + ex);
            }
            finally
            {
                if (udpClient != null)
                {
                    udpClient.Close();
                }
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns the last IPv4 address in the host's DNS list, because each match overwrites
        /// result; with no IPv4 address it returns null.
        /// </summary>
        public static IPAddress GetLocalAddress()
        {
            IPAddress result = null;
            var addresses = Dns.GetHostAddresses(Dns.GetHostName());
            foreach (IPAddress address in addresses)
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    result = address;
                }
            }
            return result;
        }
        #endregion
    }
}
