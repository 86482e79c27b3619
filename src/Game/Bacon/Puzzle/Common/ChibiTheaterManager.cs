/*
 * Loads, on first use, a dictionary from the "chibi_theater" text asset, which LitJson maps to
 * models keyed by character id. It then returns the model for a given id.
 */
using System.Collections.Generic;
using Game.Bacon.Puzzle.Model;
using Engine.Common;
using LitJson;

namespace Game.Bacon.Puzzle.Common
{
		/// <summary> ミニシアター </summary>
		public class ChibiTheaterManager : Singleton<ChibiTheaterManager>
		{
				private bool _initialized;
				private Dictionary<string, ChibiTheaterModel> _chibiTheaterList;

				private ChibiTheaterManager ()
				{
						// Init is also called from GetChibiTheater, but the _initialized flag
						// means the asset is read only once.
						Init ();
				}

				public void Init ()
				{
						if (_initialized)
								return;

						// The flag is set before loading, so even a missing asset is not looked
						// for again.
						_initialized = true;
						var asset = GameInstance.instance.assetPool.Fetch ("chibi_theater").asset as UnityEngine.TextAsset;
						if (asset != null) {
								_chibiTheaterList = JsonMapper.ToObject<Dictionary<string, ChibiTheaterModel>> (asset.text);
						} else {
								// A missing asset leaves an empty dictionary, so every lookup
								// falls through to a default model.
								_chibiTheaterList = new Dictionary<string, ChibiTheaterModel> ();
						}
				}

		/// <summary> ミニシアターのモデルを返す </summary>
		public ChibiTheaterModel GetChibiTheater(string charaId)
		{
			Init ();
			if (_chibiTheaterList.ContainsKey (charaId))
				return _chibiTheaterList [charaId];
			// An unknown id gets a new default model instead of null; that model is not stored.
			return new ChibiTheaterModel ();
		}
	}
}
