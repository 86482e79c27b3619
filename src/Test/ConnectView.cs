/*
 * Connection list screen that acts as its own list view data source: one column of fixed-size
 * cells, one per URL entry, each showing its game and asset URLs. Cells are reused through a
 * type-name identifier and cloned from the template cell when one is assigned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Engine.Platform.Unity.NGUI.ListView;

namespace Test
{
	public class ConnectView : MonoBehaviour, IListViewDataSource
	{
	    private List<Dictionary<string,string>> _urlDict;
	    private string _gameUrl; 
		private string _assetUrl;
	    
		private ListView _listView;

		[SerializeField]
		private ConnectViewCell _connectCell;

		[SerializeField]
		UILabel _messageLabel;
		
		public Vector2 origin = new Vector2(0, 0);
		public Vector2 size = new Vector2(640, 1136);
		public Vector2 cellSize = new Vector2(640, 100);

		private void Start()
		{
			StartCoroutine(Init());
		}

		public IEnumerator Init()
		{
			yield break;
		}
		
		private IEnumerator Load()
		{
			yield break;
		}

		public void UpdateView()
		{
			// Refreshes the template cell's label before the list reloads.
			UpdateCurrentURL();
			
			if(_listView != null)
			{
				_listView.ReloadData();
			}
		}
		
		public void UpdateCurrentURL()
		{
			if(_connectCell == null)
			{
				return;
			}

			_connectCell.SetURL(_gameUrl, _assetUrl);
		}
	    
		public Vector2 CellSize(int index)
		{
			return cellSize;
		}
	    
		public int CellCount()
		{
			return _urlDict.Count;
		}
	    
		public int ColumnCount()
		{
			return 1;
		}
	    
		public ListViewCell CellAtIndex(int index)
		{
			return GetCell(index);
		}
	    
		private ListViewCell GetCell(int index)
		{
			string identifier = typeof(ConnectViewCell).ToString();
			// Reuses a queued offscreen cell when one is available. The setup below runs only for
			// newly created cells.
			ConnectViewCell cell = _listView.DequeueReusableCell<ConnectViewCell>(identifier);
			if(cell == null)
			{
				if(_connectCell != null)
				{
					cell = ListViewCell.Create<ConnectViewCell>(_connectCell.gameObject, identifier);
				}
				else
				{
					cell = ListViewCell.Create<ConnectViewCell>(identifier);
				}

				cell.gameObject.layer = gameObject.layer;
				cell.width  = (int)cellSize.x;
				cell.height = (int)cellSize.y;
				cell.clickedAction = OnClicked;
			}
			
			// Each entry needs both a "game" key and an "asset" key, or the dictionary indexer
			// throws.
			cell.SetURL(_urlDict[index]["game"], _urlDict[index]["asset"]);
			
			cell.name = index.ToString();
			
			// Rows alternate shades: even rows use gray 0.4 and odd rows gray 0.5.
			if(index % 2 == 0)
			{
				cell.SetColor(new Color(0.4f, 0.4f, 0.4f)); 
			}
			else
			{
				cell.SetColor(new Color(0.5f, 0.5f, 0.5f));
			}
		    
			return cell;
		}
		
		private void OnClicked(ConnectViewCell cell)
		{
		}

		public void GotoTitle()
		{
            Application.LoadLevel("Game");
		}

		public void GotoDebugLogin()
		{
		}
	}
}
