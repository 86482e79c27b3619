/*
 * Defines the base puzzle block, which places a BlockModel (grid position, id, type, colour,
 * state, rarity, chain flag) and a BlockView (transform, sprites, size, effects) behind IBlock.
 * Most members forward directly: model-backed properties read _model and view-backed ones read
 * _view, without null checks. SetType and SetColor write the model only when one is present, but
 * always update the view. The sprite and effect setters do nothing when no view is attached. The
 * match, change, fall and destroy hooks are empty, the animation hooks return empty DOTween
 * sequences, and chainable is false, so subclasses override what they need.
 */
namespace Game.Bacon.Puzzle.Block
{
	
	using Model = Game.Bacon.Puzzle.Model;
	using View  = Game.Bacon.Puzzle.View;
	using Type  = Game.Bacon.Puzzle.Type;
	using Common = Game.Bacon.Puzzle.Common;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using DG.Tweening;
	
	public abstract class AbstractBlock : IBlock
	{
		/// <summary>
		/// The model and view are assigned separately; getters such as x, type and id dereference
		/// _model directly, so it must be set before they are used.
		/// </summary>
		protected Model.BlockModel _model;
		
		public virtual Model.BlockModel model{
			get{ return this._model; }
			set{ this._model = value; }
		}
		
		protected View.BlockView  _view;
		
		public virtual View.BlockView  view{
			get{ return this._view;  }
			set{ this._view = value; }
		}
		
		protected bool _isLock;


		protected AbstractBlock(){
			
		}

		
		/// <summary>
		/// The transform and the localX and localY values come from the view, so they give the
		/// drawn position rather than the grid cell in x and y.
		/// </summary>
		public Transform transform {
			get {
				return this._view.transform;
			}
		}
		
		public UISprite sprite {
			get {
				return _view.sprite;
			}
		}
		
		public UISprite optionSprite {
			get {
				return _view.optionSprite;
			}
		}
		
		public List<string> spriteNames {
			get {
				return _view.spriteNames;
			}
		}
		
		public virtual bool chainable {
			get {
				return false;
			}
		}
		
		public int x {
			get {
				return this._model.x;
			}
			set {
				this._model.x = value;
			}
		}
		
		public int y {
			get {
				return this._model.y;
			}
			set {
				this._model.y = value;
			}
		}
		
		/// <summary>
		/// Width and height are stored on the view, not the model.
		/// </summary>
		public int width {
			get {
				return this._view.width;
			}
			set {
				this._view.width = value;
			}
		}
		
		public int height {
			get {
				return this._view.height;
			}
			set {
				this._view.height = value;
			}
		}
		
		public Model.ItemRarity rarity {
			get {
				return this._model.rarity;
			}
			set {
				this._model.rarity = value;
			}
		}
		
		public Model.Direction matchableDirection {
			get {
				return this._model.matchableDirection;
			}
			set {
				this._model.matchableDirection = value;
			}
		}
		
		public bool isChained {
			get {
				return this._model.isChained;
			}
			set {
				this._model.isChained = value;
			}
		}
		
		/// <summary>
		/// Up adds one to y and Down subtracts one; for example, a block at (3,4) gives (2,4) for
		/// Left and (3,5) for Up. Any other direction leaves both values at 0 and returns (0,0).
		/// </summary>
		public Vector2 GetPosition(Model.Direction direction) {
			int positionX = 0;
			int positionY = 0;
			
			switch (direction) {
			case Model.Direction.Left:
				positionX = x - 1;
				positionY = y;
				break;
			case Model.Direction.Right:
				positionX = x + 1;
				positionY = y;
				break;
			case Model.Direction.Up:
				positionX = x;
				positionY = y + 1;
				break;
			case Model.Direction.Down:
				positionX = x;
				positionY = y - 1;
				break;
			default:
				break;
			}
			return new Vector2(positionX, positionY);
		}
		
		public float localX {
			get {
				return this._view.transform.localPosition.x;
			}
		}
		
		public float localY {
			get {
				return this._view.transform.localPosition.y;
			}
		}

		
		
