/*
 * Shows the player's energy state in a modal dialog: a restore countdown, a button to jump to the
 * PVP screen, and one of two icon and slot layouts. Create loads the prefab and runs Init. Start
 * subscribes to energy-change and restore-time messages, then applies the current values at once
 * so the view is filled without waiting for a message. OnEnable picks the layout from the
 * max-energy bonus flag, and OnDestroy unsubscribes the dialog from all messages.
 */
using System;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	public class EnergyDialog : ModalDialogContent,
                                Message.ISubscriber, 
                                MessageEnergyChanged.ISubscriber, 
                                MessageEnergyRestoreTimeRemaining.ISubscriber
	{
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/EnergyDialog";

        public GameObject TimerGroup;
        public UITimerLabel Timer;
        public GameObject GoToPVPButton;
        public GameObject Icon6;
        public GameObject Icons3;
        public GameObject Slots6;
        public GameObject Slots3;

        public static EnergyDialog Create()
        {
            var instance = ModalDialog.CreateFrom(RESOURCE_PATH) as EnergyDialog;
            instance.Init();
            return instance;
        }

        public void OnGoToPvpClicked()
        {
            // The dialog is destroyed first, then the screens manager switches to the PVP landing
            // screen.
            this.Destroy();

            var mgr = Utils.FindObjectOfType<ScreensManager>();
            mgr.SwitchTo<Zenmetor.ContractKiller3.PVPLandingScreen>();
        }

        public void OnOKClicked()
        {
            this.Destroy();
        }

        public void OnEnergyChanged(int amount)
        {
            // The timer shows only while energy is below the cap. For example, 3 of 5 shows it and
            // 5 of 5 hides it. The PVP button needs at least one energy.
            TimerGroup.SetActive(amount < Env.play.rules.GetMaxEnergy());
            GoToPVPButton.SetActive(amount > 0);
        }

        public void OnEnergyRestoreTimeRemaining(int time)
        {
            // Negative times are ignored, so the label keeps its last value.
            if (time >= 0)
            {
                Timer.UpdateTimer(time);
            }
        }
        
        void Start()
        {
            GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
            GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Subscribe(this);
            // Pushes the current energy and remaining restore seconds once, through the same
            // handlers the messages use.
            OnEnergyChanged(Env.play.rules.GetEnergy());
            OnEnergyRestoreTimeRemaining(Env.energy.SecondsBeforeRestoring);
        }
		
		void OnDestroy()
		{
            GameMessenger.UnsubscribeFromAll(this);
		}

        void OnEnable()
        {
            // With the bonus, the six-icon and six-slot objects show and the three-icon ones hide.
            // Without it, the reverse.
            var maxEnergyBonus = Env.play.rules.IsMaxEnergyBonus();
            Icon6.SetActive(maxEnergyBonus);
            Icons3.SetActive(!maxEnergyBonus);
            Slots6.SetActive(maxEnergyBonus);
            Slots3.SetActive(!maxEnergyBonus);
        }
    }
}
