// Stand-in for the OPC UA client library (Opc.Ua.Client): a session on a stand-in server
// (Opc.Ua.Server.StandInServer) found by its endpoint URL in this process.
using System.Collections;
using System.Linq;
using Opc.Ua.Server;

namespace Opc.Ua.Client
{
    public static class CoreClientUtils
    {
        /// <summary>Asks the server at the URL for its endpoint, secured or not.</summary>
        public static EndpointDescription SelectEndpoint(string discoveryUrl, bool useSecurity, int operationTimeout)
        {
            // The real call asks the server for its endpoints and picks the most secure one; here
            // the URL is only looked up and the timeout is ignored.
            if (StandInServer.Find(discoveryUrl) == null)
                throw new ServiceResultException(StatusCodes.BadNotConnected, "No server at " + discoveryUrl);
            return new EndpointDescription
            {
                EndpointUrl = discoveryUrl,
                SecurityMode = useSecurity ? MessageSecurityMode.SignAndEncrypt : MessageSecurityMode.None
            };
        }
    }

    public class Session
    {
        private StandInServer server;
        public string SessionName { get; }
        public EndpointDescription Endpoint { get; }

        private Session(StandInServer server, EndpointDescription endpoint, string sessionName)
        {
            this.server = server;
            Endpoint = endpoint;
            SessionName = sessionName;
        }

        /// <summary>Opens a session; the server refuses an identity it does not accept.</summary>
        public static Session Create(ApplicationConfiguration configuration, EndpointDescription endpoint, string sessionName, uint sessionTimeout, UserIdentity identity)
        {
            var server = StandInServer.Find(endpoint.EndpointUrl);
            if (server == null)
                throw new ServiceResultException(StatusCodes.BadNotConnected, "No server at " + endpoint.EndpointUrl);
            if (!server.Accepts(identity))
                throw new ServiceResultException(StatusCodes.BadIdentityTokenRejected, "User identity rejected: " + identity?.DisplayName);
            return new Session(server, endpoint, sessionName);
        }

        private StandInServer Server =>
            server != null && StandInServer.Find(Endpoint.EndpointUrl) == server ? server
            : throw new ServiceResultException(StatusCodes.BadSessionClosed, "Session closed");

        public void Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead,
            out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var s = Server;
            results = new DataValueCollection();
            results.AddRange(nodesToRead.Select(s.Read));
            diagnosticInfos = new DiagnosticInfoCollection();
        }

        /// <summary>
        /// The reference limit is ignored: all matches come back at once, never with a continuation
        /// point.
        /// </summary>
        public void Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse,
            out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var s = Server;
            results = new BrowseResultCollection();
            results.AddRange(nodesToBrowse.Select(s.Browse));
            diagnosticInfos = new DiagnosticInfoCollection();
        }

        public void Close()
        {
            // The real Close sends CloseSession to the server; here it only drops the link, so
            // later calls throw BadSessionClosed.
            server = null;
        }
    }

    public class ClientBase
    {
        /// <summary>Throws unless the server answered one result per request.</summary>
        public static void ValidateResponse(IList response, IList request)
        {
            if (response == null || response.Count != request.Count)
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server returned a list without the expected number of elements.");
        }

        /// <summary>Diagnostics may be left out; when given they come one per request.</summary>
        public static void ValidateDiagnosticInfos(DiagnosticInfoCollection response, IList request)
        {
            if (response != null && response.Count > 0 && response.Count != request.Count)
                throw new ServiceResultException(StatusCodes.BadUnexpectedError, "The server forgot to fill in the DiagnosticInfos array correctly.");
        }
    }
}
