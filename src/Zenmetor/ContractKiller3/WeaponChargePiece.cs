using UnityEngine;
using NGUIControlsLibrary;

namespace Zenmetor.ContractKiller3
{
    public class WeaponChargePiece : ProgressDot<UIWidget> 
    {
        private int _maxWidth = 0;

        /// <summary>
        /// Scales both widgets in proportion so the wider one ends up at width. Example: widths 40
        /// and 30 with width 20 give 20 and 15.
        /// </summary>
        public void SetWidth(int width)
        {
            // The widest original width is cached once; later calls scale from the current widths
            // against it.
            if(_maxWidth == 0)
                _maxWidth = Mathf.Max(Marked.width, Unmarked.width);

            // Integer math: multiplying before dividing keeps precision, and any remainder is
            // truncated.
            Marked.width   = Marked.width   * width / _maxWidth;
            Unmarked.width = Unmarked.width * width / _maxWidth;
        }
    }
}
