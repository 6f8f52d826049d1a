/*
 * Drives the client's ServiceSoapClient proxy against a GARSARAServer.Server, taken from the
 * assembly aliased server and hosted in the test process. xUnit builds a new instance for each
 * test, so the constructor starts a new server on a free loopback port and Dispose stops it. Send
 * makes one HandleServerMessage call per message, and CreateAndLogOn chains account creation and
 * logon for the poll test.
 */
extern alias server;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using TellaRix.GARSARASvc;
using Xunit;

namespace TellaRix.Tests
{
    /// <summary>
    /// The client's service reference against the server stand-in, started on a free localhost port.
    /// </summary>
    public class ServiceReferenceTests : IDisposable
    {
        private readonly server::GARSARAServer.Server _server = new server::GARSARAServer.Server();
        private readonly int _port;

        public ServiceReferenceTests()
        {
            // Port 0 makes the system pick a free port; the probe is stopped before Start so the
            // server can bind to that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server.Start(_port);
        }

        public void Dispose()
        {
            _server.Stop();
        }

        private ServiceSoapClient Client()
        {
            return new ServiceSoapClient(new BasicHttpBinding(),
                                         new EndpointAddress("http://localhost:" + _port + "/GARSARA/Service.asmx"));
        }

        private GARSARAMessage Send(string username, MessageTypes type, object content)
        {
            // Message holds content whose type follows MessageType: a GARSARAMember to create an
            // account, the password string to log on, or null to poll.
            return Client().HandleServerMessage(new GARSARAMessage { SenderLogon = username, MessageType = type, Message = content });
        }

        private void CreateAndLogOn(string username)
        {
            Send(username, MessageTypes.USER_REQUEST_CREATION, new GARSARAMember { Username = username, Password = "secret" });
            Send(username, MessageTypes.USER_REQUEST_LOGON, "secret");
        }

        [Fact]
        public void CreatesAnAccountAndLogsOnWithIt()
        {
            GARSARAMessage created = Send("ann", MessageTypes.USER_REQUEST_CREATION,
                                          new GARSARAMember { Username = "ann", Password = "secret", DisplayName = "Ann" });
            // Logging on as "Ann" to the account created as "ann" is expected to succeed, and the
            // reply carries the stored member with its DisplayName.
            GARSARAMessage logon = Send("Ann", MessageTypes.USER_REQUEST_LOGON, "secret");

            Assert.Equal(MessageTypes.USER_CREATION_SUCCESS, created.MessageType);
            Assert.Equal(MessageTypes.USER_LOGON_SUCCESS, logon.MessageType);
            var member = Assert.IsType<GARSARAMember>(logon.Message);
            Assert.Equal("Ann", member.DisplayName);
        }

        [Fact]
        public void PollBringsBackAGlobalMessageOfAnotherUser()
        {
            CreateAndLogOn("ann");
            CreateAndLogOn("bob");
            // This first poll takes whatever is already waiting for bob, so the poll after ann's
            // post is expected to hold only her message.
            Send("bob", MessageTypes.USER_REQUEST_MESSAGES, null);

            Send("ann", MessageTypes.GLOBAL_MESSAGE, "hello everyone");
            GARSARAMessage poll = Send("bob", MessageTypes.USER_REQUEST_MESSAGES, null);

            Assert.Equal(MessageTypes.SERVER_DBMESSAGES_REPONSE, poll.MessageType);
            GARSARAMessage received = Assert.Single(Assert.IsType<List<GARSARAMessage>>(poll.Message));
            Assert.Equal(MessageTypes.GLOBAL_MESSAGE, received.MessageType);
            Assert.Equal("hello everyone", received.Message);
            Assert.Equal("ann", received.SenderLogon);
        }
    }
}
