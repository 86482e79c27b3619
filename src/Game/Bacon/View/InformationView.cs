/*
 * Builds the list of notices and events. Start runs Init, which sets up a ListView with this view
 * as its data source, loads every cell prefab, then calls BuildCellInfo and UpdateView.
 * BuildCellInfo flattens the user's information index into _cellDescriptionList once. The ListView
 * then asks CellCount, CellSize and CellAtIndex for rows, which are served by reusing dequeued
 * cells or creating new ones from the prefabs. Event banners go through a texture cache keyed by
 * URL. Tapping a notice fades the list out and opens a detail dialog whose back action fades it in
 * again; tapping an event moves to its scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Engine.Platform.Unity.NGUI;
using Engine.Platform.Unity.NGUI.Dialog;
using Engine.Platform.Unity.NGUI.ListView;
using Game.Bacon.View.Information;
using Game.Manager;
using Game.Model;
using static Game.Model.MasterModel;
using Game.Scene;
using UnityEngine;
using SceneSuite;
using ModelSuite;

namespace Game.Bacon.View
{
    public class InformationView : MonoBehaviour, IListViewDataSource
    {
        /// <summary>
        /// Static description of one cell type: its prefab path, the fixed row size that CellSize
        /// returns, and the prefab, which stays null until LoadPrefab runs in Init.
        /// </summary>
        internal class CellTypeModel
        {
            public CellTypeModel(CellType t, string p, Vector2 s)
            {
                type = t;
                prefabPath = p;
                size = s;
            }

            public CellType type { get; set; }
            public string prefabPath { get; set; }
            public GameObject prefab { get; set; }
            public Vector2 size { get; set; }

            /// <summary>
            /// Resources.Load returns null when the path has no asset, and the as cast also leaves
            /// prefab null when the asset is not a GameObject.
            /// </summary>
            public void LoadPrefab()
            {
                prefab = (Resources.Load(prefabPath)) as GameObject;
            }
        }

        public enum CellType
        {
            Information,
            EventLarge,
            EventSmall,
            Space,
            Separator,
        }
        /// <summary>
        /// Maps each CellType to its CellTypeModel. The constructor fills in all five enum values,
        /// so every lookup in CellSize and the Get*Cell methods finds a key.
        /// </summary>
        private Dictionary<CellType, CellTypeModel> _cellTypeInfo;
        /// <summary>
        /// One row of the list: the cell type to build, the notice or event model it shows, and its
        /// position, which appears in the names of notice and event cells.
        /// </summary>
        internal class CellDescriptionModel
        {
            public CellDescriptionModel() {}
            public CellType type { get; set; }
            public ModelSuite.Model model { get; set; }
            public int index { get; set; }
        }
        /// <summary>
        /// Rows in display order. A row's position equals its index field, because each entry is
        /// created with the list's Count before it is added.
        /// </summary>
        private List<CellDescriptionModel> _cellDescriptionList;
        /// <summary>
        /// Event banner textures keyed by image URL; the first texture stored for a URL is the one
        /// kept.
        /// </summary>
        private Dictionary<string, Texture> _cachedTexture;

        private ListView _listView;
        private InformationIndexModel _model;
        [SerializeField] private DialogContent _dialog;
        [SerializeField] private UILabel _emptyLabel;
        /// <summary>
        /// Caps on the leading part of the list: at most three notices come before the events, and
        /// at most one event gets the large cell.
        /// </summary>
        private const int _informationNum = 3;
        private const int _eventLargeNum = 1;
        /// <summary>
        /// Cursors into the notice and event lists. They carry across the loops of BuildCellInfo,
        /// so each later loop resumes where an earlier one stopped, and they are never reset, so
        /// BuildCellInfo must run only once.
        /// </summary>
        private int _currentInfoNum;
        private int _currentEventNum;

        public InformationView()
        {
            _cellTypeInfo = new Dictionary<CellType, CellTypeModel>()
            {
                {CellType.Information,  new CellTypeModel(CellType.Information, "Prefabs/ListView/InformationCell", new Vector2(560, 30))},
                {CellType.EventLarge,   new CellTypeModel(CellType.EventLarge, "Prefabs/ListView/InformationEventLargeCell", new Vector2(560, 430))},
                {CellType.EventSmall,   new CellTypeModel(CellType.EventSmall, "Prefabs/ListView/InformationEventSmallCell", new Vector2(560, 188))},
                {CellType.Separator,    new CellTypeModel(CellType.Separator, "Prefabs/ListView/SeparatorCell", new Vector2(560, 2))},
                {CellType.Space,        new CellTypeModel(CellType.Space, string.Empty, new Vector2(560, 20))},
            };
            _cellDescriptionList = new List<CellDescriptionModel>();
            _cachedTexture = new Dictionary<string, Texture>();
        }

        private void Start() 
        {
            StartCoroutine(Init());
        }

        /// <summary>
        /// Init has no yield before its final yield break, so the whole setup finishes within the
        /// StartCoroutine call in Start.
        /// </summary>
        public IEnumerator Init() 
        {
            _model = UserDataManager.instance.informationIndexModel;
            _listView = ListView.Create(gameObject);
            _listView.gameObject.layer = gameObject.layer;
            _listView.name = GetType().Name;
            _listView.depth = 4100;
            _listView.loadBufferRow = 3;
            _listView.margin = new Vector2(0f, 20);
            _listView.SetRect(0, -7, 560, 800);
            _listView.alpha = 1.0f;
            _listView.dataSource = this;

            // Prefabs must be loaded before UpdateView, because ReloadData calls back into
            // CellAtIndex, which creates new cells from these prefabs.
            foreach (CellType t in _cellTypeInfo.Keys)
            {
                _cellTypeInfo[t].LoadPrefab();
            }

            if (_dialog != null)
            {
                _dialog.dialog.contentPanel.SetRect(0, -7, 682, 800);
            }

            BuildCellInfo();
            UpdateView();
            yield break;
        }

        private CellDescriptionModel SeparatorModel(int index)
        {
            return new CellDescriptionModel(){index=index, type=CellType.Separator, model=new InformationModel()};
        }

        private CellDescriptionModel SpaceModel(int index)
        {
            return new CellDescriptionModel(){index=index, type=CellType.Space, model=new InformationModel()};
        }

        /// <summary>
        /// Row order is: a space, up to three notices, a separator, up to one large event, a second
        /// separator, the remaining events as small cells with a closing separator, the remaining
        /// notices, and a final space. For example, 5 notices and 3 events give 13 rows: space 0,
        /// notices at rows 1–3, separator 4, large event 5, separator 6, small events 7–8,
        /// separator 9, notices at rows 10–11, space 12.
        /// </summary>
        private void BuildCellInfo()
        {
            _cellDescriptionList.Add(SpaceModel(_cellDescriptionList.Count));
            int numInformation = Mathf.Min(_model.information.Count, _informationNum);
            for (int i = 0; i < numInformation; ++i)
            {
                CellDescriptionModel cellDescriptionModel = new CellDescriptionModel();
                cellDescriptionModel.index = _cellDescriptionList.Count;
                cellDescriptionModel.type = CellType.Information;
                cellDescriptionModel.model = _model.information[_currentInfoNum];

                ++_currentInfoNum;
                _cellDescriptionList.Add(cellDescriptionModel);
            }

            // The first separator appears only when both lists are non-empty; with notices only,
            // the rows are just the two spaces and the notices.
            if (_model.information.Count != 0 && _model.eventInfo.Count != 0)
            {
                _cellDescriptionList.Add(SeparatorModel(_cellDescriptionList.Count));
            }

            int numEvent = Mathf.Min(_model.eventInfo.Count, _eventLargeNum);
            for (int i = 0; i < numEvent; ++i)
            {
                CellDescriptionModel cellDescriptionModel = new CellDescriptionModel();
                cellDescriptionModel.index = _cellDescriptionList.Count;
                cellDescriptionModel.type = CellType.EventLarge;
                cellDescriptionModel.model = _model.eventInfo[_currentEventNum];
                ++_currentEventNum;
                _cellDescriptionList.Add(cellDescriptionModel);
            }

            if (_model.information.Count != 0 && _model.eventInfo.Count != 0)
            {
                // The second separator is needed only if something follows the large event: more
                // events, or notices beyond the first three. With 2 notices and 1 event neither
                // holds, so the large event sits directly above the final space.
                if (_model.eventInfo.Count > 1 || (_model.information.Count - _currentInfoNum) > 0)
                {
                    _cellDescriptionList.Add(SeparatorModel(_cellDescriptionList.Count));
                }
            }

            numEvent = _model.eventInfo.Count - _currentEventNum;
            // The separator after the small events is added only when at least one small event
            // exists.
            if (numEvent != 0)
            {
                for (int i = 0; i < numEvent; ++i)
                {
                    CellDescriptionModel cellDescriptionModel = new CellDescriptionModel();
                    cellDescriptionModel.index = _cellDescriptionList.Count;
                    cellDescriptionModel.type = CellType.EventSmall;
                    cellDescriptionModel.model = _model.eventInfo[_currentEventNum];
                    ++_currentEventNum;
                    _cellDescriptionList.Add(cellDescriptionModel);
                }
                _cellDescriptionList.Add(SeparatorModel(_cellDescriptionList.Count));
            }

            numInformation = _model.information.Count - _currentInfoNum;
            for (int i = 0; i < numInformation; ++i)
            {
                CellDescriptionModel cellDescriptionModel = new CellDescriptionModel();
                cellDescriptionModel.index = _cellDescriptionList.Count;
                cellDescriptionModel.type = CellType.Information;
                cellDescriptionModel.model = _model.information[_currentInfoNum];

                ++_currentInfoNum;
                _cellDescriptionList.Add(cellDescriptionModel);
            }
            _cellDescriptionList.Add(SpaceModel(_cellDescriptionList.Count));
        }

        public void UpdateView()
        {
            // With neither notices nor events the list is not reloaded and the empty label shows.
            if (_model.information.Count + _model.eventInfo.Count > 0)
            {
                if (_listView != null)
                {
                    _listView.ReloadData();
                }
                ShowEmptyLabel(false);
            }
            else
            {
                ShowEmptyLabel(true);
            }
        }

        private void ShowEmptyLabel(bool flag)
        {
            if (_emptyLabel == null)
            {
                return;
            }
            _emptyLabel.gameObject.SetActive(flag);
        }

        public int CellCount()
        {
            return _cellDescriptionList.Count;
        }

        /// <summary>
        /// Always one column, so each row holds a single cell.
        /// </summary>
        public int ColumnCount()
        {
            return 1;
        }

        /// <summary>
        /// Height depends only on the row's type. For example, an EventLarge row is 560×430 and a
        /// Separator row is 560×2.
        /// </summary>
        public Vector2 CellSize(int index) 
        {
            CellDescriptionModel description = _cellDescriptionList[index];
            CellTypeModel cellInfo = _cellTypeInfo[description.type];
            return cellInfo.size;
        }

        /// <summary>
        /// Dispatches on the row's type, and both event sizes share GetEventCell. The trailing call
        /// is reached only for a value outside the five enum members.
        /// </summary>
        public ListViewCell CellAtIndex(int index)
        {
            CellDescriptionModel description = _cellDescriptionList[index];
            switch (description.type)
            {
                case CellType.Information:
                    return GetInformationCell(description);
                case CellType.EventLarge:
                case CellType.EventSmall:
                    return GetEventCell(description);
                case CellType.Separator:
                    return GetSeparatorCell(description);
                case CellType.Space:
                    return GetSpaceCell(description);
            }
            return GetInformationCell(description);
        }

        /// <summary>
        /// The banner URL depends on the cell type and on UserDataManager.instance.gitai: the large
        /// cell uses the info image URL and the small cell the middle banner URL. The model comes
        /// from ModelHelper.FetchEventInfoModel, or is assembled from the index entry when that
        /// returns null. The banner comes from the cache, or else shows the default while it loads
        /// asynchronously.
        /// </summary>
        private ListViewCell GetEventCell(CellDescriptionModel description)
        {
            CellTypeModel cellInfo = _cellTypeInfo[description.type];
            InformationEventModel eventModel = description.model as InformationEventModel;

            string url;
            if (cellInfo.type == CellType.EventLarge)
            {
                if (UserDataManager.instance.gitai)
                {
                    url = ModelHelper.EventGitaiInfoImageURL(TypeString(eventModel.type), eventModel.id);
                }
                else
                {
                    url = ModelHelper.EventInfoImageURL(TypeString(eventModel.type), eventModel.id);
                }
            }
            else
            {
                if (UserDataManager.instance.gitai)
                {
                    url = ModelHelper.EventGitaiMiddleBannerImageURL(TypeString(eventModel.type), eventModel.id);
                }
                else
                {
                    url = ModelHelper.EventMiddleBannerImageURL(TypeString(eventModel.type), eventModel.id);
                }
            }

            string identifier = cellInfo.type.ToString();
            InformationEventCell cell = _listView.DequeueReusableCell<InformationEventCell>(identifier);
            if (cell == null)
            {
                cell = ListViewCell.Create<InformationEventCell>(cellInfo.prefab, identifier);
                cell.gameObject.layer = gameObject.layer;
                cell.width = (int)cellInfo.size.x;
                cell.height = (int)cellInfo.size.y;
                // The click handler is attached only when the cell is created, so a reused cell
                // keeps exactly one subscription and does not navigate twice per tap.
                cell.clickedAction += OnEventPressed;
            }
            else 
            {
                CacheTexture(url, cell.texture);
            }
            cell.name = identifier + "_" + description.index;

            EventModel model = ModelHelper.FetchEventInfoModel(TypeString(eventModel.type), eventModel.id);
            if (model == null)
            {
                // Fallback model built from the index entry, so the cell still gets an id and an
                // overview; its type has already been converted by TypeString.
                model = new EventModel();
                model.type = TypeString(eventModel.type);
                model.id = eventModel.id;
                model.title = eventModel.title;
                model.overView = eventModel.overview;
            }
            cell.SetModel(model);

            Texture texture = GetCachedTexture(url);
            if (texture != null)
            {
                cell.SetTexture(texture);
            }
            else 
            {
                // Resetting to the default first keeps a reused cell from showing the previous
                // event's banner while the new one loads.
                cell.SetTexture(null);
                cell.AsyncRawLoad(url);
            }

            return cell;
        }

        private ListViewCell GetInformationCell(CellDescriptionModel description)
        {
            CellTypeModel cellInfo = _cellTypeInfo[description.type];
            string identifier = cellInfo.ToString();

            InformationCell cell = _listView.DequeueReusableCell<InformationCell>(identifier);
            if (cell == null)
            {
                cell = ListViewCell.Create<InformationCell>(_cellTypeInfo[CellType.Information].prefab, identifier);
                cell.gameObject.layer = gameObject.layer;
                cell.width = (int)cellInfo.size.x;
                cell.height = (int)cellInfo.size.y;
                cell.clickedAction += OnPressed;
            }
            cell.name = identifier + "_" + description.index;
            cell.SetModel(description.model as InformationModel);
            return cell;
        }

        private ListViewCell GetSeparatorCell(CellDescriptionModel description)
        {
            CellTypeModel cellInfo = _cellTypeInfo[description.type];
            string identifier = cellInfo.type.ToString();
            // Separators and spaces carry no data, so a reused cell only needs its name reset.
            ListViewCell cell = _listView.DequeueReusableCell<ListViewCell>(identifier);
            if (cell == null)
            {
                cell = ListViewCell.Create<ListViewCell>(cellInfo.prefab, identifier);
                cell.gameObject.layer = gameObject.layer;
                cell.width = (int)cellInfo.size.x;
                cell.height = (int)cellInfo.size.y;
            }
            cell.name = identifier;
            return cell;
        }

        private ListViewCell GetSpaceCell(CellDescriptionModel description)
        {
            CellTypeModel cellInfo = _cellTypeInfo[description.type];
            string identifier = cellInfo.type.ToString();
            ListViewCell cell = _listView.DequeueReusableCell<ListViewCell>(identifier);
            if (cell == null)
            {
                // Unlike the other types, a space cell is created from its identifier alone, with
                // no prefab; only its size is set.
                cell = ListViewCell.Create<ListViewCell>(identifier);
                cell.gameObject.layer = gameObject.layer;
                cell.width = (int)cellInfo.size.x;
                cell.height = (int)cellInfo.size.y;
            }
            cell.name = identifier;
            return cell;
        }

        private Texture GetCachedTexture(string url) 
        {
            // The null check comes first because Dictionary.ContainsKey throws
            // ArgumentNullException for a null key.
            if (url == null)
            {
                return null;
            }

            if (_cachedTexture.ContainsKey(url))
            {
                return _cachedTexture[url];
            }
            return null;
        }

        private void CacheTexture(string url, Texture texture) 
        {
            if (url == null || texture == null)
            {
                return;
            }

            // An existing entry is left as is, since Dictionary.Add throws on a duplicate key.
            if (_cachedTexture.ContainsKey(url))
            {
                return;
            }
            _cachedTexture.Add(url, texture);
        }

        /// <summary>
        /// Maps the codes 1 and 2 to single and collection and returns anything else unchanged. So
        /// TypeString("single") is still single, and applying it twice does no harm.
        /// </summary>
        private string TypeString(string type) 
        {
            if (type == "1")
            {
                return "single";
            }
            if (type == "2")
            {
                return "collection";
            }
            return type;
        }

        /// <summary>
        /// Goes to the SingleEvent scene under the current scene's parent path, passing type and id
        /// in the query. It then calls Confirm on the hosting dialog when one is set.
        /// </summary>
        private void OnEventPressed(UnityEngine.Object cell) 
        {
            InformationEventCell informationEventCell = cell as InformationEventCell;
            SceneId id = new SceneId(SceneMediator.GetInstance().currentSceneId.Parent.path + "/SingleEvent");
            id.query.keyValues.Add("type", TypeString(informationEventCell.model.type));
            id.query.keyValues.Add("id", informationEventCell.model.id);
            SceneMediator.GetInstance().Goto(id);
            if (_dialog != null)
            {
                _dialog.dialog.Confirm(null);
            }
        }

        /// <summary>
        /// Fades the list out over 0.1 s while the detail opens; OnBack runs the reverse fade.
        /// </summary>
        private void OnPressed(UnityEngine.Object cell)
        {
            InformationCell informationCell = cell as InformationCell;
            if (_listView != null)
            {
                DOTween.To(()=>_listView.alpha, (a)=>{ _listView.alpha=a;}, 0, 0.1f).SetEase(Ease.Linear);
            }
            ShowInformationDetail(informationCell.model);
        }

        /// <summary>
        /// Each tap creates a fresh detail dialog under this view, and OnBack destroys it again. A
        /// null model returns before anything is created.
        /// </summary>
        private void ShowInformationDetail(InformationModel model)
        {
            if (model == null)
            {
                return;
            }

            GameObject prefab = Resources.Load<GameObject>("Prefabs/Dialog/InformationDetail");
            GameObject go = Instantiate(prefab) as GameObject;
            go.transform.ResetTo(gameObject);
            InformationDetailDialogContent content = go.GetComponent<InformationDetailDialogContent>();
            content.SetModel(model);
            content.backAction = OnBack;
        }

        /// <summary>
        /// Restores full alpha over 0.1 s and destroys the detail content's whole GameObject, so
        /// each opened detail lasts from one tap to one back.
        /// </summary>
        private void OnBack(DialogContent content)
        {
            if (_listView != null)
            {
                DOTween.To(()=>_listView.alpha, (a)=>{ _listView.alpha=a;}, 1, 0.1f).SetEase(Ease.Linear);
            }
            GameObject.Destroy(content.gameObject);
        }
    }
}
