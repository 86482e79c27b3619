/*
 * Contract for the small bubble a balloon places by position and points in a direction, given
 * either as a vector or as one of four SerifDirection values.
 */
using UnityEngine;

namespace Engine.Platform.Unity.NGUI.Balloon
{
    public interface ISerif
    {
        void SetDirection(Vector2 direction);

        void SetPosition(Vector3 position);

        void SetDirection(SerifDirection direction);
    }
}
