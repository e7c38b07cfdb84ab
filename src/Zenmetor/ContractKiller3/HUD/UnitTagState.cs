/*
 * Shows a unit's state on its plate: a name or name-with-level description, optional health and
 * shield bars, and an attention icon. The icon subscribes once in InitialSetup, which the plate
 * calls when it registers its parts, and it is reset with the part. Init builds the text from the
 * plate's current host and binds the optional elements to that host.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.HUD
{
	[RequireComponent(typeof(HUDElementVisibility))]
	public class UnitTagState : UnitPlatePart
	{
		public HUDElementVisibility hudElementVisibility;
		public UnitPlate.PlateType state;
		public bool canShowUnitLevel = false;
		public UIPositionsSwitcher positionSwitcher;
		public UnitHealthInfo unitHealthInfo;
		public UnitShieldInfo unitShieldInfo;
		public LabelLocalization descriptionLabel;
		public EnemyAttentionIcon attentionIcon;

		public override void InitialSetup()
		{
			base.InitialSetup();

			if (attentionIcon != null)
			{
				attentionIcon.Subscribe();
			}
		}

		public override void Init()
		{
			base.Init();

			IActorWithName actorWithName = plate.Host as IActorWithName;
			// The host is expected to implement IActorWithName; the name is looked up through its
			// localization id.
			string nameString = Strings.GetString(actorWithName.NameLid);

			if (canShowUnitLevel && (plate.Host is IActorWithLevel))
			{
				IActorWithLevel actorWithLevel = plate.Host as IActorWithLevel;
				int level = actorWithLevel.Level;
				// Level is clamped to at least 1, so a host reporting 0 or -2 is described as
				// level 1.
				if (level <= 0)
				{
					level = 1;
				}
				// Passes the host itself, so a host that has a level but is not a Unit still
				// reaches the bars.
				InitPartsElements(plate.Host, Zenmetor.Localization.Strings.GetStringFormat("LID_UNIT_DESCRIPTION", nameString, level));
			}
			else
			{
				InitPartsElements(plate.Host, nameString);
			}
		}

		protected override void OnShow()
		{
			base.OnShow();
			hudElementVisibility.SetVisibility(true);
			if (unitHealthInfo != null)
			{
				// Bar values are read again each time the part is shown, not only at Init.
				unitHealthInfo.UpdateValue();
			}
			if (unitShieldInfo != null)
			{
				unitShieldInfo.UpdateValue();
			}
		}

		public override void Hide()
		{
			base.Hide();
			hudElementVisibility.SetVisibility(false);

		}

		public override void Reset()
		{
			base.Reset();

			if (attentionIcon != null)
			{
				attentionIcon.Reset();
			}
		}

		private void InitPartsElements(Actor.DestructibleActor actor, string description)
		{
			if (unitHealthInfo != null)
			{
				unitHealthInfo.Init(actor);
			}
			if (unitShieldInfo != null)
			{
				unitShieldInfo.Init(actor, positionSwitcher);
			}
			if (descriptionLabel != null)
			{
				descriptionLabel.nonLocalizedText = description;
			}

			if (attentionIcon != null)
			{
				attentionIcon.Init(actor);
			}
		}
	}
}
