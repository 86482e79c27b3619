/*
 * Contract for a request typed by a RESTModel subclass that returns its load state.
 */
using System;
using ModelSuite;

namespace Engine.Common {
	public interface IRequestPool {
        IAssetLoadState Request<MODELTYPE>(string[] args, Action<IAsset> onfinish, bool asPreRequest) where MODELTYPE : RESTModel;
    }
}
