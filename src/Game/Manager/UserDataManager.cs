/*
 * Holds the player's server-side models and the device-local flags kept in PlayerPrefs. The lazily
 * built instance subscribes once to ModelManager's success event. Each successful load then
 * replaces the user model from the response's "user" node and fires userDataListener. The model
 * getters never return null: they create an empty model on first read. Hero names, gitai, review,
 * promotion and tutorial flags are read and written directly through PlayerPrefs under fixed keys.
 */
using UnityEngine;

using ModelSuite;
using Game.Model;
using LitJson;

namespace Game.Manager {
    public class UserDataManager {
        private const string _playerPrefsKeyGitai = "gitai";
		private const string _playerPrefsKeyTutorial = "Tutorial";
		private const string _playerPrefsKeyPromotion = "Promotion";
		private const string _playerPrefsKeyReview = "Review";

		private static UserDataManager _instance;
        private static bool _initialized = false;
        
        private UserModel _userModel;
        private LoginBonusModel _loginBonusModel;
        private UserPresentIndexModel _userPresentIndexModel;
        private InformationIndexModel _informationIndexModel;
        private ShopInfoModel _shopInfoModel;

        public bool informationRead = false;

        //ユーザデータが更新された時に呼ばれる
        public event System.Action userDataListener;
        /// <summary>
        /// Receives the new gitai value each time UpdateGitai stores it.
        /// </summary>
        public event System.Action<bool> gitaiListener;
        /// <summary>
        /// Fired by UpdateUserPresentIndexModel after the present count has been copied into
        /// GameInstance.
        /// </summary>
        public event System.Action presentUpdateListener;

        /// <summary>
        /// Tutorial keys use the member names, not the numbers, so Work gives "Tutorial.Work" and
        /// renaming a member orphans its saved flag.
        /// </summary>
        public enum TutorialType {
			Story = 0,
			Work = 1,
			RomanceGitai = 2,
			Landscape = 3,
			Gitai = 4,
			BoostItem = 5,
			Event = 6
		}

        private UserDataManager() {
        }

        public static UserDataManager instance {
            get {
                if (_instance == null) {
                    _instance = new UserDataManager();
                    // The static _initialized flag makes this subscription happen only once, even
                    // if Initialize is called again.
                    _instance.Initialize();
                }
                
                return _instance;
            }
        }

        public void Initialize() {
			if (_initialized == true)
				return;
			_initialized = true;
			
			ModelManager.Initialize();

			ModelManager.onLoadedSuccess += OnLoadedSuccess;
        }

		/// <summary>
		/// If mapping "user" throws, the exception is logged as a warning and the current user
		/// model stays unchanged.
		/// </summary>
		private void OnLoadedSuccess(JsonData jsonData) {
			try {
				//ユーザデータ設定
				var userModel = JsonMapper.ToObject<UserModel> (jsonData ["user"].ToJson ());
				UpdateUserModel (userModel);

			} catch (System.Exception e) {
				Debug.LogWarning (e.ToString ());
			}
		}

        #region hero name

        public string heroFirstName {
            get {
                // Returns Constants.defaultFirstName until a first name has been saved.
                return PlayerPrefs.GetString("HeroName_First", Constants.defaultFirstName);
            }
            set {
                // Empty values and values longer than five characters are ignored silently; a
                // nine-character name leaves the stored one unchanged.
                if (string.IsNullOrEmpty(value))
                    return;

                //文字数が5文字を超える場合はreturn
                if (5 < value.Length)
                    return;
                
                PlayerPrefs.SetString("HeroName_First", value);
            }
        }

        public string heroLastName {
            get {
                return PlayerPrefs.GetString("HeroName_Last", Constants.defaultLastName);
            }
            set {
                if (string.IsNullOrEmpty(value))
                    return;

                //文字数が5文字を超える場合はreturn
                if (5 < value.Length)
                    return;
                
                PlayerPrefs.SetString("HeroName_Last", value);
            }
        }

        public string heroFullName {
            get {
                return heroLastName + "　" + heroFirstName;
            }
        }
        #endregion

        #region userModel
        public UserModel UpdateUserModel(UserModel userModel) {
            // A null argument is accepted; the userModel getter then builds an empty model on the
            // next read.
            _userModel = userModel;
        
            if( userDataListener != null )
                userDataListener();

            return _userModel;
        }

