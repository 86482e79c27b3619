using UnityEngine;

using ModelSuite;
using SceneSuite;

namespace Game.Bootstrap
{
    /// <summary>
    /// シーンアセット初期化
    /// </summary>
    public class SceneAssetInitializer
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
