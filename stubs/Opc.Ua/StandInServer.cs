// Stand-in for an OPC UA server (built in the real stack on Opc.Ua.Server): an in-memory address
// space of objects and variables, reached by its endpoint URL by sessions in this process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    public class StandInServer : IDisposable
    {
        private static readonly Dictionary<string, StandInServer> running = new Dictionary<string, StandInServer>();

        private class Node
        {
            public NodeId Id, Parent;
            public NodeClass NodeClass;
            public object Value;
        }

        private readonly Dictionary<NodeId, Node> nodes = new Dictionary<NodeId, Node>();

        public string EndpointUrl { get; }
        public bool AllowAnonymous { get; set; } = true;
        /// <summary>User name → password of the users that may log in.</summary>
        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>();
        /// <summary>Thumbprints of the certificates that may log in.</summary>
        public HashSet<string> TrustedCertificates { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public StandInServer(string endpointUrl)
        {
            EndpointUrl = endpointUrl;
            nodes[ObjectsFolder] = new Node { Id = ObjectsFolder, NodeClass = NodeClass.Object };
            lock (running) running[endpointUrl] = this;
        }

        private static NodeId ObjectsFolder => ObjectIds.ObjectsFolder;

        /// <summary>Adds an object node under the parent (the Objects folder when null).</summary>
        public void AddObject(string nodeId, string parentId = null) => Add(nodeId, parentId, NodeClass.Object, null);

        /// <summary>Adds the variable node or gives it a new value.</summary>
        public void SetValue(string nodeId, object value, string parentId = null) => Add(nodeId, parentId, NodeClass.Variable, value);

        private void Add(string nodeId, string parentId, NodeClass nodeClass, object value)
        {
            var id = new NodeId(nodeId);
            lock (nodes)
                nodes[id] = new Node { Id = id, Parent = parentId == null ? ObjectsFolder : new NodeId(parentId), NodeClass = nodeClass, Value = value };
        }

        internal static StandInServer Find(string endpointUrl)
        {
            lock (running) return endpointUrl != null && running.TryGetValue(endpointUrl, out var s) ? s : null;
        }

        internal bool Accepts(UserIdentity identity)
        {
            // Certificates are matched by thumbprint alone, with none of the chain checks a real
            // server makes, and any other token type counts as anonymous.
            switch (identity?.TokenType ?? UserTokenType.Anonymous)
            {
                case UserTokenType.UserName:
                    return Users.TryGetValue(identity.DisplayName ?? "", out var password) && password == identity.Password;
                case UserTokenType.Certificate:
                    return identity.Certificate != null && TrustedCertificates.Contains(identity.Certificate.Thumbprint);
                default:
                    return AllowAnonymous;
            }
        }

        internal DataValue Read(ReadValueId item)
        {
            Node node;
            lock (nodes)
                if (item.NodeId == null || !nodes.TryGetValue(item.NodeId, out node))
                    return new DataValue { StatusCode = StatusCodes.BadNodeIdUnknown };
            switch (item.AttributeId)
            {
                case Attributes.NodeClass: return new DataValue { Value = (int)node.NodeClass };
                // DisplayName comes back as the id text in a plain string, not as a localized text
                // the way a real server gives it.
                case Attributes.DisplayName: return new DataValue { Value = node.Id.ToString() };
                case Attributes.Description: return new DataValue { Value = "" };
                case Attributes.Value when node.NodeClass == NodeClass.Variable: return new DataValue { Value = node.Value };
                // AccessLevel is fixed at 3, the CurrentRead and CurrentWrite bits, for every
                // variable.
                case Attributes.AccessLevel when node.NodeClass == NodeClass.Variable: return new DataValue { Value = (byte)3 };
                default: return new DataValue { StatusCode = StatusCodes.BadAttributeIdInvalid };
            }
        }

        /// <summary>Forward references: the Objects folder organizes its children, other nodes aggregate theirs.</summary>
        internal BrowseResult Browse(BrowseDescription description)
        {
            var result = new BrowseResult();
            // The reference type must equal this one exactly, and direction and IncludeSubtypes
            // are ignored, though a real server follows subtypes.
            var referenceType = ObjectsFolder.Equals(description.NodeId) ? ReferenceTypeIds.Organizes : ReferenceTypeIds.Aggregates;
            if (!referenceType.Equals(description.ReferenceTypeId))
                return result;
            lock (nodes)
                result.References.AddRange(nodes.Values
                    .Where(n => description.NodeId.Equals(n.Parent) && (description.NodeClassMask == 0 || (description.NodeClassMask & (uint)n.NodeClass) != 0))
                    .Select(n => new ReferenceDescription { ReferenceTypeId = referenceType, NodeId = n.Id, DisplayName = n.Id.ToString(), NodeClass = n.NodeClass }));
            return result;
        }

        public void Dispose()
        {
            lock (running)
                if (Find(EndpointUrl) == this) running.Remove(EndpointUrl);
        }
    }
}