        public UserModel userModel 
        {
            get {
                if (_userModel == null) {
                    _userModel = new UserModel();
                }

                return _userModel;
            }
        }
        #endregion

        #region LoginBonus

        public LoginBonusModel loginBonusModel {
            get {
                if (_loginBonusModel == null)
                    _loginBonusModel = new LoginBonusModel();
                
                return _loginBonusModel;
            }
        }

        #endregion

        #region userPresentIndexModel
        public UserPresentIndexModel UpdateUserPresentIndexModel(UserPresentIndexModel userPresentIndexModel) {
            _userPresentIndexModel = userPresentIndexModel;

            // A non-null model is required here; the count is copied before listeners run, so
            // handlers see the new value.
            Engine.Common.Singleton<GameInstance>.instance.presentCount = _userPresentIndexModel.PresentListCount;
            
            if (presentUpdateListener != null)
                presentUpdateListener();

            return _userPresentIndexModel;
        }
        
        public UserPresentIndexModel userPresentIndexModel
        {
            get {
                if (_userPresentIndexModel == null)
                    _userPresentIndexModel = new UserPresentIndexModel();
                
                return _userPresentIndexModel;
            }
        }
        #endregion
        
        #region informationIndexModel
        public InformationIndexModel UpdateInformationIndexModel(InformationIndexModel informationIndexModel) {
            _informationIndexModel = informationIndexModel;
            
            return _informationIndexModel;
        }
        
        public InformationIndexModel informationIndexModel
        {
            get {
                if (_informationIndexModel == null)
                    _informationIndexModel = new InformationIndexModel();
                
                return _informationIndexModel;
            }
        }
        #endregion
        
        #region shopInfoModel

        public ShopInfoModel shopInfoModel {
            get {
                if (_shopInfoModel == null)
                    _shopInfoModel = new ShopInfoModel();
                
                return _shopInfoModel;
            }
        }

        #endregion

        #region gitai

		public void UpdateGitai(bool gitai) {
			// Stored as 1 or 0; the gitai getter treats any value other than 1, including a
			// missing key, as false.
			PlayerPrefs.SetInt(_playerPrefsKeyGitai, (gitai) ? 1 : 0);
			
			if( gitaiListener != null )
				gitaiListener(gitai);
		}

		public bool gitai {
			get {
				return (PlayerPrefs.GetInt(_playerPrefsKeyGitai) == 1) ? true : false;
			}
		}
        #endregion

		public string ReviewRequest {
			get {
				// Returns an empty string when nothing has been stored.
				return PlayerPrefs.GetString(_playerPrefsKeyReview, string.Empty);
			}
			set {
				PlayerPrefs.SetString(_playerPrefsKeyReview, value);
			}
		}

		public void SetPromotionRead(string id) {
			// Each promotion has its own key, so id "12" maps to "Promotion.12". Save writes it at
			// once.
			string key = _playerPrefsKeyPromotion + "." + id;
			PlayerPrefs.SetInt (key, 1);
			PlayerPrefs.Save ();
		}
		
		public bool IsPromotionRead(string id) {
			string key = _playerPrefsKeyPromotion + "." + id;
			return (PlayerPrefs.GetInt (key) == 1) ? true : false;
		}

		/// <summary>
		/// The string and enum overloads share keys, so "Story" and TutorialType.Story read and
		/// write the same flag.
		/// </summary>
		public void SetComplete(string typeString, bool flag) {
			string key = _playerPrefsKeyTutorial + "." + typeString;
			PlayerPrefs.SetInt (key, (flag) ? 1 : 0);
			PlayerPrefs.Save ();
		}

		public void SetComplete(TutorialType type, bool flag) {
			string key = _playerPrefsKeyTutorial + "." + type.ToString ();
			PlayerPrefs.SetInt (key, (flag) ? 1 : 0);
			PlayerPrefs.Save ();
		}


		/// <summary>
		/// A tutorial that was never recorded reads as incomplete, because a missing key returns 0.
		/// </summary>
		public bool IsComplete(string typeString) {
			string key = _playerPrefsKeyTutorial + "." + typeString;
			return (PlayerPrefs.GetInt (key) == 1) ? true : false;
		}

		public bool IsComplete(TutorialType type) {
			string key = _playerPrefsKeyTutorial + "." + type.ToString ();
			return (PlayerPrefs.GetInt (key) == 1) ? true : false;
		}
    }
}
