/*
 * A popup that shows one page at a time from an ordered list and can move between pages. Open
 * toggles the whole popup: opening shows the page at the current index, and closing closes the
 * last shown page. busy is set while a page's open animation runs, and it blocks Open, SetIndex
 * and further ShowNext calls until OpenPage records last and clears busy.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace Features.UI.Popup
{
    public class PopupListView : MonoBehaviour, IPopupView
    {
        [SerializeField] bool openOnEnable = true;
        [SerializeField] bool openOnAwake = true;
        [SerializeField] private List<PageView> pages = new();
        private int index;
        private PageView last;
        private bool busy;
        private bool opened;
        public bool IsOpen => opened;

        private void Awake()
        {
            Init();
        }

        private void Start()
        {
            if (openOnAwake)
                Open();
        }

        private void Init()
        {
            pages.ForEach(p => p.Init(this));
        }
        private void OnEnable()
        {
            if (openOnEnable)
                Open();
        }

        public void Open()
        {
            if (busy) return;
            // Each call flips the state, so calling Open twice opens the popup and then closes it
            // again.
            opened = !opened;

            if (opened)
            {
                ShowNext();
            }
            else
            {
                last?.Close();
            }
        }

        public void SetIndexByPage(PageView page)
        {
            // IndexOf gives -1 for a page that is not in the list, and the clamp turns that into
            // 0.
            var newIndex = Math.Clamp(pages.IndexOf(page), 0, pages.Count-1);
            if (newIndex != index)
            {
                index = newIndex;
                // This only closes the old page; it does not open the page at the new index.
                if (opened)
                {
                    last?.Close();
                }
            }
        }

        /// <summary>
        /// Moves by i pages, clamped to the list; staying on the same index does nothing. The old
        /// page closes while the new one opens.
        /// </summary>
        public void SetIndex(int i)
        {
            if (!opened || busy) return;
            // With 3 pages at index 2, SetIndex(1) clamps to 2 and nothing happens, while
            // SetIndex(-1) moves to 1.
            var newIndex = Math.Clamp(index + i,  0, pages.Count-1);
            if (newIndex != index)
            {
                index = newIndex;
                last?.Close();
                ShowNext();
            }
        }

        public void ShowNext()
        {
            if (!busy)
            {
                busy = true;
                OpenPage();
            }
            else
            {
                Debug.Log("is busy");
            }
        }

        /// <summary>
        /// Because this is async void, ShowNext returns before the animation ends, and busy stays
        /// set until then.
        /// </summary>
        private async void OpenPage()
        {
            // A null list entry is not opened but is still recorded as last.
            if (pages[index] != null)
                await pages[index].Open();

            last = pages[index];
            busy = false;
        }
    } 
}
