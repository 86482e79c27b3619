/*
 * Lists the user's presents in a single-column NGUI list view and posts receive requests for one
 * present or for all of them. The list has a spacer at each end. When there is more than one
 * present, it also has a receive-all button after the top spacer and another before the bottom
 * one. GetCellType, CellCount and GetModel must agree on this layout. A receive disables dialog
 * input, posts through the loading view and updates the user data and the home model. It then
 * shows a result popup that reopens the present box.
 */
using UnityEngine;
using System.Collections;
using Game.Model;

namespace Game.Bacon.View
{
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.ListView;
using Engine.Platform.Unity.NGUI.Dialog;
using Game.Manager;
using System.Collections.Generic;

public class PresentBoxView : MonoBehaviour, IListViewDataSource
{
  private const string _cellPrefabPath = "Prefabs/ListView/PresentBoxCell";
  private const string _buttonPrefabPath = "Prefabs/ListView/PresentBoxReceiveCell";

  private GameObject _cellPrefab;
  private GameObject _buttonPrefab;

  private ListView _listView;
  private UserPresentIndexModel _model;

  /// <summary>
  /// Kinds of row: a present, a receive-all button, or an empty spacer.
  /// </summary>
  private enum CellType
  {
    Box,
    Button,
    Space
  }

  /// <summary>
  /// Row heights for each kind. All rows share the 560 width that is also used for the list rect.
  /// </summary>
  Vector2 cellSize   = new Vector2(560, 120);
  Vector2 buttonSize = new Vector2(560, 60);
  Vector2 spaceSize  = new Vector2(560, 20);

  [SerializeField]
  private DialogContent _dialog;

  [SerializeField]
  private UILabel _emptyLabel;

  private void Start()
  {
    StartCoroutine(Init());
  }

  /// <summary>
  /// Builds the list view under this object, loads the cell prefabs from Resources and then fills
  /// the list. It runs once, from Start.
  /// </summary>
  public IEnumerator Init()
  {
    _model = UserDataManager.instance.userPresentIndexModel;

    _listView = ListView.Create(gameObject);
    _listView.gameObject.layer = gameObject.layer;
		_listView.name = GetType().Name;
    _listView.depth = 4100;
    _listView.loadBufferRow = 3;
    _listView.margin = new Vector2(0, 20);
    _listView.SetRect(0, -7, (int)cellSize.x, 800);

		_listView.alpha = 1;

		_listView.dataSource = this;

    _cellPrefab   = Resources.Load(_cellPrefabPath) as GameObject;
    _buttonPrefab = Resources.Load(_buttonPrefabPath) as GameObject;

    if( _dialog != null ){
      // Resizes the dialog's content panel to the same height as the list.
      _dialog.dialog.contentPanel.SetRect( 0, -7, 682, 800 );
    }

    UICameraSet.EnableDialogUI(true);

    UpdateView();

		yield break;
	}

  public void UpdateView()
  {
    // With no presents, the list is not reloaded and only the empty label is shown.
    if( _model.present.Count > 0 ){
      if( _listView != null ){
        _listView.ReloadData();
      }
      ShowEmptyLabel(false);

    }else{
      ShowEmptyLabel(true);
    }
  }

  private void ShowEmptyLabel( bool flag )
  {
    if( _emptyLabel == null ){
      return;
    }

    _emptyLabel.gameObject.SetActive(flag);
  }

  /// <summary>
  /// Maps a list index to a present by skipping the rows above it. One present has only the top
  /// spacer (index 1 gives present 0). More presents also have a button row (index 2 gives present
  /// 0).
  /// </summary>
  private PresentModel GetModel( int index )
  {
    int realIndex = 0;
    if( _model.present.Count == 1 ){
      realIndex = index - 1;
    }else{
      realIndex = index - 2;
    }

    if( _model.present.Count < realIndex ){
      Debug.LogWarning("index over.");
      return null;
    }
    return _model.present[realIndex];
  }

