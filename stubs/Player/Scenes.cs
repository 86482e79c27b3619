// Stand-in for the game's Unity scenes (Unity is not available here): the player knows, for each scene
// the game loads by name, only which root components stand at which object paths; placeholders fill
// the rest (see PLAN.md). A name that is no scene but a MonoBehaviour type of the game (a debug
// component such as `TestTune`) loads as a scene holding just that component.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Engine.Platform.Unity;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Game;
using Game.Bacon.View;
using Game.Scene;
using UnityEngine;
using UnityEngine.StandIn;

namespace StandIn.Player
{
	public static class Scenes
	{
		/// <summary>The screens of the scene "Game" (the scene-flow table): scene path under /Game and the view at the
		/// root of its prefab, Resources "Scenes/" + the path's last segment.</summary>
		static readonly KeyValuePair<string, Type>[] screens =
		{
			Screen<TitleView>("Title"), Screen<InitialLoadView>("InitialLoad"), Screen<HomeView>("Home"),
			Screen<LoginBonusView>("LoginBonus"), Screen<ChapterMapView>("ChapterMap"),
			Screen<EpisodeMapView>("ChapterMap/EpisodeMap"), Screen<StoryView>("Story"), Screen<SingleEvent>("SingleEvent"),
			Screen<ExtraView>("Extra"), Screen<ExtraAlbumView>("Extra/Album"), Screen<ExtraProfileView>("Extra/Profile"),
			Screen<ExtraMiniEpisodeView>("Extra/MiniEpisode"), Screen<ItemShopView>("ItemShop"), Screen<WorkTopView>("WorkTop"),
			Screen<WorkPlayView>("Work"), Screen<WorkResultView>("WorkResult"),
		};

		static KeyValuePair<string, Type> Screen<T>(string path) { return new KeyValuePair<string, Type>(path, typeof(T)); }

