/*
 * Pools effect instances by prefab path. LoadPrefab caches each loaded prefab, LoadEffect
 * instantiates one under the parent transform and points its onStop at OnStop, and GetEffect takes
 * a queued instance before loading a new one and reactivates whichever it gets. When a finished
 * effect calls onStop, OnStop stops it and EnqueueEffect deactivates it and puts it back in the
 * queue for its key, so instances cycle between playing and pooled. Visible needs the parent
 * assigned first, and Init empties every queue.
 */
using System.Collections.Generic;
using Game.Bacon.Puzzle.Model;

namespace Game.Bacon.Puzzle.Effect
{
    public class EffectManager : Game.Bacon.Puzzle.Common.PuzzleManager<EffectManager>
    {
        private UnityEngine.Transform _parent;

        /// <summary>
        /// A 595-unit square centred on the parent's origin: x and y each span -297.5 to 297.5.
        /// </summary>
        UnityEngine.Rect _visibleRect = new UnityEngine.Rect(-595f * 0.5f, -595f * 0.5f, 595f, 595f);

        bool _active = true;

        // 이펙트 정보
        private Dictionary<string, UnityEngine.GameObject> _prefabInfo = new Dictionary<string, UnityEngine.GameObject>();

        // 이펙트 큐
        private Dictionary<string, Queue<Effect>> _effectQueue = new Dictionary<string, Queue<Effect>>();

        public override void Init(PuzzleRuleModel puzzleRule)
        {
            base.Init(puzzleRule);

            ClearQueue();
        }

        public void ClearQueue()
        {
            // Only empties the queues; the keys stay in the dictionary and the queued instances
            // are not destroyed here.
            foreach (string key in _effectQueue.Keys)
            {
                Queue<Effect> queue = _effectQueue[key];
                queue.Clear();
            }
        }

        public UnityEngine.Transform parent
        {
            set { _parent = value; }
        }

        public UnityEngine.Rect visibleRect
        {
            get { return _visibleRect; }
        }

        public bool active
        {
            get { return _active; }
            set { _active = value; }
        }

        // 뷰에 보이는지 확인
        public bool Visible(UnityEngine.Vector3 position)
        {
            // The world position is converted into the parent's local space before the test, so
            // the rect moves with the parent; for example a local point at (300, 0) lies outside
            // because 300 exceeds 297.5.
            UnityEngine.Vector3 tempPosition = _parent.InverseTransformPoint(position);
            return (_visibleRect.Contains(tempPosition));
        }

        public void PlayEffect(Effect effect, UnityEngine.Vector3 position, UIDrawCall drawCall = null)
        {
            if (effect == null)
            {
                return;
            }

            effect.transform.position = position;
            effect.Play(drawCall);
        }

        public void PlayEffect(string prefabPath, UnityEngine.Vector3 position, UIDrawCall drawCall = null)
        {
            // If no instance can be pooled or loaded, the effect overload returns without playing.
            Effect effect = GetEffect<Effect>(prefabPath);
            PlayEffect(effect, position, drawCall);
        }

        public void PlayEffect(string prefabPath, UIDrawCall drawCall = null)
        {
            // Plays at the world origin.
            PlayEffect(prefabPath, UnityEngine.Vector3.zero, drawCall);
        }

        public T GetEffect<T>(string prefabPath) where T : Effect
        {
            // The cast yields null for an empty queue and also for a pooled instance that is not a
            // T, and both cases fall through to loading a new one.
            T effect = DequeueEffect(prefabPath) as T;
            if (effect == null)
            {
                effect = LoadEffect<T>(prefabPath);
            }

            // Pooled instances are inactive, so they are switched back on before use. Skipped if
            // loading failed and the effect is null.
            if (effect != null)
            {
                effect.gameObject.SetActive(true);
            }

            return effect;
        }

        public Effect GetEffect(string prefabPath)
        {
            return GetEffect<Effect>(prefabPath);
        }

        // 이펙트 로드
        public UnityEngine.GameObject LoadPrefab(string prefabPath)
        {
            UnityEngine.GameObject prefab = null;
            // A path reaches Resources.Load only until a load succeeds; a failed load is not
            // cached, so it is tried again on the next call.
            if (_prefabInfo.ContainsKey(prefabPath) == true)
            {
                prefab = _prefabInfo[prefabPath];
            }
            else
            {
                prefab = UnityEngine.Resources.Load(prefabPath) as UnityEngine.GameObject;
                if (prefab != null)
                {
                    _prefabInfo.Add(prefabPath, prefab);
                }
            }

            return prefab;
        }

        public T LoadEffect<T>(string prefabPath) where T : Effect
        {
            UnityEngine.GameObject prefab = LoadPrefab(prefabPath);
            if (prefab == null)
            {
                return null;
            }

            UnityEngine.GameObject docObj = UnityEngine.GameObject.Instantiate<UnityEngine.GameObject>(prefab);
            // Parented under the manager's parent with zero local position and unit scale, so the
            // instance starts at the parent's origin until a caller moves it.
            docObj.transform.parent = _parent;
            docObj.transform.localPosition = UnityEngine.Vector3.zero;
            docObj.transform.localScale = UnityEngine.Vector3.one;

            T effect = docObj.GetComponent<T>();
            if (effect == null)
            {
                return null;
            }

            // The key is the prefab path, which OnStop uses to return the instance to the same
            // queue GetEffect takes it from.
            effect.key = prefabPath;
            effect.onStop = OnStop;

            return effect;
        }

        public Effect LoadEffect(string prefabPath)
        {
            return LoadEffect<Effect>(prefabPath);
        }

        public void PreEnqueueEffect<T>(string prefabPath, int count = 1) where T : Effect
        {
            // Builds count instances up front; a count of zero or less makes none, and failed
            // loads are dropped by EnqueueEffect's null check.
            for (int i = 0; i < count; ++i)
            {
                T effect = LoadEffect<T>(prefabPath);
                EnqueueEffect(prefabPath, effect);
            }
        }

        public void PreEnqueueEffect(string prefabPath, int count = 1)
        {
            PreEnqueueEffect<Effect>(prefabPath, count);
        }

        public void EnqueueEffect(string prefabPath, Effect effect)
        {
            if (effect == null)
            {
                return;
            }

            if (_effectQueue.ContainsKey(prefabPath) == false)
            {
                Queue<Effect> queue = new Queue<Effect>();
                _effectQueue.Add(prefabPath, queue);
            }

            // Deactivated on entry so pooled instances stay hidden until GetEffect switches them
            // back on.
            effect.gameObject.SetActive(false);

            _effectQueue[prefabPath].Enqueue(effect);
        }

        public Effect DequeueEffect(string prefabPath)
        {
            if (_effectQueue.ContainsKey(prefabPath) == true)
            {
                Queue<Effect> queue = _effectQueue[prefabPath];
                // Returns null both for an unknown path and for an empty queue.
                if (queue.Count > 0)
                {
                    return _effectQueue[prefabPath].Dequeue();
                }
            }

            return null;
        }

        /// <summary>
        /// Set as each loaded effect's onStop callback: the effect's own Stop resets it, then it
        /// goes back into the queue for its key.
        /// </summary>
        public void OnStop(Effect effect)
        {
            effect.Stop();
            EnqueueEffect(effect.key, effect);
        }
    }
}