  private CellType GetCellType( int index )
  {
    // Example with three presents: CellCount is 7, indices 0 and 6 are spacers, 1 and 5 are
    // buttons, and 2 to 4 are presents 0 to 2. With one present, index 1 is that present between
    // two spacers.
    if( index == 0 || index == CellCount() - 1 ){
      return CellType.Space;
    }else if( _model.present.Count == 1 ){
      return CellType.Box;
    }else if( index == 1 || index == CellCount() - 2 ){
      return CellType.Button;
    }else{
      return CellType.Box;
    }
  }

	public Vector2 CellSize(int index)
	{
    CellType cellType = GetCellType(index);
    switch( cellType )
    {
      case CellType.Button:
        return buttonSize;
      case CellType.Space:
        return  spaceSize;
      default:
        return cellSize;
    }
	}

	public int CellCount()
	{
    // Returns 0 until Init has assigned the model.
    if( _model == null ){
      return 0;
    }

    if( _model.present.Count == 1 ){
      return _model.present.Count + 2; // + space * 2
    }else{
      return _model.present.Count + 2 + 2; // + space * 2, + button * 2;
    }
	}

	public int ColumnCount()
	{
  	return 1;
	}

	public ListViewCell CellAtIndex(int index)
	{
    CellType cellType = GetCellType(index);
    switch( cellType )
    {
      case CellType.Button:
        return ReceiveButton();
      case CellType.Space:
        return SpaceCell();
      default:
        return ResuseCell(index);
    }

	}

  private ListViewCell ResuseCell(int index = 0 )
  {
    string cellId = typeof( PresentBoxCell ).ToString();
    // Cells are pooled under their type name. A new cell is created from the prefab, or as a bare
    // cell if the prefab failed to load.
    var cell = _listView.DequeueReusableCell<PresentBoxCell>( cellId );

    if( cell == null ){
      if( _cellPrefab != null ){
        cell = ListViewCell.Create<PresentBoxCell>( _cellPrefab, cellId );
      }else{
        cell = ListViewCell.Create<PresentBoxCell>( cellId );
      }
      cell.gameObject.layer = gameObject.layer;
      cell.width = (int)CellSize(index).x;
      cell.height = (int)CellSize(index).y;
      // The receive handler is attached only when a cell is created, so a dequeued cell is never
      // subscribed twice. Its model is replaced on every call.
      cell.receivedAction += OnReceive;
    }

    cell.name = "cell_" + index;
    cell.SetModel( GetModel(index) );

    return cell;
  }

  private ListViewCell ReceiveButton()
  {
    string cellId = "ReceiveButton";
    var cell = _listView.DequeueReusableCell<ListViewCell>( cellId );

    if( cell == null ){
      if( _buttonPrefab != null ){
        cell = ListViewCell.Create<ListViewCell>( _buttonPrefab, cellId );
      }else{
        cell = ListViewCell.Create<ListViewCell>( cellId );
      }
      cell.gameObject.layer = gameObject.layer;
      cell.width = (int)buttonSize.x;
      cell.height = (int)buttonSize.y;
      // Taps on the receive-all button go to OnTapped, which receives every present in the index
      // model.
      cell.tappedAction += OnTapped;

      cell.name = "button";
    }
    return cell;
  }

  private ListViewCell SpaceCell()
  {
    string cellId = "NullListViewCell";
    var cell = _listView.DequeueReusableCell<ListViewCell>( cellId );

    if( cell == null ){
      cell = ListViewCell.Create<ListViewCell>( cellId );
      cell.gameObject.layer = gameObject.layer;
      cell.width = (int)spaceSize.x;
      cell.height = (int)spaceSize.y;

      cell.name = "space";
    }
    return cell;
  }

  /// <summary>
  /// Dialog input stays disabled until the post coroutine finishes.
  /// </summary>
  private void OnTapped( Object cell )
  {
    UICameraSet.EnableDialogUI(false);

    StartCoroutine(MultiReceive(_model));
  }

