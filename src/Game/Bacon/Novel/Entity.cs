/*
 * Base for anything placed in a drama scene. It tracks a draw order that sets an optional
 * UIPanel's starting render queue and pushes the object along z, and it carries a type string, a
 * colour, an Animator and a fader for subclasses. Update copies animColor into color whenever
 * animColor changes, so an Animator that keyframes animColor recolours the entity through each
 * subclass's colour setter.
 */
using UnityEngine;
using Engine.Platform.Unity;

namespace Game.Bacon.Novel {
    public class Entity : VelroViaBehaviour {

        protected IFader _fader;

        [HideInInspector][SerializeField]
        private int _order;
        [HideInInspector][SerializeField]
        private int _orderBase;

        [SerializeField]
        protected UIPanel _panel;
        [SerializeField]
        protected Animator _anim;

        [SerializeField]
        public string type;
        
        //カメラアニメーションによって色が変更された場合、内部的な色も変えないようにstartだった関数をupdteで監視
        protected Color _color;
        public Color animColor = new Color(.5f, .5f, .5f, 1); // 外部からの色刺激を監視するのがむつかしかった。基本はinspectorから操作
        private Color _animColorBuffer = new Color(.5f, .5f, .5f, 1);

        /// <summary>
        /// Reuses the last base, so a base set once is kept while only the order changes.
        /// </summary>
        public void SetOrder(int order) {
            SetOrder(order, _orderBase);
        }

        public virtual void SetOrder(int order, int basement) {
            _order = order;
            _orderBase = basement;
            // Example: order 3 with base 3000 gives render queue 3030 and z -30; orders step by
            // 10, so a base offset under 10 stays in its own slot.
            // An effect's entity is added by code and has no panel; its renderers take the order.
            if(null != _panel) _panel.startingRenderQueue = order * 10 + basement;

            Vector3 pos = transform.localPosition;
            // Higher orders get more negative z, 10 units per step.
            pos.z = -order * 10;
            transform.localPosition = pos;
        }

        public virtual int order {
            get {
                return _order;
            }
        }

        public Animator anim {
            get {
                return _anim;
            }
        }

        public virtual Color color {
            get {
                return _color;
            }
            set {
                _color = value;
            }
        }

        protected virtual void Awake() {
            if(null != _panel) {
                // StartAt makes the panel use the startingRenderQueue set by SetOrder instead of
                // NGUI's automatic queue.
                _panel.renderQueue = UIPanel.RenderQueue.StartAt;
            }
        }

        private void Update() {
            // The comparison is against the last copied value, so a colour set directly is kept
            // until animColor itself changes.
            if(_animColorBuffer != animColor) {
                color = animColor;
                _animColorBuffer = animColor;
            }
        }

        /// <summary>
        /// Base auto-property; the subclasses override it, and TextureEntity returns its _fader.
        /// </summary>
        public virtual IFader fader {
            get;
            protected set;
        }

        /// <summary>
        /// Does nothing in the base; TextureEntity overrides it to cross-fade from the entity it
        /// replaces.
        /// </summary>
        public virtual void Replace(Entity original) {
        }
    }
}
