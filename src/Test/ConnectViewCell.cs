/*
 * List cell that shows a game URL and an asset URL on two label lines, with a tintable base sprite
 * and a click callback.
 */
using UnityEngine;
using Engine.Platform.Unity.NGUI.ListView;


namespace Test
{
	public class ConnectViewCell : ListViewCell
	{
		
		private string _url;
		private string _asset;
		public string url{ get{ return _url; } }
		public string asset{ get{ return _asset; } }

		public UISprite baseSprite;
		public UILabel urlLabel;
		public System.Action<ConnectViewCell> clickedAction;

		private ConnectViewCell()
		{
			
		}

		public void SetURL(string url, string asset)
		{
			_url = url;
			_asset = asset;
			// Refreshes the label immediately so the stored values and the displayed text stay in
			// step.
			UpdateCell();
		}

		public void SetText(UILabel label, string text)
		{
			if(label != null)
			{
				label.text = text;
			}
		}

		public void SetColor(Color color)
		{
			if(baseSprite != null)
			{
				baseSprite.color = color;
			}
		}
		
		public void OnClick()
		{
			// A click with no callback assigned does nothing.
			if(clickedAction != null)
			{
				clickedAction(this);
			}
		}

		public void UpdateCell()
		{
			SetText(urlLabel, _url + "\n" + _asset);
		}
	}
}
