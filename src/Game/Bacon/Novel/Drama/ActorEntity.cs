/*
 * A stage actor made of a swappable body object and an emotion list view, both placed under the
 * "AnimationOffset" child. After either is swapped in, its object is renamed and the animator is
 * rebound. The color setter tints the body textures and the emotion view with full opacity and
 * sends the transparency to the panel alpha instead. While the user's gitai flag is on, it
 * replaces the tint with a fixed colour. A gitai listener registered in Start and removed in
 * OnDestroy reapplies the colour whenever that flag changes.
 */
using System.Collections.Generic;
using Engine.Platform.Unity;
using Game.Manager;
using UnityEngine;

namespace Game.Bacon.Novel.Drama
{
	/// <summary>
	/// アクター生成用API
	/// アクター自身、アクターの表情差分を参照するためのエントリを行っている
	/// </summary>
	public class ActorEntity : Entity
	{
		/// <summary>
		/// emotionプレハブ作成用変数
		/// </summary>
		Transform _root;

		/// <summary>
		/// アクターのエモーション
		/// </summary>
		IEmotionListView _emo;

		/// <summary>
		/// Bodyテクスチャのリスト
		/// </summary>
		[SerializeField, HideInInspector]
		List<UITexture> _bodyList;
		
		/// <summary>
		/// The body object currently attached. The body setter destroys it before adopting a
		/// replacement.
		/// </summary>
		GameObject _currentBody;

		/// <summary>
		/// Resolves the anchor transform, the fader and the emotion view from children. Members
		/// such as fader, AddOption and SetEmo rely on these being found.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			_root = transform.FindChild( "AnimationOffset" );
			_fader = GetComponentInChildren<ActorFader>();
			_emo = GetComponentInChildren<IEmotionListView>();
		}

		/// <summary>
		/// Subscribes to the gitai change event. OnDestroy removes the handler so the event does
		/// not keep calling a destroyed actor.
		/// </summary>
		void Start()
		{
			UserDataManager.instance.gitaiListener += OnGitai;
		}

		void OnDestroy()
		{
			UserDataManager.instance.gitaiListener -= OnGitai;
		}

		/// <summary>
		/// Assigning the stored colour back to itself re-runs the color setter, so the gitai tint
		/// is applied or removed with the new flag.
		/// </summary>
		void OnGitai( bool gitai )
		{
			this.color = color;
		}

		public void AddOption( string key )
		{
			_emo.SetOption( key , true );
		}

		public void RemoveOption( string key )
		{
			_emo.SetOption( key , false );
		}

		public void ToggleOption( string key )
		{
			_emo.ToggleOption( key );
		}

		public void SetEmo( string key )
		{
			_emo.SetEmo( key );
		}

		public bool ContainsEmo( string key )
		{
			return _emo.ContainsEmo( key );
		}

		public bool ContainsOption( string key )
		{
			return _emo.ContainsOption( key );
		}

		/// <summary>
		/// Setting a new emotion list renames its object to "emo" and calls anim.Rebind().
		/// Animation clips address objects by hierarchy path, so this lets them find the new
		/// object.
		/// </summary>
		public IEmotionListView emoList
		{
			get
			{
				return _emo;
			}
			set
			{
				_emo      = value;
				_emo.gameObject.name = "emo";
				anim.Rebind();
			}
		}

		public IEmotionView emotion
		{
			get
			{
				return _emo.emotion;
			}
		}

		public Transform root
		{
			get
			{
				return _root;
			}
		}
		
		/// <summary>
		/// Swapping the body destroys the previous body and parents the new one under _root via
		/// ResetTo. It also caches every UITexture in the new body, inactive ones included, for
		/// colour changes, then names the object "body" and rebinds the animator.
		/// </summary>
		public GameObject body
		{
			set
			{
				if( null != _currentBody )
				{
					Destroy( _currentBody );
				}
				_currentBody = value;

				_currentBody.transform.ResetTo( _root );
				_bodyList = new List<UITexture>( value.GetComponentsInChildren<UITexture>( true ) );

				_currentBody.name = "body";
				anim.Rebind();
			}
		}

		/// <summary>
		/// The getter returns the colour exactly as it was set, while the widgets receive a
		/// modified copy.
		/// </summary>
		public override Color color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
				var c = _color;
				var alpha = c.a;
				// With gitai on, a set colour of (1,1,1,0.8) becomes (0,0,1,0.4), so the panel
				// alpha is 0.4. With gitai off, the panel alpha is 0.8.
				if( UserDataManager.instance.gitai )
				{
					c = new Color( 0.0f , 0.0f , 1.0f , 0.5f );
					c.a *= value.a;
					alpha = c.a;
				}
				// Widget alpha is forced to 1, so only the panel alpha controls how transparent
				// the actor looks.
				c.a = 1.0f;

				foreach( var body in _bodyList )
				{
					body.color = c;
				}
				_emo.color = c;

				_panel.alpha = alpha;
			}
		}

		public override IFader fader
		{
			get
			{
				return _fader;
			}
		}

		public override void Replace( Entity original )
		{
			if( original.GetType() != typeof( ActorEntity ) )
			{
				return;
			}
		}
	}
}
