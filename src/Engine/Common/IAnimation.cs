/*
 * Contract for an animation that plays on a GameObject for a given time and then calls back.
 */
namespace Engine.Common {
    /// <summary>
    /// アニメーションインタフェース
    /// </summary>
    public interface IAnimation {
        void Play(UnityEngine.GameObject obj, float time, System.Action callback);
    }
}
