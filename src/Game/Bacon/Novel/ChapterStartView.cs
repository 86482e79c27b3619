/*
 * Plays the ChapterStart animation when the object starts and, once the observer reports it done,
 * sets AnimationFinished and raises onFinishEvent.
 */
using UnityEngine;
using System;

using Engine.Platform.Unity;

namespace Game.Bacon.Novel {
  public class ChapterStartView : MonoBehaviour {
    public Animator anim;
    public UILabel number;
    public UILabel title;
    bool _animationFinished;
    public bool AnimationFinished{ get{ return _animationFinished; } }

    public event Action onFinishEvent;

    void Start() {
      // The empty handler keeps the later invocation from hitting null.
      onFinishEvent += () => { };
      TaskSequencer sq = new TaskSequencer();
      sq.Append(new AnimatorObserver(anim, "ChapterStart", () => {
          _animationFinished = true;
          onFinishEvent();
        }
      ));
      sq.Run();
    }
  }
}
