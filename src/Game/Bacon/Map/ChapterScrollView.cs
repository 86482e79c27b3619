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
    /// <summary>
    /// Carousel of character routes placed on a ring and viewed through a 45-degree tilt; the
    /// selected route sits at the front slot and the others fan around it.
    /// </summary>
    public class ChapterScrollView : InteractionView
    {
        private List<float> _rotate1List = new List<float>(new float[1]);
        private List<float> _rotate2List = new List<float>(new float[2] { 0f, 90f });
        private List<float> _rotate3List = new List<float>(new float[3] { 0f, 90f, -90f });
        private List<float> _rotate4List = new List<float>(new float[4] { 0f, 90f, 180f, -90f });
        /// <summary>
        /// Each list gives the yaw per slot for that route count; slot 0 is the front, and entries
        /// for count n must have exactly n items since Position indexes by slot.
        /// </summary>
        private List<float> _rotate5List = new List<float>(new float[5] { 0f, 72f, 144f, -144f, -72f });
        /// <summary>
        /// Ring radius, matching the 251 offsets used for the prologue route and scroll limits
        /// below.
        /// </summary>
        private float _distant = 251f;
        /// <summary>
        /// Stays -1 when there is no selectable route; every update and tap path checks for a
        /// non-negative value before indexing.
        /// </summary>
        private int _currentIndex = -1;
        private List<ChapterRouteView> _routeList;
        private Dictionary<int, List<float>> _rotateDict;
        [SerializeField]
        private Transform _container;
        [SerializeField]
        private Transform _bgContainer;
        [SerializeField]
        private UISprite _leftArrow;
        [SerializeField]
        private UISprite _rightArrow;
        private Dictionary<string, RouteNodeModel> _modelDict;
        [SerializeField]
        private GameObject _routeTitle;
        [SerializeField]
        private UILabel _routeTitleLabel;
        [SerializeField]
        private RouteGaugeView _gauge;
        private bool _needGauge;
        [SerializeField]
        private float _duration;
        private SlopeScroll _slope;

        protected override void Awake()
        {
            base.Awake();
            _slope = GetComponent<SlopeScroll>();
            _slope.onScroll += delegate(Vector3 v)
            {
                // Scroll offsets arrive in the unrotated frame, so they are turned by -45 degrees
                // to match the tilted layout before being applied to each background.
                v = Quaternion.Euler(0f, 0f, -45f) * v;
                foreach (ChapterRouteView routeList in _routeList)
                {
                    routeList.bg.bgContainer.transform.localPosition = v;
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
        /// Slot i is rotated about Y by the angle for the current route count, then tilted -45
        /// degrees about Z. Example: with 4 routes, slot 1 is yaw 90, so (0,0,251) becomes
        /// (251,0,0) before the tilt.
        /// </summary>
        private Vector3 Position(int i)
        {
            i = Index(i);
            Vector3 vector = new Vector3(0f, 0f, _distant);
            // Throws if the route count has no entry in the table, i.e. zero routes or more than
            // five.
            Quaternion quaternion = Quaternion.Euler(new Vector3(0f, _rotateDict[_routeList.Count][i], 0f));
            vector = quaternion * vector;
            Quaternion quaternion2 = Quaternion.Euler(new Vector3(0f, 0f, -45f));
            return vector = quaternion2 * vector;
        }

        /// <summary>
        /// Wraps any integer, including negatives, into 0..Count-1; for example -1 with 3 routes
        /// gives 2. Count must be non-zero or this divides by zero.
        /// </summary>
        private int Index(int i)
        {
            while (i < 0)
            {
                i += _routeList.Count;
            }
            return i % _routeList.Count;
        }

        public void Init(ChapterMapView scene, string target_character_id, Dictionary<string, RouteNodeModel> routes, StoryAnchorInfoModel current, System.Type bg_transition_type)
        {
            _leftArrow.enabled = false;
            _rightArrow.enabled = false;
            _modelDict = routes;
            _routeList = new List<ChapterRouteView>();
            if (routes == null)
            {
                return;
            }
            MasterModel.CharacterModel characterModel = Engine.Common.Singleton<GameInstance>.instance.masterModel.character[target_character_id];
            int num = 0;
            ChapterRouteView chapterRouteView = null;
            foreach (string key in routes.Keys)
            {
                if (routes[key] == null)
                {
                    continue;
                }
                MasterModel.CharacterModel characterModel2 = Engine.Common.Singleton<GameInstance>.instance.masterModel.character[key];
                if (characterModel2 == null)
                {
                    continue;
                }
                // When the target character is a prologue one, only prologue routes are kept.
                if (characterModel.isPrologue && !characterModel2.isPrologue)
                {
                    continue;
                }
                GameObject gameObject = Resources.Load("Prefabs/Map/Route") as GameObject;
                GameObject gameObject2 = Object.Instantiate(gameObject);
                gameObject2.transform.ResetTo(_container);
                // Counter-rotates the route by +45 degrees so it cancels the -45 degree tilt
                // applied to positions.
                gameObject2.transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
                ChapterRouteView component = gameObject2.GetComponent<ChapterRouteView>();
                component.bg.transform.SetParent(_bgContainer);
                _routeList.Add(component);
                // num counts only non-prologue routes, so _currentIndex is their index in
                // _routeList after the prologue route is removed below.
                if (!characterModel2.isPrologue)
                {
                    if (current != null && target_character_id == key)
                    {
                        _currentIndex = num;
                    }
                    num++;
                }
                else
                {
                    chapterRouteView = component;
                    // The prologue route is parked at a fixed corner instead of a ring slot.
                    gameObject2.transform.localPosition = new Vector3(-251f, -251f, 0f);
                }
                gameObject2.GetComponent<ChapterRouteView>().Init(scene, key, routes[key], current, bg_transition_type);
            }
            // A prologue route alongside real routes is dropped from the carousel; if it is the
            // only route, it stays and is shown in prologue mode without the gauge.
            if (null != chapterRouteView)
            {
                if (0 < num)
                {
                    _leftArrow.enabled = true;
                    _rightArrow.enabled = true;
                    UnityEngine.Object.Destroy(chapterRouteView.bg.gameObject);
                    _routeList.Remove(chapterRouteView);
                    // If the current anchor belongs to the removed prologue route, every remaining
                    // route background is reset to its first panel.
                    if (current != null && current.charaId.ToString() == chapterRouteView.characterId)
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
                    chapterRouteView.bg.SetAsPrologue();
                }
            }
            if (_currentIndex < 0 && 0 < num)
            {
                _currentIndex = 0;
            }
            if (0 <= _currentIndex)
            {
                UpdatePosition(_currentIndex);
                UpdateLabel(_currentIndex);
                UpdateGauge(_currentIndex);
            }
            _slope.min = -251.02533f;
            foreach (ChapterRouteView route2 in _routeList)
            {
                // Route length times about the square root of two, the diagonal extent of the
                // 45-degree tilted route.
                _slope.max = Mathf.Max(_slope.max, (float)route2.length * 1.4142f);
            }
            _container.transform.localPosition = new Vector3(800f, 800f, 0f);
            if (0 < _routeList.Count)
            {
                if (current != null && 0 < current.charaId && 0 <= _currentIndex)
                {
                    // Scrolls so the peek position is in view, stepping 251 per peek and adding
                    // 3000, the same offset the focus and close transitions shift back and forth.
                    _slope.ScrollTo(((float)_routeList[_currentIndex].peek - 1f) * -251f + 3000f, 0f);
                }
                else
                {
                    _slope.ScrollTo(3251f, 0f);
                }
            }
        }

        private void UpdatePosition(int index)
        {
            _routeList[index].transform.DOLocalMove(Position(0), _duration).SetEase(Ease.Linear);
            // The background is placed one unit further along z than its route.
            _routeList[index].bg.transform.DOLocalMove(Position(0) - new Vector3(0f, 0f, -1f), _duration).SetEase(Ease.Linear);
            _routeList[index].alpha = 1f;
            _routeList[index].bg.panel.alpha = 1f;
            // The focused route draws above the others, and only its colliders are enabled so taps
            // reach only that route.
            _routeList[index].depth = 2011;
            _routeList[index].bg.panel.depth = 2006;
            foreach (Collider collider in _routeList[index].GetComponentsInChildren<Collider>(true))
            {
                collider.enabled = true;
            }
            // Walks the other routes in ring order starting after index, so each lands in slot i -
            // index.
            for (int i = index + 1; i < index + _routeList.Count; i++)
            {
                int num = Index(i);
                _routeList[num].transform.DOLocalMove(Position(i - index), _duration).SetEase(Ease.Linear);
                _routeList[num].bg.transform.DOLocalMove(Position(i - index) - new Vector3(0f, 0f, -1f), _duration).SetEase(Ease.Linear);
                _routeList[num].alpha = 0.5f;
                _routeList[num].bg.panel.alpha = 0.5f;
                _routeList[num].depth = 2010;
                _routeList[num].bg.panel.depth = 2005;
                foreach (Collider collider2 in _routeList[num].GetComponentsInChildren<Collider>(true))
                {
                    collider2.enabled = false;
                }
            }
        }

        private void UpdateLabel(int index)
        {
            string text = _routeList[index].characterId;
            MasterModel.CharacterModel characterModel = Engine.Common.Singleton<GameInstance>.instance.masterModel.character[text];
            _routeTitleLabel.text = characterModel.FullNameJp();
            // The character id is parsed as an integer and used as an index into the color list;
            // it must be numeric and within range.
            _routeTitleLabel.color = Constants.characterLabelColorList[int.Parse(text)];
        }

        private void UpdateGauge(int index)
        {
            string text = _routeList[index].characterId;
            string eventType = _routeList[index].eventType;
            bool flag = !string.IsNullOrEmpty(eventType);
            _needGauge = false;
            MasterModel.CharacterModel characterModel = Engine.Common.Singleton<GameInstance>.instance.masterModel.character[text];
            if (!characterModel.isTargetType)
            {
                _gauge.gameObject.SetActive(false);
                return;
            }
            // A route whose loveMax is zero has no gauge.
            if (_modelDict[text].loveMax == 0)
            {
                _gauge.gameObject.SetActive(false);
                return;
            }
            _needGauge = true;
            _gauge.gameObject.SetActive(true);
            RouteNodeModel routeNodeModel = _modelDict[text];
            // Routes with an event type show a blank label in place of the lowest tier.
            string[] list = flag ? new string[3] { " ", "Good", "True" } : new string[3] { "Sad", "Good", "True" };
            Color color = Constants.characterLabelColorList[int.Parse(text)];
            _gauge.Init(new List<string>(list), new List<int>(new int[3]
            {
                routeNodeModel.loveNormalThreshold,
                routeNodeModel.loveHappyThreshold,
                routeNodeModel.loveMax
            }), routeNodeModel.love, routeNodeModel.love, color, color, color);
        }

        public override void OnTapped()
        {
            if (!isDragging && 0 <= _currentIndex)
            {
                Vector2 vector = CameraSet.TappedLocalPoint(base.gameObject);
                // The tap point is compared along the diagonal: y - x beyond 355/sqrt(2), about
                // 251, selects the previous route, and x - y beyond it selects the next. Taps
                // between the two do nothing.
                if (355f / Mathf.Sqrt(2f) < vector.y - vector.x)
                {
                    // With a single route, stepping wraps back to itself, so no sound or update
                    // plays.
                    if (_currentIndex != Index(_currentIndex - 1))
                    {
                        _currentIndex = Index(_currentIndex - 1);
                        Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.ROUTE_CHANGE.alias());
                        UpdatePosition(_currentIndex);
                        UpdateLabel(_currentIndex);
                        UpdateGauge(_currentIndex);
                    }
                }
                else if (355f / Mathf.Sqrt(2f) < vector.x - vector.y && _currentIndex != Index(_currentIndex + 1))
                {
                    _currentIndex = Index(_currentIndex + 1);
                    Engine.Common.Singleton<AudioManagerHolder>.instance.audioManager.PlaySE(SE.ROUTE_CHANGE.alias());
                    UpdatePosition(_currentIndex);
                    UpdateLabel(_currentIndex);
                    UpdateGauge(_currentIndex);
                }
            }
        }

        public IEnumerator FocusCurrentRouteTransition(bool instant = false)
        {
            _leftArrow.gameObject.SetActive(false);
            _rightArrow.gameObject.SetActive(false);
            // Focus and open scroll by -3000, while blur and close scroll by +3000; these calls
            // must stay paired or the scroll offset drifts.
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
            if (0 <= _currentIndex && _needGauge)
            {
                _gauge.gameObject.SetActive(true);
            }
            if (0 <= _currentIndex)
            {
                // Only the focused route's transition is awaited; the close transitions of the
                // other routes run without being waited on.
                yield return StartCoroutine(_routeList[_currentIndex].FocusTransition(instant));
            }
        }

        public IEnumerator BlurCurrentRouteTransition(bool instant = false)
        {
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
            // Unlike the other transitions, closing always hides the gauge regardless of
            // _needGauge.
            _gauge.gameObject.SetActive(false);
            if (!instant)
            {
                yield return new WaitForSeconds(_duration);
            }
        }
    }
}
