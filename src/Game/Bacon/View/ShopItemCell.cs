/*
 * List cell for a shop item. SetModel stores the model and shows its name and price, and the buy
 * button reports the cell through onPurchasedItem.
 */
using UnityEngine;
using Game.Model;

namespace Game.Bacon.View
{
using Engine.Platform.Unity.NGUI.ListView;

public class ShopItemCell : ListViewCell
{
	private ShopItemModel _model;
  [SerializeField]
  private UIButton _button;
  public UISprite iconSprite;
  public UILabel titleLabel;
  public UILabel overviewLabel;
  public UILabel expirationLabel;
  public UIButton buyButton;

  public System.Action<ShopItemCell> onPurchasedItem;

	private ShopItemCell() {}

  private void Awake ()
  {
    if( buyButton != null ){
      // Registered once, when the cell wakes.
      buyButton.onClick.Add( new EventDelegate( OnPurchased ) );
    }
  }

  public void SetModel( ShopItemModel model )
	{
		_model = model;
    UpdateCell();
	}

  public ShopItemModel model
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

	public void UpdateCell()
	{
    SetText( titleLabel, _model.name );
    // The price is shown with a yen sign, in the label named for expiration.
    SetText( expirationLabel, "¥" + _model.price );
	}

  public void OnPurchased()
  {
    if( onPurchasedItem != null ){
      onPurchasedItem( this );
    }
	}
}

}
