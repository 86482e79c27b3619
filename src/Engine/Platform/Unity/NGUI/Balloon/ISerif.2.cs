/*
 * Balloon tail contract. The enum names four corner directions, and a tail can be aimed by a
 * vector or by one of those corners, and it can also be positioned.
 */
using UnityEngine;

namespace Engine.Platform.Unity.NGUI.Balloon {
    public enum SerifDirection{
        UpLeft,
        UpRight,
        DownLeft,
        DownRight
    }

    public interface ISerif {
        void SetDirection(Vector2 direction);
        void SetPosition(Vector3 position);
        void SetDirection(SerifDirection direction);
    }
}