  public void OnReceive( PresentBoxCell cell )
  {
    UICameraSet.EnableDialogUI(false);

    StartCoroutine(Receive( cell.model ));
  }

  private IEnumerator Receive( PresentModel model )
  {
    var postModel = new UserPresentIndexPostModel( model );
    // Input is restored after the post, whether it succeeded or not.
    yield return StartCoroutine(Post(postModel));
    UICameraSet.EnableDialogUI(true);

    if( postModel.IsSuccess() == false ){
      yield break;
    }

		UserDataManager.instance.UpdateUserPresentIndexModel(postModel);

    // A successful post that received nothing shows the server's messages instead of the
    // confirmation.
    if( postModel.received == 0 ){
      ShowErrorTicketMax( postModel.messages );
    }else{
      ShowReceiveMessage( model );
    }
	}

  private IEnumerator MultiReceive( UserPresentIndexModel model )
  {
    // The post model is built from the whole index model for the receive-all request.
    var postModel = new UserPresentIndexPostModel( model );
    yield return StartCoroutine(Post(postModel));
    UICameraSet.EnableDialogUI(true);

    if( postModel.IsSuccess() == false ){
      yield break;
    }

		UserDataManager.instance.UpdateUserPresentIndexModel(postModel);

    if( postModel.received == 0 ){
      ShowErrorTicketMax( postModel.messages );
    }else{
      // The popup shows the count that the server reports as received.
      ShowMultiReceiveMessage( postModel.received );
    }
	}

  private IEnumerator Post( UserPresentIndexPostModel postModel )
  {
    if( _dialog != null ){
      // Dismisses the present box dialog before posting. The success popup's callback pushes a new
      // one.
      _dialog.dialog.Dismiss();
	}
		SingletonBehaviour<LoadingView>.instance.RequestModel(postModel);
		// Flushes only when the loading view has a pending request.
		if (SingletonBehaviour<LoadingView>.instance.HasLoading ()) {
			yield return StartCoroutine (SingletonBehaviour<LoadingView>.instance.Flush ());
		}

		// On success, the boost and release items from the response are copied into the current
		// home model, which is then stored back.
		if (postModel.IsSuccess ()) {
			// HomeIndexModelの取得
			HomeIndexModel newHomeModel = Engine.Common.Singleton<GameInstance>.instance.homeModel;
			newHomeModel.boostItem = postModel.boostItem;
			newHomeModel.releaseItem = postModel.releaseItem;
			Engine.Common.Singleton<GameInstance>.instance.SetHomeModel (newHomeModel);
		}
  }

  private void ShowReceiveMessage( PresentModel model )
  {
    if( model == null ){
      return;
		}
    if( _dialog != null ){
      // Confirm is called on the present dialog before the popup appears. The popup's close
      // callback reopens the present box.
      _dialog.dialog.Confirm();
		}
    string title = "プレゼント開封確認";
    string message = model.Comment();

    DialogStack.instance.PushCommonPopup(title, message, ShowPresentBox);
  }

  private void ShowMultiReceiveMessage( int count )
  {
    if( _dialog != null ){
      _dialog.dialog.Confirm();
		}

    string title = "プレゼント開封確認";
    string message = string.Format("{0}件のプレゼントを受け取りました。", count);

    DialogStack.instance.PushCommonPopup(title, message, ShowPresentBox);
  }

  private void ShowErrorTicketMax( List<string> messages )
  {
    string title = "プレゼント開封確認";
    string message = string.Empty;
    if( messages != null ){
      foreach( var m in messages ){
        // Each message ends with a newline, so the popup shows one message per line.
        message += m + "\n";
      }
    }

    DialogStack.instance.PushCommonPopup(title, message, null);
  }

  private void ShowPresentBox()
  {
    // Pushes a fresh present box dialog and calls OnConfirmPop on it right away.
    var presentBoxDialog = DialogStack.instance.Push(DialogContentType.PresentBox);
    presentBoxDialog.OnConfirmPop();
  }
}

}
