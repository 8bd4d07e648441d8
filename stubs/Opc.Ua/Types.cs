// Stand-in for the OPC UA stack (Opc.Ua): only the members that SCADA calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua
{
    public enum MessageSecurityMode
    {
        Invalid = 0,
        None = 1,
        Sign = 2,
        SignAndEncrypt = 3
    }

    public struct StatusCode
    {
        public uint Code;
        public StatusCode(uint code) { Code = code; }
        public static implicit operator StatusCode(uint code) => new StatusCode(code);
        public static bool IsBad(StatusCode code) => (code.Code & 0x80000000) != 0;
        public static bool IsGood(StatusCode code) => (code.Code & 0xC0000000) == 0;
        /// <summary>
        /// ToString gives hex here, where the real StatusCode gives the code's symbolic name.
        /// </summary>
        public override string ToString() => $"0x{Code:X8}";
    }

    public static class StatusCodes
    {
        public const uint Good = 0;
        public const uint BadUnexpectedError = 0x80010000;
        public const uint BadIdentityTokenRejected = 0x80210000;
        public const uint BadSessionClosed = 0x80260000;
        public const uint BadNodeIdUnknown = 0x80340000;
        public const uint BadAttributeIdInvalid = 0x80350000;
        public const uint BadNotConnected = 0x808A0000;
    }

    public class ServiceResultException : Exception
    {
        public StatusCode StatusCode { get; }
        public ServiceResultException(uint code, string message) : base(message) { StatusCode = code; }
    }

    /// <summary>Node id as its text form ("ns=2;s=Tag1", "i=85"); two ids are equal when their text is.</summary>
    public class NodeId
    {
        private readonly string text;
        public NodeId(string text) { this.text = text; }
        public NodeId(uint value) { text = "i=" + value; }
        public override bool Equals(object obj) => obj is NodeId other && other.text == text;
        public override int GetHashCode() => text?.GetHashCode() ?? 0;
        public override string ToString() => text;
    }

    public static class ObjectIds
    {
        public static readonly NodeId ObjectsFolder = new NodeId(85u);
    }

    public static class ReferenceTypeIds
    {
        public static readonly NodeId Organizes = new NodeId(35u);
        public static readonly NodeId Aggregates = new NodeId(44u);
    }

    [Flags]
    public enum NodeClass
    {
        Unspecified = 0, Object = 1, Variable = 2, Method = 4, ObjectType = 8,
        VariableType = 16, ReferenceType = 32, DataType = 64, View = 128
    }

    public enum BrowseDirection { Forward = 0, Inverse = 1, Both = 2 }

    public enum BrowseResultMask : uint { None = 0, All = 63 }

    public enum TimestampsToReturn { Source = 0, Server = 1, Both = 2, Neither = 3 }

    public static class Attributes
    {
        public const uint NodeClass = 2;
        public const uint DisplayName = 4;
        public const uint Description = 5;
        public const uint Value = 13;
        public const uint AccessLevel = 17;
    }

    /// <summary>
    /// The real enum also has IssuedToken; only three kinds exist here.
    /// </summary>
    public enum UserTokenType { Anonymous = 0, UserName = 1, Certificate = 2 }

    public class AnonymousIdentityToken { }

    public class UserIdentity
    {
        public UserTokenType TokenType { get; }
        public string DisplayName { get; }
        internal string Password { get; }
        internal X509Certificate2 Certificate { get; }
        public UserIdentity(AnonymousIdentityToken token) { TokenType = UserTokenType.Anonymous; DisplayName = "Anonymous"; }
        public UserIdentity(string username, string password) { TokenType = UserTokenType.UserName; DisplayName = username; Password = password; }
        public UserIdentity(X509Certificate2 certificate) { TokenType = UserTokenType.Certificate; DisplayName = certificate?.Subject; Certificate = certificate; }
    }

    /// <summary>
    /// The real DataValue also carries source and server timestamps; this one holds only the value
    /// and status, so no times come back.
    /// </summary>
    public class DataValue
    {
        public object Value { get; set; }
        public StatusCode StatusCode { get; set; }
    }

    public class ReadValueId
    {
        public NodeId NodeId { get; set; }
        public uint AttributeId { get; set; }
    }

    public class BrowseDescription
    {
        public NodeId NodeId { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IncludeSubtypes { get; set; }
        public uint NodeClassMask { get; set; }
        public uint ResultMask { get; set; }
    }

    public class ReferenceDescription
    {
        public NodeId ReferenceTypeId { get; set; }
        public NodeId NodeId { get; set; }
        /// <summary>
        /// A plain string here, where the real DisplayName is a localized text.
        /// </summary>
        public string DisplayName { get; set; }
        public NodeClass NodeClass { get; set; }
    }

    /// <summary>
    /// There is no ContinuationPoint here, unlike the real BrowseResult, so a browse can never be
    /// continued.
    /// </summary>
    public class BrowseResult
    {
        public StatusCode StatusCode { get; set; }
        public ReferenceDescriptionCollection References { get; set; } = new ReferenceDescriptionCollection();
    }

    public class DiagnosticInfo { }
    public class RequestHeader { }
    public class ViewDescription { }

    public class DataValueCollection : List<DataValue> { }
    public class ReadValueIdCollection : List<ReadValueId> { }
    public class BrowseDescriptionCollection : List<BrowseDescription> { }
    public class ReferenceDescriptionCollection : List<ReferenceDescription> { }
    public class BrowseResultCollection : List<BrowseResult> { }
    public class DiagnosticInfoCollection : List<DiagnosticInfo> { }

    public class TransportQuotas
    {
        public int OperationTimeout { get; set; } = 120000;
    }

    public class ApplicationConfiguration
    {
        public TransportQuotas TransportQuotas { get; set; } = new TransportQuotas();
    }

    public class EndpointDescription
    {
        public string EndpointUrl { get; set; }
        public MessageSecurityMode SecurityMode { get; set; }
    }
}
