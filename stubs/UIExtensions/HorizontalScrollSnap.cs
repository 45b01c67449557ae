// Stand-in for Unity UI Extensions' HorizontalScrollSnap: a pager over the child pages of its
// content. Page changes are immediate (no scrolling is drawn) and raise OnSelectionPageChangedEvent,
// which the host wires to its listeners as the inspector would.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [Serializable] public class SelectionPageChangedEvent : UnityEvent<int> { }

        /// <summary>The container whose children are the pages (the ScrollRect's content in Unity).</summary>
        public Transform content;

        public int StartingScreen = 0;

        [SerializeField] SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

        int _currentPage;

        public SelectionPageChangedEvent OnSelectionPageChangedEvent
        {
            get { return m_OnSelectionPageChangedEvent; }
            set { m_OnSelectionPageChangedEvent = value; }
        }

        void Awake()
        {
            _currentPage = StartingScreen;
        }

        public int CurrentPage { get { return _currentPage; } }

        public int PageCount { get { return content != null ? content.childCount : 0; } }

        /// <summary>Moves to the next page; on the last page it does nothing.</summary>
        public void NextScreen()
        {
            if (_currentPage < PageCount - 1)
            {
                _currentPage++;
                m_OnSelectionPageChangedEvent.Invoke(_currentPage);
            }
        }
    }
}
