/*
 * In endless mode, turns each score update into a floating message showing the kill points and any
 * combo bonus. After showing, the message waits one second, leaves the active stack, moves toward
 * moveMsgsTarget and hides. Only then is the full delta added to the ScoreIndicator. The class
 * customizes HUDInfo with its own prefab, a 75-unit row height and a pool twice maxMsgs. Awake
 * destroys the object outside endless missions; otherwise it subscribes and seeds the indicator
 * with the current score.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.EndlessMode;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HUDEndlessModeMsgs : HUDInfo<EndlessModeHudMsg>,
        MessageScoreUpdated.ISubscriber
    {
        public Transform moveMsgsTarget;
        public ScoreIndicator score;

        #region MessageScoreUpdated.ISubscriber

        public void OnScoreUpdated(long newScore, long delta)
        {
            Model.EndlessFloorScoringRef floorScoring;
            Game.Server.EndlessModeConsts endlessConsts = Env.play.rules.GetEndlessModeRules().consts;
            int floor = GameplayController.EndlessModeController.Floor;

            // A floor with no scoring entry produces no message, and this delta is then never
            // added to the indicator.
            if (!endlessConsts.scoringCache.TryGetValue(floor, out floorScoring))
            {
                return;
            }

            int combo = GameplayController.EndlessModeController.Combo;
            int comboBonus = combo <= 0 ? 0 : floorScoring.GetComboBonus(combo);

            // The delta includes the combo bonus, so the kill part is what remains. For example, a
            // delta of 1200 with a bonus of 200 shows "1000" and "+200".
            int killScore = (int) delta - comboBonus;

            Dictionary<string, object> additionalData = new Dictionary<string, object>();
            // When there is no bonus, null is stored, and InitMsg passes it on as the bonus text.
            additionalData.Add("bonus", comboBonus <= 0 ? null : string.Format("+{0:n0}", comboBonus));

            // HUDInfo invokes onShowComplete from OnHideMsgComplete, so the indicator changes only
            // after the message has finished hiding.
            Action onShowComplete = () => score.ChangeScoreBy(delta);

            AddMessage(new Message()
            {
                msg = killScore.ToString(),
                moveTo = moveMsgsTarget,
                additionalData = additionalData,
                onShowComplete = onShowComplete,
            });
        }

        #endregion

        protected override string msgPrefabPath
        {
            get { return "GUI/HUD/Prefabs/EndlessModeHudMessage"; }
        }

        protected override float messageHeight
        {
            get { return 75; }
        }

        protected override int poolSize
        {
            // Released messages leave the active list before their move and hide finish. The extra
            // instances let new messages appear while those are still animating.
            get { return maxMsgs*2; }
        }

        protected override void OnShowMsgComplete(Message msg)
        {
            // Releasing before the move means later messages stop counting this one for stacking
            // and for the maxMsgs limit while it travels.
            Action<GameAction> onWaitComplete = (a) =>
            {
                ReleaseMessage(msg);
                ((HUDKillInfoMessage) msg.hud).Move(msg.moveTo, null);
                msg.hud.Hide(() => OnHideMsgComplete(msg));
            };

            // The GameAction argument is not used by the lambda, so null is passed.
            msg.hud.Wait(1f, () => onWaitComplete(null));
        }

        protected override void InitMsg(EndlessModeHudMsg hud, Message msg)
        {
            object bonus;
            msg.additionalData.TryGetValue("bonus", out bonus);
            hud.Init(msg.msg, (string) bonus);
        }

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();

            if (!PrototypeGame.Mission.IsEndless)
            {
                Destroy(gameObject);
                return;
            }

            GameMessenger.Get<MessageScoreUpdated>().Subscribe(this);
            score.SetScore(GameplayController.EndlessModeController.Score);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            GameMessenger.UnsubscribeFromAll(this);
        }

        #endregion
    }
}
