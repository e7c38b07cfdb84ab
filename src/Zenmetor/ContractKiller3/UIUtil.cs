using System;
using System.Reflection;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Helpers of the menus: number and time texts, colours, button states, input validators and
	/// the clan join type toggles.
	/// </summary>
	public static class UIUtil
	{
		private const int NameMaxLength = 16;
		private const int BragMessageMaxLength = 60;

		public static Color ColorRGBA255(int r, int g, int b, int a)
		{
			return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		/// <summary>
		/// Below ten thousand the number is written in full; above, with K, M or B and at most one
		/// decimal (12345 gives "12.3K").
		/// </summary>
		public static string ToShortString(this long value)
		{
			long abs = Math.Abs(value);
			if (abs < 10000L)
			{
				return value.ToString();
			}
			if (abs < 1000000L)
			{
				return Shorten(value / 1000.0, "K");
			}
			if (abs < 1000000000L)
			{
				return Shorten(value / 1000000.0, "M");
			}
			return Shorten(value / 1000000000.0, "B");
		}

		public static string ToShortString(this float value)
		{
			return ToShortString((long)Math.Round(value));
		}

		public static string ToShortString(this double value)
		{
			return ToShortString((long)Math.Round(value));
		}

		private static string Shorten(double value, string suffix)
		{
			return (Math.Truncate(value * 10.0) / 10.0).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + suffix;
		}

		/// <summary>
		/// The short text with a sign when asked (a plus for a positive value), one decimal when
		/// fractional, and a percent sign when percent.
		/// </summary>
		public static string ToShortStringEx(double value, bool showSign = true, bool fractional = false, bool percent = false)
		{
			string text = fractional && Math.Abs(value) < 10000
				? value.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture)
				: ToShortString((float)value);
			if (showSign && value > 0)
			{
				text = "+" + text;
			}
			return percent ? text + "%" : text;
		}

		public static string ToShortStringOrUncommonZero(long value, string zeroText)
		{
			return value == 0 ? zeroText : ToShortString(value);
		}

		public static string SanitizePlus(string text)
		{
			return string.IsNullOrEmpty(text) ? text : text.TrimStart('+');
		}

		/// <summary>
		/// "1d 02h" for a day or more, "02:03:04" below; a negative span reads as zero.
		/// </summary>
		public static string ToStringStyle1(this TimeSpan span)
		{
			if (span < TimeSpan.Zero)
			{
				span = TimeSpan.Zero;
			}
			if (span.Days > 0)
			{
				return string.Format("{0}d {1:00}h", span.Days, span.Hours);
			}
			return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
		}

		/// <summary>
		/// The localized name of a weapon type, shown beside its icon.
		/// </summary>
		public static string GetLocalizedIconName(WeaponType type)
		{
			return Zenmetor.Localization.Strings.GetString(Env.play.GetWeaponTypeLid(type));
		}

		public static Color ToNGUIColor(string hex)
		{
			return NGUIText.ParseColor(hex);
		}

		public static string ToNGUIString(Color color)
		{
			Color32 c = color;
			return string.Format("[{0:x2}{1:x2}{2:x2}]", c.r, c.g, c.b);
		}

		/// <summary>
		/// The size of the screen in the UI root's units: its height is the root's, its width
		/// follows the screen's aspect.
		/// </summary>
		public static float ScreenHeight()
		{
			return UIRoot.list.Count > 0 ? UIRoot.list[0].activeHeight : Screen.height;
		}

		public static float ScreenWidth()
		{
			return ScreenHeight() * Screen.width / Screen.height;
		}

		public static void SetUIButtonState(GameObject go, UIButtonColor.State state)
		{
			foreach (UIButtonColor button in go.GetComponents<UIButtonColor>())
			{
				button.SetState(state, true);
			}
		}

		public static void SetEnableUIButtons(bool enable, GameObject go)
		{
			foreach (UIButton button in go.GetComponents<UIButton>())
			{
				button.isEnabled = enable;
			}
		}

		/// <summary>
		/// Like SetEnableUIButtons, for the buttons of the object and of its children.
		/// </summary>
		public static void EnableUIButtonsImplicit(bool enable, GameObject go)
		{
			foreach (UIButton button in go.GetComponentsInChildren<UIButton>(true))
			{
				button.isEnabled = enable;
			}
		}

		/// <summary>
		/// Calls the named method on every T of the object and its children, with param when given.
		/// </summary>
		public static void ExecuteAll<T>(GameObject go, string methodName, object param = null) where T : Component
		{
			foreach (T component in go.GetComponentsInChildren<T>(true))
			{
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					param == null ? Type.EmptyTypes : new[] { param.GetType() }, null);
				if (method != null)
				{
					method.Invoke(component, param == null ? null : new[] { param });
				}
			}
		}

		public static void ImmediatelyCreateDrawCalls(GameObject go, bool includeChildren)
		{
			UIPanel[] panels = includeChildren ? go.GetComponentsInChildren<UIPanel>(true) : go.GetComponents<UIPanel>();
			foreach (UIPanel panel in panels)
			{
				panel.Refresh();
			}
		}

		public static void UpdateScrollAndGrid(UIScrollView scroll, UIGrid grid)
		{
			grid.Reposition();
			scroll.ResetPosition();
		}

		public static void InitItemIconWithStoreItem(StoreItemIcon icon, StoreItemRef item, Action<GameObject> onIconAvailable = null)
		{
			icon.Init(item, onIconAvailable);
		}

		public static ClanState.JoinType GetJoinTypeFromToggles(UIToggle anyoneCanJoin, UIToggle inviteOnly, UIToggle applicationOnly)
		{
			if (inviteOnly.value)
			{
				return ClanState.JoinType.InviteOnly;
			}
			if (applicationOnly.value)
			{
				return ClanState.JoinType.ApplicationOnly;
			}
			return ClanState.JoinType.AnyoneCanJoin;
		}

		public static void SetupJoinTypeToggles(UIToggle anyoneCanJoin, UIToggle inviteOnly, UIToggle applicationOnly, ClanState.JoinType joinType)
		{
			anyoneCanJoin.value = joinType == ClanState.JoinType.AnyoneCanJoin;
			inviteOnly.value = joinType == ClanState.JoinType.InviteOnly;
			applicationOnly.value = joinType == ClanState.JoinType.ApplicationOnly;
		}

		/// <summary>
		/// The localized name of a clan's way of taking members, by the id "LID_" and its name.
		/// </summary>
		public static string GetLocalizedName(ClanState.JoinType joinType)
		{
			return Zenmetor.Localization.Strings.GetString("LID_" + joinType);
		}

		/// <summary>
		/// The localized name of what a drone weapon's main parameter does (damage, healing,
		/// shielding), by the id "LID_DAMAGE_PARAM_" and the weapon type in capitals.
		/// </summary>
		public static string GetLocalizedDamageParamName(DroneWeaponType weaponType)
		{
			return Zenmetor.Localization.Strings.GetString("LID_DAMAGE_PARAM_" + weaponType.ToString().ToUpperInvariant());
		}

		/// <summary>
		/// A name is acceptable when it holds something besides spaces and no more than the
		/// allowed length of letters, digits, spaces, '_' and '-'.
		/// </summary>
		public static bool AcceptableNameString(string name)
		{
			if (string.IsNullOrEmpty(name) || name.Trim().Length == 0 || name.Length > NameMaxLength)
			{
				return false;
			}
			foreach (char ch in name)
			{
				if (!IsNameChar(ch))
				{
					return false;
				}
			}
			return true;
		}

		private static bool IsNameChar(char ch)
		{
			return char.IsLetterOrDigit(ch) || ch == ' ' || ch == '_' || ch == '-';
		}

		// The validators answer the character to insert, or 0 to refuse it.
		public static char InputValidationNickName(string text, int charIndex, char addedChar)
		{
			return IsNameChar(addedChar) ? InputValidationTextWithLength(text, charIndex, addedChar, NameMaxLength) : (char)0;
		}

		public static char InputValidationClanName(string text, int charIndex, char addedChar)
		{
			return InputValidationTextUpperCaseSafe(text, charIndex, IsNameChar(addedChar) ? addedChar : (char)0);
		}

		public static char InputValidationBragMessage(string text, int charIndex, char addedChar)
		{
			return InputValidationTextWithLength(text, charIndex, addedChar, BragMessageMaxLength);
		}

		/// <summary>
		/// Letters become upper case; a character outside printable ASCII is refused.
		/// </summary>
		public static char InputValidationTextUpperCaseSafe(string text, int charIndex, char addedChar)
		{
			if (addedChar < ' ' || addedChar > '~')
			{
				return (char)0;
			}
			return char.ToUpperInvariant(addedChar);
		}

		/// <summary>
		/// Letters become upper case in any script; control characters are refused.
		/// </summary>
		public static char InputValidationTextUpperCaseLocalizedSafe(string text, int charIndex, char addedChar)
		{
			if (char.IsControl(addedChar) || char.IsSurrogate(addedChar))
			{
				return (char)0;
			}
			return char.ToUpper(addedChar);
		}

		public static char InputValidationTextWithLength(string text, int charIndex, char addedChar, int maxLength)
		{
			return text != null && text.Length >= maxLength ? (char)0 : addedChar;
		}

		/// <summary>
		/// Gives a weapon's store icon the effect's icon shader, tinted with the effect colour.
		/// </summary>
		public static void ApplyStoreIconShaderEffect(PlayerWeaponEffectRef effect, Color effectColor, GameObject icon)
		{
			if (string.IsNullOrEmpty(effect.storeIconShader))
				return;
			foreach (var texture in icon.GetComponentsInChildren<UITexture>(true))
			{
				// Each texture gets its own material, so the shared asset stays unchanged.
				var material = new Material(Shader.Find(effect.storeIconShader));
				material.mainTexture = texture.mainTexture;
				material.SetColor("_EffectColor", effectColor);
				foreach (var floatParameter in effect.siShaderFloatParametersAndValues)
				{
					material.SetFloat(floatParameter.Key, floatParameter.Value);
				}
				texture.material = material;
			}
		}

		/// <summary>
		/// Shows a weapon's effect on its store icon: the icon shader, and the effect's coloured
		/// background (and the plain one when withPlainBG is set) under bgParent, scaled by bgScale.
		/// </summary>
		public static void ModifyPlayerWeaponStoreIcon(PlayerWeaponEffectRef effect, GameObject icon, GameObject bgParent, Action<GameObject> onBGCreated, bool withPlainBG, float bgScale)
		{
			if (effect == null)
				return;
			var effectColor = NGUIText.ParseColor(effect.effectColor);
			ApplyStoreIconShaderEffect(effect, effectColor, icon);
			if (!string.IsNullOrEmpty(effect.siBGColoredPrefab))
			{
				var bg = AddStoreIconBG(effect.siBGColoredPrefab, bgParent, onBGCreated, bgScale);
				foreach (var wgt in bg.GetComponentsInChildren<UIWidget>(true))
				{
					wgt.color = new Color(effectColor.r, effectColor.g, effectColor.b, wgt.color.a);
				}
			}
			if (withPlainBG && !string.IsNullOrEmpty(effect.siBGPrefab))
			{
				AddStoreIconBG(effect.siBGPrefab, bgParent, onBGCreated, bgScale);
			}
		}

		private static GameObject AddStoreIconBG(string prefab, GameObject bgParent, Action<GameObject> onBGCreated, float bgScale)
		{
			var bg = Utils.LoadAndInstantiate(prefab);
			Utils.PlaceUnder(bg, bgParent.transform);
			bg.transform.localScale *= bgScale;
			LangUtils.InvokeEvent(onBGCreated, bg);
			return bg;
		}
	}
}
