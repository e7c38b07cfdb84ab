/*
 * Tutorial steps that teach moving between cover points: each shows and focuses one cover button,
 * waits for the player's node change through GameMessenger subscriptions made in OnStart and
 * removed in OnCleanup, and completes once a move has finished. TutorialStep_ChangeCover holds the
 * button, arrow pivot and message key; its two subclasses hide the rest of the HUD first and
 * report analytics on finish, while TutorialStep_ChangeCoverForward03 waits for a move that ends
 * on a node whose type is not Other.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_ChangeCover : TutorialStep, Message.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber, MessagePlayerNodeChangeStarted.ISubscriber
	{
		private readonly TutorialElements.ItemType _itemType;
		private readonly string _message;
		private readonly UIWidget.Pivot _arrowPivot;
		private bool _nodeChanged;

		public TutorialStep_ChangeCover(TutorialElements.ItemType itemType, UIWidget.Pivot arrowPivot, string message)
		{
			_itemType = itemType;
			_arrowPivot = arrowPivot;
			_message = message;
		}

		protected override string Text()
		{
			return _message;
		}

		protected override void OnStart()
		{
			ShowAndUnlock(_itemType);
			hud.Focus.FocusOn(_itemType);
			hud.Arrow.PointAt(hud.Elements.GetFirst(_itemType), _arrowPivot);
			hud.Message.Show(LocalizedText);
			
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			hud.Focus.ClearFocus();
		}
		
		protected override void OnCleanup()
		{
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _nodeChanged;
		}
		
		public void OnPlayerNodeChangeStarted(PlayerNode node)
		{
			// The hint and arrow go away as soon as a move begins; completion still waits for the
			// finished message.
			hud.Message.Hide();
			hud.Arrow.Hide();
		}
		
		public void OnPlayerNodeChangeFinished(PlayerNode node)
		{
			_nodeChanged = true;
		}
	}
	
	public class TutorialStep_ChangeCoverRight02 : TutorialStep_ChangeCover
	{
		public TutorialStep_ChangeCoverRight02()
			: base(TutorialElements.ItemType.ChangeCoverRight, UIWidget.Pivot.BottomLeft, "LID_TM_M05_COVER_01")
		{
		}

		protected override void OnStart()
		{
			// HideAll runs before base.OnStart so the cover button is shown and unlocked again on
			// top of a hidden, locked HUD.
			HideAll();
			base.OnStart();
		}
		
		protected override void OnFinish()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T2_CHANGE_COVER);
			base.OnFinish();
		}
	}
	
	public class TutorialStep_ChangeCoverForward02 : TutorialStep_ChangeCover
	{
		public TutorialStep_ChangeCoverForward02()
			: base(TutorialElements.ItemType.ChangeCoverForward, UIWidget.Pivot.BottomRight, "LID_TM_M05_COVER_02")
		{
		}

		protected override void OnStart()
		{
			HideAll();
			
			// A fire input of false is sent before the step starts, so firing is switched off
			// while the move is taught.
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
			base.OnStart();
		}
		
		protected override void OnFinish()
		{
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.T2_MOVE_FORWARD);
			
			// The message is hidden here because the shared OnFinish only clears the focus.
			hud.Message.Hide();

			base.OnFinish();
		}
	}

	public class TutorialStep_ChangeCoverForward03 : TutorialStep, Message.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber
	{
		private readonly TutorialElements.ItemType _itemType;
		private bool _nodeChanged;

		public TutorialStep_ChangeCoverForward03()
		{
			_itemType = TutorialElements.ItemType.ChangeCoverForward;
		}

		/// <summary>
		/// No arrow or message is shown in this step; only the focus marks the button.
		/// </summary>
		protected override void OnStart()
		{
			ShowAndUnlock(_itemType);
			hud.Focus.FocusOn(_itemType);

			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			hud.Focus.ClearFocus();
		}

		protected override void OnCleanup()
		{
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _nodeChanged;
		}

		public void OnPlayerNodeChangeFinished(PlayerNode node)
		{
			// Focus is reapplied after every move, intermediate ones included; for start, then an
			// Other node, then a cover node, the first callback leaves the flag false and the
			// second sets it.
			hud.Focus.FocusOn(_itemType);
			
			// sometimes when player moves it consists of 2 jumps:
			// from start node to some intermediate other node and
			// then to final node
			// this condition allows to catch the final solid node
			if( node.Type != PlayerNode.NodeType.Other )
				_nodeChanged = true;
		}
	}
}
