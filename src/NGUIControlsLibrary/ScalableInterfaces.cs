/*
 * Two Vector2-based interfaces: settable border scale with a read-only normalization, and settable
 * tile count.
 */
using UnityEngine;

namespace NGUIControlsLibrary {
    public interface IScalableBorder {
        Vector2 BorderScale { get; set; }
        Vector2 BorderScaleNormalization { get; }
    }

    public interface IScalableTile {
        Vector2 TileCount { get; set; }
    }
}
