/*
 * List cell for one present. SetModel stores a PresentModel and fills the icon and labels, and the
 * receive button reports the cell back through receivedAction.
 */
using UnityEngine;
using Game.Model;

namespace Game.Bacon.View
{
using Engine.Platform.Unity.NGUI.ListView;

public class PresentBoxCell : ListViewCell
{
	private PresentModel _model;
  [SerializeField]
  private UIButton _button;
  public UISprite iconSprite;
  public UILabel titleLabel;
  public UILabel overviewLabel;
  public UILabel expirationLabel;
  public UIButton receiveButton;

  public System.Action<PresentBoxCell> receivedAction;

	private PresentBoxCell() {}

  protected override void Awake ()
  {
    // The click handler is registered once, when the cell object wakes, so reused cells keep a
    // single subscription.
    if( receiveButton != null ){
      receiveButton.onClick.Add( new EventDelegate( OnReceive ) );
    }
  }

  public void SetModel( PresentModel model )
	{
		_model = model;
    UpdateCell();
	}

  public PresentModel model
  {
    get{ return _model; }
  }

  public void SetButtonTweenTarget( GameObject target )
  {
    if( _button != null ){
      _button.tweenTarget = target;
    }
  }

  public void SetText( UILabel label, string text )
  {
    if( label != null ){
      label.text = text;
    }
  }

	/// <summary>
	/// _model must be set before this runs, because it is read without a null check.
	/// </summary>
	public void UpdateCell()
	{
    if( iconSprite != null ){
      // Uses the present's own image at 80×80 only when the atlas contains it. Otherwise it shows
      // the generic present icon at 50×50.
      if( _model.image != null && iconSprite.atlas.GetSprite(_model.image.value) != null ){
        iconSprite.width = 80;
        iconSprite.height = 80;
        iconSprite.spriteName = _model.image.value;
      }else{
        iconSprite.width = 50;
        iconSprite.height = 50;
        iconSprite.spriteName = "home_btn_present";
      }
    }

    SetText( titleLabel, _model.Title() );
    SetText( overviewLabel, _model.overview );
    SetText( expirationLabel, _model.Expiration() );
	}

  public void OnReceive()
  {
    if( receivedAction != null ){
      receivedAction( this );
  	}
	}
}

}