		/// <summary>Adds the game's scenes to Runtime.scenes and its prefabs to Runtime.prefabProvider.</summary>
		public static void Register()
		{
			Runtime.scenes["Game"] = BuildGame;
			// The debug scenes boot the game too (GameMain), for the asset pool and the audio manager they use.
			Runtime.scenes["Test_Root"] = () => DebugScene(typeof(TestRoot), null);
			// Test_Novel's loader lists the server's scenario folder and runs a chosen file; NovelDebug runs its drama
			// interpreter on the scripts the scene gives it.
			Runtime.scenes["Test_Novel"] = () => NovelDebugScene(typeof(NovelDebugLoad), go =>
			{
				go.GetComponent<NovelDebugLoad>().listfile = "list_dir.php";
				NovelPrefabs.Assign(go.GetComponent<NovelDebugLoad>());
			});
			Runtime.scenes["NovelDebug"] = () => NovelDebugScene(typeof(NovelDebug), go => NovelPrefabs.AssignScripts(go.GetComponent<NovelDebug>()));
			Runtime.scenes["Test_Sound"] = () => DebugScene(typeof(SoundDebug), null);
			// elranix_test runs its `text` in its `ip`: an InterpreterExtTest beside it and a script of that one's commands.
			Runtime.scenes["elranix_test"] = () => Runtime.BuildObject("/elranix_test", go => go.GetComponent<elranix_test>().text =
				new TextAsset("elranix_test", Encoding.UTF8.GetBytes("test\ncoroutine_test\nhogea\ta\nhogeb\tb\nhogec\tc\nend\n")),
				typeof(elranix_test), typeof(InterpreterExtTest));
			// SceneSuite's scene buttons: nested scenes /Example, /Example/A and /Example/A/B, each of the first two holding
			// a GotoButton to the next (Enter, Next), and a Back, Foward and Parent button.
			Runtime.scenes["SceneButtons"] = () =>
			{
				foreach (var path in new[] { "/Example", "/Example/A", "/Example/A/B" })
					Runtime.BuildObject(path, go => go.GetComponent<SceneSuite.SceneObject>().scenePath = path, typeof(SceneSuite.SceneObject));
				Runtime.BuildObject("/Example/Enter", go => go.GetComponent<SceneSuite.GUI.GotoButton>().scenePath = "./A", typeof(SceneSuite.GUI.GotoButton));
				Runtime.BuildObject("/Example/A/Next", go => go.GetComponent<SceneSuite.GUI.GotoButton>().scenePath = "./B", typeof(SceneSuite.GUI.GotoButton));
				Runtime.BuildObject("/Back", typeof(SceneSuite.GUI.BackButton));
				Runtime.BuildObject("/Foward", typeof(SceneSuite.GUI.FowardButton));
				Runtime.BuildObject("/Parent", typeof(SceneSuite.GUI.ParentButton));
			};
			var prefabs = new Dictionary<string, GameObject>();
			Runtime.prefabProvider = path =>
			{
				GameObject prefab;
				if (!prefabs.TryGetValue(path, out prefab) || prefab == null)
				{
					Type[] root = PrefabRoot(path);
					prefab = PrefabData.Build(path) ?? (root != null ? Runtime.BuildPrefab(path.Substring(path.LastIndexOf('/') + 1), root) : null);
					if (prefab == null) return null;
					if (root != null && typeof(SceneSuite.SceneObject).IsAssignableFrom(root[0]))   // a screen: its objects are on the layer "UI",
					{                                                                                // its scene path is set (SceneObject.Awake reads it)
						foreach (var t in prefab.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = LayerMask.NameToLayer("UI");
						((SceneSuite.SceneObject)prefab.GetComponent(root[0])).scenePath = "/Game/" + Array.Find(screens, e => e.Value == root[0]).Key;
						if (root[0] == typeof(WorkTopView)) WorkPrefabs.AddBoostItemButtons(prefab);
						if (root[0] == typeof(ItemShopView)) JoinItemShop(prefab.GetComponent<ItemShopView>());
						if (root[0] == typeof(StoryView)) NovelPrefabs.Assign(prefab.GetComponent<StoryView>());
						if (root[0] == typeof(ExtraMiniEpisodeView)) NovelPrefabs.Assign(prefab.GetComponent<ExtraMiniEpisodeView>());
					}
					foreach (var gauge in prefab.GetComponentsInChildren<Game.Bacon.Map.RouteGaugeView>(true)) PrefabData.JoinGauge(gauge);
					prefabs[path] = prefab;
				}
				return prefab;
			};
		}

		/// <summary>The scene "Game": GameMain (its Awake boots the game), the UI cameras on the layers "UI" and
		/// "DialogUI", the overlays, RootView at /Game and a SceneObjectProxy for each screen, all beside each other
		/// under /Game (a proxy hides itself on waking, so one placed under another would never wake).</summary>
		static void BuildGame()
		{
			Runtime.BuildObject("/GameMain", typeof(GameMain));
			Runtime.BuildObject("/MobileAppTracker", typeof(MobileAppTracker));
			Runtime.BuildObject("/UI Root", typeof(UIRoot), typeof(UIResolution));
			Camera("/UI Root/Camera", "UI");
			Camera("/UI Root/DialogCamera", "DialogUI");
			Runtime.BuildObject("/UI Root/Background", typeof(BackgroundView));
			Runtime.BuildObject("/UI Root/Header", go => PrefabData.AddHeaderSprites(go.GetComponent<HeaderView>()), typeof(HeaderView));
			Runtime.BuildObject("/UI Root/Footer", typeof(FooterView));
			Runtime.BuildObject("/UI Root/Loading", typeof(LoadingView));
			Runtime.BuildObject("/UI Root/ContentFade", typeof(ContentFade));
			Runtime.BuildObject("/UI Root/DialogCamera/Dialog", typeof(DialogView)).layer = LayerMask.NameToLayer("DialogUI");
			Runtime.BuildObject("/Game", go => go.GetComponent<RootView>().scenePath = "/Game", typeof(RootView), typeof(UIPanel));
			foreach (var screen in screens)
			{
				string path = "/Game/" + screen.Key;
				Runtime.BuildObject("/Game/" + screen.Key.Substring(screen.Key.LastIndexOf('/') + 1), go =>
				{
					var proxy = go.GetComponent<SceneObjectProxy>();
					proxy.scenePath = path;
					proxy.prefabPath = "Scenes/" + screen.Key.Substring(screen.Key.LastIndexOf('/') + 1);
					proxy.autoDestroy = true;   // a screen is destroyed when left and built fresh on the next visit
				}, typeof(SceneObjectProxy));
			}
		}

		static void DebugScene(Type debug, Action<GameObject> configure) { DebugScene(debug, "/", configure); }

		/// <summary>A novel debug scene: its component stands under a UI root with the UI camera, which it sets up for the
		/// episode it runs, and the dialog view the backlog opens in.</summary>
		static void NovelDebugScene(Type debug, Action<GameObject> configure)
		{
			Runtime.BuildObject("/UI Root", typeof(UIRoot), typeof(UIResolution));
			Camera("/UI Root/Camera", "UI");
			Runtime.BuildObject("/UI Root/Dialog", typeof(DialogView));
			DebugScene(debug, "/UI Root/", configure);
		}

		static void DebugScene(Type debug, string parent, Action<GameObject> configure)
		{
			Runtime.BuildObject("/GameMain", typeof(GameMain));
			Runtime.BuildObject(parent + debug.Name, configure, debug);
		}

		static void Camera(string path, string layer)
		{
			Runtime.BuildObject(path, go => go.layer = LayerMask.NameToLayer(layer), typeof(Camera), typeof(UICamera), typeof(CameraInstance));
		}

		/// <summary>Dialogs whose content is no class named after them: the components at the root of their prefab.</summary>
		static readonly Dictionary<string, Type[]> dialogRoots = new Dictionary<string, Type[]>
		{
			{ "ChangeName", new[] { typeof(InputUserNameDialogContent) } },
			{ DialogContentType.PresentBox, new[] { typeof(DialogContent), typeof(PresentBoxView) } },
			{ DialogContentType.Information, new[] { typeof(DialogContent), typeof(InformationView) } },
			{ DialogContentType.AddDiamond, new[] { typeof(DialogContent), typeof(ShopListView) } },
			{ DialogContentType.StoryUpdateLileDialogContent, new[] { typeof(Game.Bacon.Novel.StoryUpdateLikeDialogContent) } },   // the prefab is named so
			{ "EventList", new[] { typeof(Game.Bacon.View.Home.EventListContent), typeof(InclusionWidgetSize) } },
		};

		/// <summary>The components at the root of a prefab the game loads from Resources: a screen's view, the dialog
		/// frame, or a dialog content (the DialogContent class named after the content, with or without
		/// "DialogContent" appended, or as dialogRoots gives, else the plain DialogContent). Null for any other path: the game gets a blank placeholder.</summary>
		static Type[] PrefabRoot(string path)
		{
			foreach (var screen in screens)
				if (path == "Scenes/" + screen.Key.Substring(screen.Key.LastIndexOf('/') + 1)) return new[] { screen.Value };
			if (!path.StartsWith(DialogFactory.PrefabPath, StringComparison.Ordinal)) return null;
			string name = path.Substring(DialogFactory.PrefabPath.Length);
			if (name == DialogFactory.FrameName) return new[] { typeof(Dialog) };
			Type[] root;
			if (dialogRoots.TryGetValue(name, out root)) return root;
			foreach (var type in typeof(DialogContent).Assembly.GetTypes())
				if ((type.Name == name + "DialogContent" || type.Name == name) && typeof(DialogContent).IsAssignableFrom(type)) return new[] { type };
			return new[] { typeof(DialogContent) };
		}

		/// <summary>What the ItemShop prefab joins beyond its root: the pack grid, in the scroll view, carries the
		/// UICenterOnChild (NGUI centres on the children of the object it is on).</summary>
		static void JoinItemShop(ItemShopView view)
		{
			Func<string, FieldInfo> field = name => typeof(ItemShopView).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
			var grid = (UIGrid)field("_itemPackGrid").GetValue(view);
			grid.transform.SetParent(((UIScrollView)field("_itemPackScrollView").GetValue(view)).transform, false);
			UnityEngine.Object.DestroyImmediate(((Component)field("_itemPackSnapping").GetValue(view)).gameObject);
			field("_itemPackSnapping").SetValue(view, grid.gameObject.AddComponent<UICenterOnChild>());
		}

		/// <summary>When `name` is not in the table but names a MonoBehaviour type of the game, registers a scene
		/// holding just that component (on an object of that name, built as from scene data). True when it did.</summary>
		public static bool AddComponentScene(string name)
		{
			if (string.IsNullOrEmpty(name) || Runtime.scenes.ContainsKey(name)) return false;
			Type type = FindGameBehaviour(name);
			if (type == null) return false;
			Runtime.scenes[name] = () => Runtime.BuildObject("/" + name, type);
			return true;
		}

		static Type FindGameBehaviour(string name)
		{
			var entry = Assembly.GetEntryAssembly();
			if (entry != null)
				foreach (var reference in entry.GetReferencedAssemblies())
					try { Assembly.Load(reference); } catch (Exception) { }
			try { Assembly.Load("Game"); } catch (Exception) { }
			var standIns = typeof(MonoBehaviour).Assembly;
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly == standIns || assembly.IsDynamic) continue;
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (var t in types)
					if (t != null && t.Name == name && !t.IsAbstract && !t.ContainsGenericParameters && typeof(MonoBehaviour).IsAssignableFrom(t))
						return t;
			}
			return null;
		}
	}
}
