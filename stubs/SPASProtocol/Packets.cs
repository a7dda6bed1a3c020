// Stand-in for the SPAS protocol library's packets (SPASProtocol; the maker's library is not available here).
// Shared by the game's SDK (NetworkManager, WWWPostJob) and the game server stand-in; encoded with protobuf-net.
using System;
using ProtoBuf;
using SPASProtocol.Utility;

namespace SPASProtocol
{
    /// <summary>A value that encodes itself to protobuf bytes.</summary>
    public interface IEncodable
    {
        byte[] Encode();
    }

    /// <summary>A request or reply message carried inside a MessagePacket.</summary>
    public interface IMessage
    {
    }

    /// <summary>A packet as the transport sends it.</summary>
    public interface IPacket
    {
    }

    /// <summary>A packet that the client posts to the server.</summary>
    public interface IClientToServerPacket : IPacket
    {
    }

    /// <summary>Base of every request and reply message: encodes by its runtime type.</summary>
    public abstract class ProtocolMessage : IEncodable, IMessage
    {
        public byte[] Encode()
        {
            return ProtobufUtility.Serialize(this);
        }
    }

    public enum AuthenticaionType
    {
        AuthWithSession = 0,
    }

    [ProtoContract]
    public class AuthenticationInfo
    {
        [ProtoMember(1)] public AuthenticaionType AuthType;
        [ProtoMember(2)] public byte[] Payload;
    }

    /// <summary>The session a login gives; every authenticated request carries it with a rising number.</summary>
    [ProtoContract]
    public class SessionAuthInfo : IEncodable
    {
        [ProtoMember(1)] public string UserID = string.Empty;
        [ProtoMember(2)] public string SessionKey = string.Empty;
        [ProtoMember(3)] public long RequestNum;

        public byte[] Encode()
        {
            return ProtobufUtility.Serialize(this);
        }
    }

    [ProtoContract]
    public class ServiceAuthInfo
    {
        [ProtoMember(1)] public string ServiceID;
        [ProtoMember(2)] public string ServiceSecret;
    }

    [ProtoContract]
    public class TrackingInfo
    {
        [ProtoMember(1)] public string DeviceID;
        [ProtoMember(2)] public MarketType MarketType;
        [ProtoMember(3)] public DevicePlatformType DevicePlatformType;
        [ProtoMember(4)] public string Country;
        [ProtoMember(5)] public string ClientVersion;
    }

    /// <summary>A message with the name of its type, so that the other side can decode it.</summary>
    [ProtoContract]
    public class MessagePacket
    {
        [ProtoMember(1)] public string MessageType;
        [ProtoMember(2)] public byte[] Payload;

        public static MessagePacket PackMessage<T>(T message) where T : IEncodable, IMessage
        {
            return new MessagePacket { MessageType = message.GetType().Name, Payload = message.Encode() };
        }
    }

    [ProtoContract]
    public class RequestPacket : IEncodable, IClientToServerPacket
    {
        [ProtoMember(1)] public AuthenticationInfo AuthInfo;
        [ProtoMember(2)] public MessagePacket RequestMessage;
        [ProtoMember(3)] public ServiceAuthInfo ServiceAuthInfo;
        [ProtoMember(4)] public TrackingInfo TrackingInfo;

        public byte[] Encode()
        {
            return ProtobufUtility.Serialize(this);
        }
    }

    [ProtoContract, CompatibilityLevel(CompatibilityLevel.Level300)]
    public class ResultPacket : IEncodable, IPacket
    {
        [ProtoMember(1)] public DateTime ServerTime;
        [ProtoMember(2)] public bool IsSuccess;
        [ProtoMember(3)] public RequestErrorType ErrorType;
        [ProtoMember(4)] public MessagePacket ResultMessage;

        public byte[] Encode()
        {
            return ProtobufUtility.Serialize(this);
        }
    }
}
