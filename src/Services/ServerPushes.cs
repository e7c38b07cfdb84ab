/*
 * Receives custom game-server notifications through Telbeto and decodes each payload as a
 * ServerPushPacket. It drops pushes whose id was seen recently, and pushes sent by the local
 * player unless their subject is listed as important. Accepted pushes are handled at once when the
 * game has started, a screen manager exists and no gameplay runs. Otherwise they wait in a queue
 * that Update drains once those conditions hold. Handling raises pushProcessed and routes
 * Challenge_Push packets to Env.play.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Services;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Services
{
    public class ServerPushes : Service
    {
        /// <summary>
        /// pushProcessed fires when a packet is handled and pushReceived when it is accepted. A
        /// queued packet therefore raises pushReceived first, while an immediate one raises
        /// pushProcessed first.
        /// </summary>
        public Action<ServerPushPacket> pushProcessed;
        public Action<ServerPushPacket> pushReceived;

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() : base() { SetLoggerName("GlobalLogger.ServerPushes"); }
        }

        /// <summary>
        /// Holds accepted pushes that arrived while CanProcessPush was false. Reset and ShutDown
        /// clear it but keep the remembered ids.
        /// </summary>
        private Queue<ServerPushPacket> _pushes = new Queue<ServerPushPacket>();
        private List<string> _lastPushesIds = new List<string>();
        private int _maxPushesToRemember = 50;

        private List<string> _importantPushes = new List<string>()
        {
            "ClanBase_activeSlotsChanged_Push",
            "ClanBase_schedulingSlots_Push"
        };

        public ServerPushes() : base() { }

        public override void StartUp()
        {
            base.StartUp();
            _pushes = new Queue<ServerPushPacket>();
            _maxPushesToRemember = RefUtils.GetIntOrDefault(Env.play.reference, "max_count_of_pushes_to_remember", 200);
            Telbeto.Instance.AddCustomGameServerCallback(OnCustomGameServerNotification);
        }

        public override void ShutDown()
        {
            base.ShutDown();
            Reset();
        }

        public override void Update()
        {
            base.Update();
            // The state is checked once, then the whole queue is drained in arrival order.
            if (_pushes.Count > 0 && CanProcessPush())
            {
                while(_pushes.Count > 0)
                {
                    ServerPushPacket packet = _pushes.Dequeue();
                    ProcessPushNotification(packet);
                }
            }
        }

        void OnCustomGameServerNotification(CustomGameServerNotification notification)
        {
            string notificationDataString = (string)notification.payload;
            ServerPushPacket pushPacket = JSONCodec.Decode<ServerPushPacket>(notificationDataString, "Zenmetor.ContractKiller3.Game.Server.");
            if (pushPacket != null)
            {
                if (!IsValidPush(pushPacket))
                {
                    return;
                }

                // Every backslash is stripped from the body before either handling path sees it.
                pushPacket.body = pushPacket.body.Replace("\\", string.Empty);
                if (CanProcessPush())
                {
                    ProcessPushNotification(pushPacket);
                }
                else
                {
                    _pushes.Enqueue(pushPacket);
                }

                LangUtils.InvokeEvent(pushReceived, pushPacket);
            }
        }

        public void Reset()
        {
            _pushes.Clear();
        }

        private bool IsValidPush(ServerPushPacket pushPacket)
        {
            if (pushPacket.fromPlayerInfo.playerId == Telbeto.Instance.playerInfo.playerId && !_importantPushes.Contains(pushPacket.subject))
            {
                return false;
            }

            // Ids are recorded only after the sender check passes. The list holds at most the
            // configured count, 200 unless the reference sets another value, and the oldest id is
            // evicted first.
            if (_lastPushesIds.Contains(pushPacket.id))
            {
                return false;
            }

            if (_lastPushesIds.Count >= _maxPushesToRemember)
            {
                _lastPushesIds.RemoveAt(0);
            }
            _lastPushesIds.Add(pushPacket.id);
            return true;
        }

        private void ProcessPushNotification(ServerPushPacket pushPacket)
        {
            LangUtils.InvokeEvent(pushProcessed, pushPacket);

            switch(pushPacket.subject)
            {
                case "Challenge_Push":
                    Env.play.ProcessChallengePush(pushPacket);
                    break;
            }
        }

        private bool CanProcessPush()
        {
            return ScreensManager.Exists() && Env.flags.Has(EnvFlags.GameStarted) && !GameplayController.Present 
                                                   && !Env.flags.Has(EnvFlags.GameplayRunning);
        }
    }
}
