/*
 * Tints a character sprite with gitaiColor while the user data manager's gitai flag is on, and
 * with defaultColor otherwise. The flag is applied once in Awake, and the view then follows
 * gitaiListener until OnDestroy unsubscribes it.
 */
using UnityEngine;
using Game.Manager;

namespace Game.Bacon.View {
	public class GitaiView : MonoBehaviour {

		public UISprite  characterSprite;
		public Color defaultColor = Color.gray;
		public Color gitaiColor = Color.red;
             
        /* --- Unity Behaviour --- */

        protected void Awake() {

			if( characterSprite == null ){
				// Falls back to a sprite on the same object; if none is found, every setter skips
				// the sprite.
				characterSprite = GetComponent<UISprite>();
			}

			UserDataManager.instance.gitaiListener         += OnGitaiUpdate; 
			UpdateView();
			
        }
        
        protected void Start() {
            
        }

        protected void OnDestroy() {

			UserDataManager.instance.gitaiListener         -= OnGitaiUpdate;
            
        }

		public void UpdateView(){
			SetGitai(UserDataManager.instance.gitai);
        }

		public void OnGitaiUpdate(bool gitai){
			SetGitai(gitai);
		}

		public void SetSpriteName( string spriteName ){
			if (characterSprite != null) {
				characterSprite.spriteName = spriteName;
			}
		}

		public void SetGitaiColor(Color color){
			gitaiColor = color;
			// Reads the manager's current flag again, so a new colour shows at once while gitai is
			// on.
			UpdateView();
		}

		public void SetGitai(bool flag){
			if (flag) {
				SetTextureColor(gitaiColor);
			} else {
				SetTextureColor(defaultColor);
			}
		}

		private void SetTextureColor(Color color){
			if(characterSprite != null){
				characterSprite.color = color;
			}
		}
	}
}
