/*
 * Extends the novel interpreter accessor with what drama commands use: a settable current pane and
 * a pane dictionary keyed by name, source entities for textures and actors, a sort-order base,
 * choice and message views, entity tags and a logger.
 */
using UnityEngine;
using System.Collections.Generic;
using Elranix;

namespace Game.Bacon.Novel.Drama
{
    public interface IDramaInterprenterAccessor : IInterpreterAccessor, INovelInterprenterAccessor
    {
        Pane currentPane { get; set; }
        Pane paneSrc { get; }
        int orderBase { get; }
        Entity textureSrc { get; }
        Entity actorSrc { get; }
        ChoiceView choiceView { get; }
        Dictionary<string, Pane> paneDict { get; }
        MessageWindowController message { get; }
        List<string> entityTag { get; }
        Logger logger { get; }
    }
}
