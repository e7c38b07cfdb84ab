using UnityEngine;
using NGUIControlsLibrary;

namespace Zenmetor.ContractKiller3
{
    public class WeaponChargePiece : ProgressDot<UIWidget> 
    {
        private int _maxWidth = 0;
        private int _markedWidth = 0;
        private int _unmarkedWidth = 0;

        /// <summary>
        /// Scales both widgets in proportion so the wider one ends up at width. Example: widths 40
        /// and 30 with width 20 give 20 and 15.
        /// </summary>
        public void SetWidth(int width)
        {
            // The original widths and the widest of them are cached once; every call scales the
            // original widths against it.
            if(_maxWidth == 0)
            {
                _maxWidth = Mathf.Max(Marked.width, Unmarked.width);
                _markedWidth = Marked.width;
                _unmarkedWidth = Unmarked.width;
            }

            // Integer math: multiplying before dividing keeps precision, and any remainder is
            // truncated.
            Marked.width   = _markedWidth   * width / _maxWidth;
            Unmarked.width = _unmarkedWidth * width / _maxWidth;
        }
    }
}
