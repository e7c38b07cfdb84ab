/*
 * Base for reward rows of timed events. Init writes the place or place range and tints decorative
 * widgets by event kind. The State enum's order is the index into Colors, so GLOBAL, BRACKET and
 * CLAN take entries 0, 1 and 2.
 */
using System.Collections.Generic;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Base class for plate using in rewards of timed events.
    /// </summary>
    public abstract class PVPEventPlaceRewardPlate : UnityEngine.MonoBehaviour
    {
        public enum State
        {
            GLOBAL,
            BRACKET,
            CLAN
        }

        public LabelLocalization Places;

        public List<UnityEngine.Color> Colors;
        public List<UIWidget> ColoredDecorations;

        /// <summary>
        /// Initialize plate with scrollview
        /// </summary>
        /// <param name="placeFrom"></param>
        /// <param name="placeTo"></param>
        /// <param name="eventState"></param>
        /// <param name="scrollView">Parent scroll view</param>
        public void Init(long placeFrom, long placeTo, State eventState, UIScrollView scrollView)
        {
            if (Places != null)
            {
                // A single place uses the one-number text, e.g. 3 to 3; a span such as 4 to 10
                // uses the two-number text.
                if (placeFrom == placeTo)
                {
                    Places.nonLocalizedText = Strings.GetStringFormat("LID_RANK_DIGIT", placeFrom);
                }
                else
                {
                    Places.nonLocalizedText = Strings.GetStringFormat("LID_RANK_DIGITS", placeFrom, placeTo);
                }    
            }

            // Expects a UIDragScrollView on this object so the row scrolls with its list.
            GetComponent<UIDragScrollView>().scrollView = scrollView;
            //Colorize decorations
            int colorIndex = (int)eventState;
            // Without a color for the state, e.g. only two colors and CLAN, the decorations keep
            // their current colors.
            if (ColoredDecorations != null && Colors != null && Colors.Count >= colorIndex + 1)
            {
                UnityEngine.Color color = Colors[colorIndex];
                foreach (UIWidget decoration in ColoredDecorations)
                {
                    // Each decoration keeps its own alpha; only the RGB comes from the state
                    // color.
                    color.a = decoration.color.a;
                    decoration.color = color;
                }
            }
        }
    }
}
