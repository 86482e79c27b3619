/*
 * Shows a row of image pages and moves between them by swipe or by Next/Prev. AsyncSetImages
 * rebuilds the page list: the serialized _page is reused as the first page, and clones of it are
 * made for the rest. Each page's image is fetched through the asset pool and then loaded by a
 * coroutine. _origin and _current drive Layout, which places every page relative to the current
 * one. OnDrag adds up horizontal movement, and OnPress acts on the total when the press is
 * released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

using Engine.Common;
using Engine.Platform.Unity.Asset;

namespace Engine.Platform.Unity.NGUI.Dialog {
    /// <summary>
    /// Pages of images side by side, span apart; a swipe (or Next/Prev) moves one page. The
    /// images are raw files (".png" names) fetched through the asset pool.
    /// </summary>
    public class SlideShowDialogContent : DialogContent {
        const float MoveDuration = 0.25f;

        [SerializeField] UITexture _page = null;

        /// <summary>
        /// Distance between two pages, which is also how far a swipe moves them.
        /// </summary>
        public float span = 570;

        private List<UITexture> _pages = new List<UITexture>();
        private Vector3 _origin;
        private int _current = 0;
        private float _drag = 0;

        /// <summary>
        /// One page per image; each page shows its image once it has been fetched.
        /// </summary>
        public void AsyncSetImages(List<string> names) {
            if (null == _page) {
                Debug.LogWarning("SlideShowDialogContent :: no page");
                return;
            }
            if (0 == _pages.Count) {
                // The origin is taken only on the first call, because later layouts move _page
                // away from it; after showing page 2, _page sits at origin.x - 2 * span.
                _origin = _page.transform.localPosition;
            }
            // The loop starts at 1 because _pages[0] is _page itself, which is kept and reused.
            for (int i = 1; i < _pages.Count; i++) {
                Destroy(_pages[i].gameObject);
            }
            _pages.Clear();

            for (int i = 0; i < names.Count; i++) {
                UITexture page = _page;
                if (0 < i) {
                    GameObject go = (GameObject)Instantiate(_page.gameObject);
                    go.transform.parent = _page.transform.parent;
                    go.transform.localRotation = _page.transform.localRotation;
                    go.transform.localScale = _page.transform.localScale;
                    page = go.GetComponent<UITexture>();
                }
                _pages.Add(page);
                page.mainTexture = null;
                UITexture target = page;
                AssetPool.instance.RawFetch(names[i], (IAsset asset) => {
                    // Unity's null comparison is true for destroyed objects, so a fetch that
                    // finishes after the dialog or page is gone starts no load.
                    if (null != this && null != target) {
                        StartCoroutine(LoadImage(target, asset));
                    }
                });
            }
            _current = 0;
            // This places the pages instantly with no tween, with page 0 at the origin.
            Layout(false);
        }

        public void Next() {
            MoveTo(_current + 1);
        }

        public void Prev() {
            MoveTo(_current - 1);
        }

        private IEnumerator LoadImage(UITexture page, IAsset asset) {
            if (!string.IsNullOrEmpty(asset.error)) {
                Debug.LogWarning("SlideShowDialogContent :: " + asset.error);
                yield break;
            }
            WWW www = new WWW("file://" + asset.path);
            yield return www;
            // The page may have been destroyed while the file was loading, and on a load error its
            // texture stays null.
            if (null != page && string.IsNullOrEmpty(www.error)) {
                page.mainTexture = www.texture;
            }
            www.Dispose();
        }

        private void MoveTo(int index) {
            // Indexes out of range are ignored, so Next on the last page and any move on an empty
            // list do nothing.
            if (index < 0 || _pages.Count <= index || index == _current) {
                return;
            }
            _current = index;
            Layout(true);
        }

        private void Layout(bool animate) {
            for (int i = 0; i < _pages.Count; i++) {
                // With span 570 and _current 1, page 0 is at origin.x - 570, page 1 at origin.x
                // and page 2 at origin.x + 570.
                float x = _origin.x + (i - _current) * span;
                if (animate) {
                    _pages[i].transform.DOLocalMoveX(x, MoveDuration);
                } else {
                    _pages[i].transform.localPosition = new Vector3(x, _origin.y, _origin.z);
                }
            }
        }

        // NGUI: the press starts a swipe, the release ends it.
        void OnPress(bool pressed) {
            if (pressed) {
                _drag = 0;
                return;
            }
            // The threshold is a quarter span, 142.5 for 570. A release after dragging 150 left
            // goes to Next, and a smaller drag keeps the current page.
            if (_drag <= -span / 4) {
                Next();
            } else if (span / 4 <= _drag) {
                Prev();
            }
            _drag = 0;
        }

        void OnDrag(Vector2 delta) {
            _drag += delta.x;
        }
    }
}
