/*
 * Holds static storage shared across the partial class EntityValuesSetterData. A private two-level
 * table maps a Type, then a string, to a ValueSetter. Alongside it sit public static fields, each
 * declared as an AttributeValueReader.ListWrapper over a different element type. The element types
 * include model reference types, nested settings types, InternedString and the primitives string,
 * int and float.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public static partial class EntityValuesSetterData
	{
		/// <summary>
		/// A setter is reached only when both the Type key and then the string key are found. As a
		/// static reference field with no initializer, it stays null until something assigns it.
		/// Being private, it is reachable only from members of this partial class.
		/// </summary>
		private static Dictionary<Type, Dictionary<string, Zenmetor.ContractKiller3.Model.EntityValuesSetter.ValueSetter>> _setters;
		/// <summary>
		/// Each listwrapperDummy field names one closed ListWrapper type. The numeric suffix runs
		/// from 0 through 28, with no element type repeated.
		/// </summary>
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.AIBossPVPRef.BossLevelSettings> listwrapperDummy0;
		/// <summary>
		/// InternedString and plain string (field 3) are listed separately, so each gets its own
		/// ListWrapper type.
		/// </summary>
		public static AttributeValueReader.ListWrapper<Zenmetor.StringInterning.InternedString> listwrapperDummy1;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.RoomWaveSetRef> listwrapperDummy2;
		public static AttributeValueReader.ListWrapper<string> listwrapperDummy3;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.CurrencyConversionRatio> listwrapperDummy4;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.ClanWarFieldCellRef> listwrapperDummy5;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.ClanWarSeasonRewardRef> listwrapperDummy6;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.ClanWarSeasonRef.TimeSlot> listwrapperDummy7;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.CurrencyAmount> listwrapperDummy8;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.StoreItemRef> listwrapperDummy9;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.CraftRecipeRef.Ingredient> listwrapperDummy10;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.RedirectType> listwrapperDummy11;
		/// <summary>
		/// int and float (field 16) are value types, so these instantiations are closed over value
		/// types rather than reference types.
		/// </summary>
		public static AttributeValueReader.ListWrapper<int> listwrapperDummy12;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.ScoreRewardRef> listwrapperDummy13;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.ComboRef> listwrapperDummy14;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.TicketRef> listwrapperDummy15;
		public static AttributeValueReader.ListWrapper<float> listwrapperDummy16;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.GameplayEffectRef> listwrapperDummy17;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.MissionRef> listwrapperDummy18;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.PVPEventRewardRef> listwrapperDummy19;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.PlayerBodySkinRef.CutsceneSettings> listwrapperDummy20;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.RobotEvolveRef> listwrapperDummy21;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.ConversionRef.Point> listwrapperDummy22;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.MysteryBoxRef.MysteryBoxItem> listwrapperDummy23;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.SubscriptionBenefitRef> listwrapperDummy24;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.UpgradeRef.AdditionalUpgradeParameter> listwrapperDummy25;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.VIPEventRewardRef> listwrapperDummy26;
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.WeaponUpgradeRef> listwrapperDummy27;
		/// <summary>
		/// WeaponUpgradeEntityRef is a separate element type from WeaponUpgradeRef in the field
		/// above, so the two ListWrapper types are distinct.
		/// </summary>
		public static AttributeValueReader.ListWrapper<Zenmetor.ContractKiller3.Model.WeaponUpgradeEntityRef> listwrapperDummy28;
	}
}
