/*
 * Scene asset request description: Request runs it as a pre-request or not and reports to a
 * handler.
 */
using Engine.Common;

namespace Engine.Platform.Unity.Asset {
    public interface ISceneAssetRequestDescription {
        ISceneAssetEventHandler eventHander { get; }

		void Request(bool isPreRequest, ISceneAssetEventHandler handler);
	}
}
