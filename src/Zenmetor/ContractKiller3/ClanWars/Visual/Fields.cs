namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    /// <summary>
    /// Fixed measures of the clan war field as the menus show it.
    /// </summary>
    public static class Fields
    {
        public static class GuiFieldHexMetrics
        {
            /// <summary>
            /// How much later a cell appears for each step of distance from the fight's cell.
            /// </summary>
            public const float appearanceAnimationSeconds = 0.1f;
        }
    }
}
