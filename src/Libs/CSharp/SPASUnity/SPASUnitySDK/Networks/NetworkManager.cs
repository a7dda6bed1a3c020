namespace SPASUnity.Networks
{
    using SPASProtocol;
    using SPASProtocol.Utility;
    using PelbeLor.Library;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class NetworkManager : TMonoSingleton<NetworkManager>
    {
        private List<NetworkJobCreateDelegate> m_requestQueue;
        private List<INetworkJob> m_postedQueue;
        private List<INetworkJob> m_responseQueue;
        private SessionAuthInfo m_sessionInfo;
        private ServiceAuthInfo m_serviceAuth;
        private TrackingInfo m_tracking;
        private DateTime m_networkSyncUtcTime;
        private DateTime m_networkSyncLocalTime;

        public NetworkManager()
        {
        }

        private bool canPost()
        {
            return (!this.isWaitResponse() && !this.isWaitProcess());
        }

        private RequestPacket createRequest(MessagePacket messagePacket, bool needAuth = false)
        {
            RequestPacket packet = new RequestPacket();
            if (needAuth)
            {
                this.m_sessionInfo.RequestNum++;
                packet.AuthInfo = new AuthenticationInfo { 
                    AuthType = AuthenticaionType.AuthWithSession,
                    Payload = this.m_sessionInfo.Encode()
                };
            }
            packet.RequestMessage = messagePacket;
            packet.ServiceAuthInfo = this.m_serviceAuth;
            packet.TrackingInfo = this.m_tracking;
            return packet;
        }

        private RequestPacket createRequest<T>(T requestMessage, bool needAuth = false) where T: IEncodable, IMessage
        {
            return this.createRequest(MessagePacket.PackMessage<T>(requestMessage), needAuth);
        }

        public override void Destroy()
        {
        }

        public bool InProcessing()
        {
            return ((this.isWaitResponse() || this.isWaitProcess()) || this.isWaitSend());
        }

        private bool isWaitProcess()
        {
            return (0 < this.m_responseQueue.Count);
        }

        private bool isWaitResponse()
        {
            return (0 < this.m_postedQueue.Count);
        }

        private bool isWaitSend()
        {
            return (0 < this.m_requestQueue.Count);
        }

        public override void Initialize()
        {
            this.m_requestQueue = new List<NetworkJobCreateDelegate>();
            this.m_postedQueue = new List<INetworkJob>();
            this.m_responseQueue = new List<INetworkJob>();
            ProtobufUtility.SetSerializer(new PrecompiledSerializer());
        }

        private void onRequestMessageReceiveSuccessed<U>(ResultPacket result, Action<U> OnSuccessed, Action<RequestErrorType> OnFailed) where U: class, IMessage, new()
        {
            this.m_networkSyncUtcTime = result.ServerTime;
            this.m_networkSyncLocalTime = DateTime.UtcNow;
            if (result.IsSuccess)
            {
                OnSuccessed(ProtobufUtility.Deserialize<U>(result.ResultMessage.Payload));
            }
            else
            {
                OnFailed(result.ErrorType);
            }
        }

        private void processFromQueue()
        {
            if (0 >= this.m_responseQueue.Count)
            {
                return;
            }
            INetworkJob job = this.m_responseQueue[0];
            this.m_responseQueue.RemoveAt(0);
            job.Process();
        }

        public void RequestMessage<T, U>(T requestMessage, Action<U> OnSuccessed, Action<RequestErrorType> OnFailed, bool needAuth = true, float timeOut = 10f, bool isForce = false) where T: IEncodable, IMessage where U: class, IMessage, new()
        {
            Action<ResultPacket> action = delegate (ResultPacket requestResult) {
                this.onRequestMessageReceiveSuccessed<U>(requestResult, OnSuccessed, OnFailed);
            };
            Action<string> action2 = delegate (string error) {
                OnFailed(RequestErrorType.UnknownError);
            };
            this.sendPacket<T>(NetworkConfig.RequestUrl, requestMessage, action, action2, needAuth, timeOut, isForce);
        }

        private void send(INetworkJob job)
        {
            base.StartCoroutine(this.sendRoutine(job));
        }

        private void sendFromQueue()
        {
            if (0 >= this.m_requestQueue.Count)
            {
                return;
            }
            NetworkJobCreateDelegate request = this.m_requestQueue[0];
            this.m_requestQueue.RemoveAt(0);
            this.send(request());
        }

        private void sendPacket<T>(string url, T requestMessage, Action<ResultPacket> OnSuccessed, Action<string> OnFailed, bool needAuth = true, float timeOut = 10f, bool isForce = false) where T: IEncodable, IMessage
        {
            NetworkJobCreateDelegate request = delegate {
                return new WWWPostJob<RequestPacket, ResultPacket>(url, this.createRequest<T>(requestMessage, needAuth), OnSuccessed, OnFailed, false, timeOut);
            };
            if (!this.isWaitSend() && this.canPost())
            {
                this.send(request());
            }
            else if (isForce)
            {
                this.m_requestQueue.Insert(0, request);
            }
            else
            {
                this.m_requestQueue.Add(request);
            }
        }

        private IEnumerator sendRoutine(INetworkJob job)
        {
            this.m_postedQueue.Add(job);
            yield return base.StartCoroutine(job.DoJob());
            this.m_postedQueue.Remove(job);
            this.m_responseQueue.Add(job);
        }

        public void SetService(ServiceAuthInfo serviceAuth)
        {
            this.m_serviceAuth = serviceAuth;
        }

        public void SetSession(SessionAuthInfo session)
        {
            this.m_sessionInfo = session;
        }

        public void SetTracking(TrackingInfo tracking)
        {
            this.m_tracking = tracking;
        }

        private void Update()
        {
            if (this.isWaitSend() && this.canPost())
            {
                this.sendFromQueue();
            }
            else if (this.isWaitProcess())
            {
                this.processFromQueue();
            }
        }

        public DateTime NetworkSyncUtcTime
        {
            get
            {
                return this.m_networkSyncUtcTime;
            }
        }

        public DateTime NetworkSyncLocalTime
        {
            get
            {
                return this.m_networkSyncLocalTime;
            }
        }

        public delegate INetworkJob NetworkJobCreateDelegate();
    }
}
