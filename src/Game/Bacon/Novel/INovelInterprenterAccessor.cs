/*
 * Gives novel script commands access to the interpreter and its shared state: resource and asset
 * dictionaries, an asset pool, the audio manager, a string list, reading and resume info, and a
 * string replacement call. Load takes a loader function that maps a key and completion callback to
 * a load state.
 */
using UnityEngine;
using System.Collections.Generic;
using Elranix;
using Engine.Common;
using Engine.Sound;

namespace Game.Bacon.Novel
{
    public interface INovelInterprenterAccessor : IInterpreterAccessor
    {
        NovelBaseInterpreter interpreter { get; }
        Dictionary<string, string> resourceDict { get; }
        Dictionary<string, IAsset> assetDict { get; }
        IAssetPool assetPool { get; }
        IAudioManager audioManager { get; }

        List<string> seList { get; }
        ReadingInfo readInfo { get; }
		ResumeInfo resumeInfo { get; }

        string ReplaceString(string src);

        void Load(Process process, ArgsStack args, System.Func<string, System.Action<IAsset>, IAssetLoadState> action);
    }
}
