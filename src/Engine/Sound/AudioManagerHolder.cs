using Engine.Common;

namespace Engine.Sound
{
    /// <summary>
    /// 使用中のオーディオマネージャを保持します。
    /// </summary>
    public class AudioManagerHolder : Singleton<AudioManagerHolder>
    {
        private AudioManagerHolder() {}

        /// <summary>
        /// This stays null until a caller assigns a manager (Booter does).
        /// </summary>
        public IAudioManager audioManager
        {
            get;
            set;
        }
    }
}
