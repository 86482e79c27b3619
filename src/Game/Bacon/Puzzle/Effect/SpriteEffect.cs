/*
 * Base for sprite effects that flip a UISprite through a list of sprite names. PlaySpriteAnimation
 * restarts a coroutine that advances one name every _timerate × _framePerSprite seconds, about
 * 0.033 s with the defaults; a looping effect cycles until stopped, while a non-looping one calls
 * onStop when it reaches the last name. Stop zeroes the sprite's alpha, clears hidden, and calls
 * onComplete if set before clearing it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game.Bacon.Puzzle.Effect
{
    public class SpriteEffect : Effect
    {
        [SerializeField]
        protected UISprite _sprite;

        private List<string> _spriteNames = new List<string>();

        private IEnumerator _routine;

        protected bool _loop;
        protected bool _hidden;
        protected int _frameCount;

        /// <summary>
        /// One frame at 60 per second; multiplied by _framePerSprite to get the delay between
        /// names.
        /// </summary>
        private float _timerate = 0.016666668f;
        protected int _framePerSprite = 2;

        public System.Action<Effect> onComplete;

        protected virtual void Awake()
        {
            if (_sprite == null)
            {
                _sprite = GetComponent<UISprite>();
            }
        }

        public void SetSprite(string spriteName)
        {
            if (_sprite != null)
            {
                _sprite.spriteName = spriteName;
            }
        }

        public void SetSpriteNames(List<string> spriteNames)
        {
            // Keeps the caller's list itself, so later edits to it change which names are shown.
            _spriteNames = spriteNames;
        }

        public void SetFramePerSprite(int value)
        {
            _framePerSprite = value;
        }

        public void MakePixelPerfect()
        {
            if (_sprite != null)
            {
                _sprite.MakePixelPerfect();
            }
        }

        public float alpha
        {
            get { return _sprite.alpha; }
            set
            {
                // While hidden, writes are ignored so the sprite stays invisible.
                if (_hidden == false)
                {
                    _sprite.alpha = value;
                }
            }
        }

        public bool hidden
        {
            get { return _hidden; }
            set 
            {
                if (value == true)
                {
                    // Alpha is zeroed before _hidden is set; in the other order the alpha setter
                    // would drop the write. Clearing hidden does not restore alpha.
                    alpha = 0f;
                }
                    
                _hidden = value; 
            }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public override void Play(UIDrawCall drawCall)
        {
            PlaySpriteAnimation();
        }

        public override void Play()
        {
            PlaySpriteAnimation();
        }
        
        public override void Stop()
        {
            if (_sprite != null)
            {
                _sprite.alpha = 0f;
            }
            
            _hidden = false;
            
            // onComplete fires at most once per assignment because it is cleared right after.
            if (onComplete != null)
            {
                onComplete(this);
            }
            
            onComplete = null;
        }

        public void PlaySpriteAnimation()
        {
            if (_routine != null)
            {
                // Stops any earlier run so only one coroutine changes the sprite at a time.
                StopCoroutine(_routine);
            }

            _routine = Refresh();
            StartCoroutine(_routine);
        }

        public void StopSpriteAnimation()
        {
            if (_routine != null)
            {
                StopCoroutine(_routine);
            }
        }

        private int GetSpriteCount()
        {
            return _spriteNames.Count;
        }

        private string GetSpriteName(int count)
        {
            return _spriteNames[count];
        }

        private IEnumerator Refresh()
        {
            // The count is read once per run, while names are looked up in the current list on
            // each step.
            int spriteCount = GetSpriteCount();
            while (true)
            {
                // _frameCount advances before the name is shown and is not reset between runs.
                // With four names and a count of 0, the first run shows 1, 2, 3 and stops on 3; a
                // later run starts at 0 and shows 0 to 3.
                _frameCount = (_frameCount + 1) % spriteCount;
                _sprite.spriteName = GetSpriteName(_frameCount);

                // The last name ends a non-looping run at once, with no wait after it, once onStop
                // has been called.
                if (_loop == false && _frameCount == (spriteCount - 1))
                {
                    if (onStop != null)
                    {
                        onStop(this);
                    }
                    
                    yield break;
                }

                yield return new WaitForSeconds(_timerate * _framePerSprite);
            }
        }

    }
}
