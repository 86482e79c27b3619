/*
 * Lays out one route view per character on a carousel tilted 45 degrees, with slot 0 holding the
 * selected route, whose title and love gauge are shown. Init builds the views from the route
 * models, drops or isolates the prologue route, picks the current index and places everything.
 * Taps on either side of the diagonal then step _currentIndex and rerun UpdatePosition,
 * UpdateLabel and UpdateGauge in that order. UpdateGauge sets _needGauge, which the transition
 * coroutines read later. FocusCurrentRouteTransition and OpenAllRouteTransition scroll the
 * attached SlopeScroll by -3000, BlurCurrentRouteTransition and CloseAllRouteTransition by +3000,
 * and Init's starting scroll positions carry the same 3000 offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Engine.Common;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Sound;
using Game.Bacon.Sound;
using Game.Bacon.View;
using Game.Model;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Bacon.Map
{
    public class ChapterScrollView : InteractionView
    {
        /// <summary>
        /// Yaw angles, in degrees, for each carousel slot when it holds one to five routes; new
        /// float[1] gives a single 0. Only counts 1 to 5 have a table, so Position needs _routeList
        /// to hold between one and five routes.
        /// </summary>
        private List<float> _rotate1List = new List<float>(new float[1]);
        private List<float> _rotate2List = new List<float>(new float[2] { 0f, 90f });
        private List<float> _rotate3List = new List<float>(new float[3] { 0f, 90f, -90f });
        private List<float> _rotate4List = new List<float>(new float[4] { 0f, 90f, 180f, -90f });
        private List<float> _rotate5List = new List<float>(new float[5] { 0f, 72f, 144f, -144f, -72f });
        /// <summary>
        /// Radius of the carousel in local units; Position places every route this far from the
        /// centre before tilting. Init uses the same 251 as a literal for the prologue offset and
        /// the scroll positions.
        /// </summary>
        private float _distant = 251f;
        /// <summary>
        /// Index in _routeList of the route in slot 0, or -1 when there is none; code that touches
        /// the selected route checks 0 &lt;= _currentIndex first.
        /// </summary>
        private int _currentIndex = -1;
        private List<ChapterRouteView> _routeList;
        /// <summary>
        /// Maps a route count to its angle table; it is filled in Awake, and Position relies on
        /// that.
        /// </summary>
        private Dictionary<int, List<float>> _rotateDict;
        [SerializeField]
        private Transform _container;
        [SerializeField]
        private Transform _bgContainer;
        [SerializeField]
        private UISprite _leftArrow;
        [SerializeField]
        private UISprite _rightArrow;
        /// <summary>
        /// The route models passed to Init, keyed by character id; UpdateGauge reads thresholds and
        /// love values from here.
        /// </summary>
        private Dictionary<string, RouteNodeModel> _modelDict;
        [SerializeField]
        private GameObject _routeTitle;
        [SerializeField]
        private UILabel _routeTitleLabel;
        [SerializeField]
        private RouteGaugeView _gauge;
        /// <summary>
        /// Set by UpdateGauge when the selected route shows a gauge; the Focus, Blur and OpenAll
        /// transitions read it to decide whether to reactivate the gauge.
        /// </summary>
        private bool _needGauge;
        [SerializeField]
        private float _duration;
        private SlopeScroll _slope;

        protected override void Awake()
        {
            base.Awake();
            _slope = GetComponent<SlopeScroll>();
            // The scroll offset is turned -45 degrees about z and written to every route's
            // background container, so the backgrounds follow the scroll. The handler iterates
            // _routeList, so Init must have run before a scroll event arrives.
            _slope.onScroll += delegate(Vector3 v)
            {
                v = Quaternion.Euler(0f, 0f, -45f) * v;
                foreach (ChapterRouteView route in _routeList)
                {
                    route.bg.bgContainer.transform.localPosition = v;
                }
            };
            _rotateDict = new Dictionary<int, List<float>>();
            _rotateDict.Add(1, _rotate1List);
            _rotateDict.Add(2, _rotate2List);
            _rotateDict.Add(3, _rotate3List);
            _rotateDict.Add(4, _rotate4List);
            _rotateDict.Add(5, _rotate5List);
        }

        /// <summary>
        /// i is wrapped by Index, then a point at (0, 0, 251) is turned about y by that slot's
        /// angle for the current route count and tilted -45 degrees about z. Example with three
        /// routes: slot 1 uses 90 degrees, so (0, 0, 251) becomes (251, 0, 0) before the tilt.
        /// </summary>
        private Vector3 Position(int i)
        {
            i = Index(i);
            Vector3 position = new Vector3(0f, 0f, _distant);
            Quaternion yaw = Quaternion.Euler(new Vector3(0f, _rotateDict[_routeList.Count][i], 0f));
            position = yaw * position;
            Quaternion tilt = Quaternion.Euler(new Vector3(0f, 0f, -45f));
            return tilt * position;
        }

        /// <summary>
        /// The loop lifts negatives before the modulo because C# % keeps the sign of the dividend.
        /// Example with four routes: -1 becomes 3 and 5 becomes 1. It needs a non-empty _routeList.
        /// </summary>
        private int Index(int i)
        {
            while (i < 0)
            {
                i += _routeList.Count;
            }
            return i % _routeList.Count;
        }

        /// <summary>
        /// Entries with a null model, or whose character the master lookup returns as null, are
        /// skipped, and when the target character is a prologue character only prologue routes are
        /// kept. A prologue route is parked at (-251, -251) instead of on the carousel. If other
        /// routes exist, it is taken out of _routeList and its background destroyed; otherwise it
        /// stays as the only route, its background set as prologue and the gauge hidden.
        /// </summary>
        public void Init(ChapterMapView scene, string target_character_id, Dictionary<string, RouteNodeModel> routes, StoryAnchorInfoModel current, System.Type bg_transition_type)
        {
            _leftArrow.enabled = false;
            _rightArrow.enabled = false;
            _modelDict = routes;
            _routeList = new List<ChapterRouteView>();
            // Returning here leaves _currentIndex and the scroll range untouched, so the view
            // stays empty with both arrows disabled.
            if (routes == null)
            {
                return;
            }
            MasterModel.CharacterModel targetCharacter = Engine.Common.Singleton<GameInstance>.instance.masterModel.character[target_character_id];
            int routeCount = 0;
            ChapterRouteView prologueRoute = null;
            foreach (string key in routes.Keys)
            {
                if (routes[key] == null)
                {
                    continue;
                }
                MasterModel.CharacterModel routeCharacter = Engine.Common.Singleton<GameInstance>.instance.masterModel.character[key];
                if (routeCharacter == null)
                {
                    continue;
                }
                if (targetCharacter.isPrologue && !routeCharacter.isPrologue)
                {
                    continue;
                }
                GameObject routePrefab = Resources.Load("Prefabs/Map/Route") as GameObject;
                GameObject routeObject = Object.Instantiate(routePrefab);
                routeObject.transform.ResetTo(_container);
                routeObject.transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
                ChapterRouteView routeView = routeObject.GetComponent<ChapterRouteView>();
                // From here the background lives under _bgContainer and is positioned apart from
                // its route, which the onScroll handler in Awake relies on.
                routeView.bg.transform.SetParent(_bgContainer);
                _routeList.Add(routeView);
                // routeCount counts only non-prologue routes, so _currentIndex is their index in
                // _routeList after the prologue route is removed below.
                if (!routeCharacter.isPrologue)
                {
                    if (current != null && target_character_id == key)
                    {
                        _currentIndex = routeCount;
                    }
                    routeCount++;
                }
                else
                {
                    prologueRoute = routeView;
                    routeObject.transform.localPosition = new Vector3(-251f, -251f, 0f);
                }
                routeView.Init(scene, key, routes[key], current, bg_transition_type);
            }
            if (null != prologueRoute)
            {
                if (0 < routeCount)
                {
                    _leftArrow.enabled = true;
                    _rightArrow.enabled = true;
                    UnityEngine.Object.Destroy(prologueRoute.bg.gameObject);
                    _routeList.Remove(prologueRoute);
                    // When the player's current anchor is on the prologue character, every
                    // remaining route's background is reset to panel 0.
                    if (current != null && current.charaId.ToString() == prologueRoute.characterId)
                    {
                        foreach (ChapterRouteView route in _routeList)
                        {
                            route.bg.SetCurrentPanel(0);
                        }
                    }
                }
                else
                {
                    _gauge.gameObject.SetActive(false);
                    prologueRoute.bg.SetAsPrologue();
                }
            }
            // Without a matching target route, the first non-prologue route becomes current. With
            // none (only a prologue route, or no routes) the index stays -1 and no layout, label
            // or gauge update happens.
            if (_currentIndex < 0 && 0 < routeCount)
            {
                _currentIndex = 0;
            }
            if (0 <= _currentIndex)
            {
                UpdatePosition(_currentIndex);
                UpdateLabel(_currentIndex);
                UpdateGauge(_currentIndex);
            }
            // max grows to the longest route length times 1.4142 (about √2), matching the 45
            // degree tilt; the starting max is whatever SlopeScroll already held. Example: a route
            // of length 1000 allows a max of 1414.2.
            _slope.min = -251.02533f;
            foreach (ChapterRouteView route in _routeList)
            {
                _slope.max = Mathf.Max(_slope.max, route.length * 1.4142f);
            }
            _container.transform.localPosition = new Vector3(800f, 800f, 0f);
            if (0 < _routeList.Count)
            {
                // The start offset includes the 3000 units that FocusCurrentRouteTransition and
                // OpenAllRouteTransition take off with ScrollBy(-3000). With peek 3 the target is
                // (3 - 1) * -251 + 3000 = 2498; without a current character it is 3251, i.e. 251 +
                // 3000.
                if (current != null && 0 < current.charaId && 0 <= _currentIndex)
                {
                    _slope.ScrollTo((_routeList[_currentIndex].peek - 1f) * -251f + 3000f, 0f);
                }
                else
                {
                    _slope.ScrollTo(3251f, 0f);
                }
            }
        }

        /// <summary>
        /// The selected route goes to slot 0 and the route at offset k after it, wrapping, goes to
        /// slot k. Example with three routes and index 2: i runs 3 and 4, so routes 0 and 1 take
        /// slots 1 and 2. Subtracting (0, 0, -1) puts each background at its route's point plus 1
        /// on z.
        /// </summary>
        private void UpdatePosition(int index)
        {
            _routeList[index].transform.DOLocalMove(Position(0), _duration).SetEase(Ease.Linear);
            _routeList[index].bg.transform.DOLocalMove(Position(0) - new Vector3(0f, 0f, -1f), _duration).SetEase(Ease.Linear);
            _routeList[index].alpha = 1f;
            _routeList[index].bg.panel.alpha = 1f;
            // The selected route is fully opaque and drawn above the others (2011 and 2006 against
            // 2010 and 2005). Only its colliders, including those on inactive children, stay
            // enabled, so taps reach only the front route.
            _routeList[index].depth = 2011;
            _routeList[index].bg.panel.depth = 2006;
            foreach (Collider collider in _routeList[index].GetComponentsInChildren<Collider>(true))
            {
                collider.enabled = true;
            }
            for (int i = index + 1; i < index + _routeList.Count; i++)
            {
                int routeIndex = Index(i);
                _routeList[routeIndex].transform.DOLocalMove(Position(i - index), _duration).SetEase(Ease.Linear);
                _routeList[routeIndex].bg.transform.DOLocalMove(Position(i - index) - new Vector3(0f, 0f, -1f), _duration).SetEase(Ease.Linear);
                _routeList[routeIndex].alpha = 0.5f;
                _routeList[routeIndex].bg.panel.alpha = 0.5f;
                _routeList[routeIndex].depth = 2010;
                _routeList[routeIndex].bg.panel.depth = 2005;
                foreach (Collider collider in _routeList[routeIndex].GetComponentsInChildren<Collider>(true))
                {
                    collider.enabled = false;
                }
            }
        }

        private void UpdateLabel(int index)
        {
            string characterId = _routeList[index].characterId;
            MasterModel.CharacterModel characterModel = Engine.Common.Singleton<GameInstance>.instance.masterModel.character[characterId];
            _routeTitleLabel.text = characterModel.FullNameJp();
            // characterId must parse as an integer that is a valid index into
            // Constants.characterLabelColorList.
            _routeTitleLabel.color = Constants.characterLabelColorList[int.Parse(characterId)];
        }

        /// <summary>
        /// Hides the gauge and clears _needGauge when the character is not a target type or its
        /// route has loveMax 0. Otherwise it shows marks at the normal threshold, the happy
        /// threshold and loveMax, all in the character's color. Event routes (non-empty eventType)
        /// show a blank first label instead of Sad. The current love value is passed twice.
        /// </summary>
        private void UpdateGauge(int index)
        {
            string characterId = _routeList[index].characterId;
            string eventType = _routeList[index].eventType;
            bool isEvent = !string.IsNullOrEmpty(eventType);
            _needGauge = false;
            MasterModel.CharacterModel characterModel = Engine.Common.Singleton<GameInstance>.instance.masterModel.character[characterId];
            if (!characterModel.isTargetType)
            {
                _gauge.gameObject.SetActive(false);
                return;
            }
            if (_modelDict[characterId].loveMax == 0)
            {
                _gauge.gameObject.SetActive(false);
                return;
            }
            _needGauge = true;
            _gauge.gameObject.SetActive(true);
            RouteNodeModel routeNodeModel = _modelDict[characterId];
            string[] labels = isEvent ? new string[3] { " ", "Good", "True" } : new string[3] { "Sad", "Good", "True" };
            Color color = Constants.characterLabelColorList[int.Parse(characterId)];
            _gauge.Init(new List<string>(labels), new List<int>(new int[3]
            {
                routeNodeModel.loveNormalThreshold,
                routeNodeModel.loveHappyThreshold,
                routeNodeModel.loveMax
            }), routeNodeModel.love, routeNodeModel.love, color, color, color);
        }

        /// <summary>
        /// Taps are ignored while dragging or with no current route. y - x above 355 / √2 (about
        /// 251) steps to the previous route, x - y above it steps to the next, and taps near the y
        /// = x diagonal do nothing. The inequality checks skip a step when wrapping returns the
        /// same index, as with a single route, where Index(0 - 1) is 0. Example: point (0, 300)
        /// gives y - x = 300 &gt; 251, so the index moves back by one.
        /// </summary>
        public override void OnTapped()
        {
            if (!isDragging && 0 <= _currentIndex)
            {
                Vector2 point = CameraSet.TappedLocalPoint(gameObject);
                if (355f / Mathf.Sqrt(2f) < point.y - point.x)
                {
                    if (_currentIndex != Index(_currentIndex - 1))
                    {
                        _currentIndex = Index(_currentIndex - 1);
                        Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.ROUTE_CHANGE.alias());
                        UpdatePosition(_currentIndex);
                        UpdateLabel(_currentIndex);
                        UpdateGauge(_currentIndex);
                    }
                }
                else if (355f / Mathf.Sqrt(2f) < point.x - point.y && _currentIndex != Index(_currentIndex + 1))
                {
                    _currentIndex = Index(_currentIndex + 1);
                    Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.ROUTE_CHANGE.alias());
                    UpdatePosition(_currentIndex);
                    UpdateLabel(_currentIndex);
                    UpdateGauge(_currentIndex);
                }
            }
        }

        /// <summary>
        /// Hides the arrows, scrolls by -3000, moves the title and gauge out to (-750, -420) and
        /// (750, 420), and starts CloseTransition on every other route without waiting. The
        /// coroutine finishes when the current route's FocusTransition does, or at once with no
        /// current route. instant makes every move take zero time.
        /// </summary>
        public IEnumerator FocusCurrentRouteTransition(bool instant = false)
        {
            _leftArrow.gameObject.SetActive(false);
            _rightArrow.gameObject.SetActive(false);
            _slope.ScrollBy(-3000f, instant ? 0f : _duration);
            _routeTitle.transform.DOLocalMove(new Vector3(-750f, -420f, 0f), instant ? 0f : _duration);
            _gauge.transform.DOLocalMove(new Vector3(750f, 420f, 0f), instant ? 0f : _duration);
            for (int i = 0; i < _routeList.Count; i++)
            {
                if (i == _currentIndex)
                {
                    continue;
                }
                StartCoroutine(_routeList[i].CloseTransition(instant));
            }
            // The gauge is reactivated only when UpdateGauge decided the current route shows one.
            if (0 <= _currentIndex && _needGauge)
            {
                _gauge.gameObject.SetActive(true);
            }
            if (0 <= _currentIndex)
            {
                yield return StartCoroutine(_routeList[_currentIndex].FocusTransition(instant));
            }
        }

        /// <summary>
        /// Shows the arrows, scrolls by +3000, returns the title and gauge to (-350, -20) and (350,
        /// 20), and starts NewtralTransition on every route. Completion is a fixed wait of
        /// _duration, not the route coroutines.
        /// </summary>
        public IEnumerator BlurCurrentRouteTransition(bool instant = false)
        {
            // This sets the GameObject active state, separate from the sprite enabled flag set in
            // Init, so an arrow disabled there stays hidden.
            _leftArrow.gameObject.SetActive(true);
            _rightArrow.gameObject.SetActive(true);
            _slope.ScrollBy(3000f, instant ? 0f : _duration);
            _routeTitle.transform.DOLocalMove(new Vector3(-350f, -20f, 0f), instant ? 0f : _duration);
            _gauge.transform.DOLocalMove(new Vector3(350f, 20f, 0f), instant ? 0f : _duration);
            for (int i = 0; i < _routeList.Count; i++)
            {
                StartCoroutine(_routeList[i].NewtralTransition(instant));
            }
            if (0 <= _currentIndex && _needGauge)
            {
                _gauge.gameObject.SetActive(true);
            }
            if (!instant)
            {
                yield return new WaitForSeconds(_duration);
            }
        }

        /// <summary>
        /// Makes the same moves as BlurCurrentRouteTransition, except that the scroll goes by
        /// -3000, the opposite of CloseAllRouteTransition's +3000.
        /// </summary>
        public IEnumerator OpenAllRouteTransition(bool instant = false)
        {
            _leftArrow.gameObject.SetActive(true);
            _rightArrow.gameObject.SetActive(true);
            _slope.ScrollBy(-3000f, instant ? 0f : _duration);
            _routeTitle.transform.DOLocalMove(new Vector3(-350f, -20f, 0f), instant ? 0f : _duration);
            _gauge.transform.DOLocalMove(new Vector3(350f, 20f, 0f), instant ? 0f : _duration);
            for (int i = 0; i < _routeList.Count; i++)
            {
                StartCoroutine(_routeList[i].NewtralTransition(instant));
            }
            if (0 <= _currentIndex && _needGauge)
            {
                _gauge.gameObject.SetActive(true);
            }
            if (!instant)
            {
                yield return new WaitForSeconds(_duration);
            }
        }

        /// <summary>
        /// Hides the arrows, scrolls by +3000 and moves the title and gauge to the same outer
        /// positions as FocusCurrentRouteTransition. It closes every route, the current one
        /// included, always hides the gauge, and then waits _duration unless instant.
        /// </summary>
        public IEnumerator CloseAllRouteTransition(bool instant = false)
        {
            _leftArrow.gameObject.SetActive(false);
            _rightArrow.gameObject.SetActive(false);
            _slope.ScrollBy(3000f, instant ? 0f : _duration);
            _routeTitle.transform.DOLocalMove(new Vector3(-750f, -420f, 0f), instant ? 0f : _duration);
            _gauge.transform.DOLocalMove(new Vector3(750f, 420f, 0f), instant ? 0f : _duration);
            for (int i = 0; i < _routeList.Count; i++)
            {
                StartCoroutine(_routeList[i].CloseTransition(instant));
            }
            _gauge.gameObject.SetActive(false);
            if (!instant)
            {
                yield return new WaitForSeconds(_duration);
            }
        }
    }
}