		public string id {
			get {
				return _model.id;
			}
			set {
				_model.id = value;
			}
		}
		
		public List<Model.BlockState> states {
			get {
				return _model.states;
			}
		}
		
		public Model.BlockState state {
			get {
				return _model.state;
			}
		}
		
		/// <summary>
		/// Does nothing when no model is attached.
		/// </summary>
		public void SetState(Model.BlockState state) {
			if (_model != null) {
				_model.state = state;
			}
		}
		
		public Type.BlockType type {
			get {
				return _model.type;
			}
		}
		
		/// <summary>
		/// The view is updated even when the model is missing, so a view must be attached.
		/// </summary>
		public void SetType(Type.BlockType type) {
			if (_model != null) {
				_model.type = type;
			}
			_view.SetType(type);
		}
		
		public Type.BlockColor color {
			get {
				return _model.color;
			}
		}
		
		public void SetColor(Type.BlockColor color) {
			if (_model != null) {
				this._model.color = color;
			}
			_view.SetColor(color);
		}
		
		/// <summary>
		/// Toggles the view's GameObject, not just its sprite.
		/// </summary>
		public void SetActive(bool active) {
			if (_view != null) {
				_view.gameObject.SetActive(active);
			}
		}
		
		public void SetSpriteColor(Color color) {
			if (_view != null) {
				_view.SetSpriteColor(color);
			}
		}
		
		public void SetSprite(string spriteName) {
			if (_view != null) {
				_view.SetSprite(spriteName);
			}
		}
		
		public void SetSpriteNames(List<string> spriteNames) {
			if (_view != null) {
				_view.spriteNames = spriteNames;
			}
		}
		
		public void SetOptionSprite(string spriteName) {
			if (_view != null) {
				_view.SetOptionSprite(spriteName);
			}
		}
		
		public void EnableOptionSprite(bool flag) {
			if (_view != null) {
				_view.EnableOptionSprite(flag);
			}
		}
		
		public void SetTransparent(bool flag) {
			if (_view != null) {
				_view.SetTransparent(flag);
			}
		}
		
		public void EnableLabels(bool flag) {
			if (_view != null) {
				_view.EnableLabels(flag);
			}
		}
		
		public void PlaySpriteAnimation() {
			if (_view != null) {
				_view.PlaySpriteAnimation();
			}
		}
		
		public void StopSpriteAnimation() {
			if (_view != null) {
				_view.StopSpriteAnimation();
			}
		}
		
		public void SetEffectSprite(Color color) {
			if (_view != null) {
				_view.SetEffectSprite(color);
			}
		}
		
		public void EnableEffectSprite(bool flag) {
			if (_view != null) {
				_view.EnableEffectSprite(flag);
			}
		}
		
		public void PlayEffectAnimation() {
			if (_view != null) {
				_view.PlayEffectAnimation();
			}
		}
		
		public void StopEffectAnimation() {
			if (_view != null) {
				_view.StopEffectAnimation();
			}
		}
		
		/// <summary>
		/// Empty hook for subclass cleanup before removal.
		/// </summary>
		public virtual void PrepareToDestroy() {
			
		}
		
		public virtual void MatchBlock(Common.MatchDescription description, Action callback = null) {
			
		}

		public virtual void ChangeBlock(Common.MatchDescription description, Action callback = null){
			
		}

		public virtual void FallBlock(Action callback = null) {
			
		}
		
		/// <summary>
		/// Returning an empty sequence lets callers chain or join the result without null checks;
		/// the base never calls the callback.
		/// </summary>
		public virtual Tween ShowAnimation(Action callback = null) {
			return DOTween.Sequence();
		}
		
		public virtual Tween RemoveAnimation(Action callback = null, float delay = 0.0f) {
			return DOTween.Sequence();
		}
		
		public virtual Tween FallAnimation(Action callback = null) {
			return DOTween.Sequence();
		}
		
		/// <summary>
		/// Shows the grid position, type, state and id for logging.
		/// </summary>
		public override string ToString() {
			return string.Format("[AbstractBlock : {0} : {1} : Type = {2} : State = {3} : Id = {4}", x, y, type, state, id);
		}
	}
}
