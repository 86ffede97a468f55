using System;
using System.Collections.Generic;

namespace Dorrevia.Toolbox.CurveEditor2.Wizards
{
    /// <summary>
    /// The pages of a wizard ordered by their index (the key they were added with; keys need not
    /// be contiguous), with the page currently shown.
    /// </summary>
    public class WizardPageCollection
    {
        private readonly SortedList<int, IWizardPage> m_Pages = new SortedList<int, IWizardPage>();
        private int m_CurrentIndex = -1;

        internal event EventHandler<WizardPageLocationChangedEventArgs> WizardPageLocationChanged;

        public int Count
        {
            get { return m_Pages.Count; }
        }

        /// <summary>
        /// The page with the given index key.
        /// </summary>
        public IWizardPage this[int index]
        {
            get { return GetPageByIndex(index); }
        }

        /// <summary>
        /// The pages in index order.
        /// </summary>
        public IList<IWizardPage> Pages
        {
            get { return m_Pages.Values; }
        }

        public IWizardPage CurrentPage
        {
            get { return GetPageByIndex(m_CurrentIndex); }
        }

        public int CurrentIndex
        {
            get { return m_CurrentIndex; }
        }

        public IWizardPage FirstPage
        {
            get { return m_Pages.Count == 0 ? null : m_Pages.Values[0]; }
        }

        public IWizardPage LastPage
        {
            get { return m_Pages.Count == 0 ? null : m_Pages.Values[m_Pages.Count - 1]; }
        }

        public WizardPageLocation PageLocation
        {
            get
            {
                int pos = m_Pages.IndexOfKey(m_CurrentIndex);
                if (pos <= 0)
                {
                    return WizardPageLocation.Start;
                }
                if (pos == m_Pages.Count - 1)
                {
                    return WizardPageLocation.End;
                }
                return WizardPageLocation.Middle;
            }
        }

        public bool CanMoveNext
        {
            get
            {
                int pos = m_Pages.IndexOfKey(m_CurrentIndex);
                return pos >= 0 && pos < m_Pages.Count - 1;
            }
        }

        public bool CanMovePrevious
        {
            get { return m_Pages.IndexOfKey(m_CurrentIndex) > 0; }
        }

        /// <summary>
        /// Adds or replaces the page at index. The current index is kept, so a rebuilt sequence
        /// goes on from the page shown.
        /// </summary>
        public void Add(int index, IWizardPage page)
        {
            m_Pages[index] = page;
        }

        /// <summary>
        /// Removes all pages but keeps the current index.
        /// </summary>
        public void Clear()
        {
            m_Pages.Clear();
        }

        public IWizardPage GetPageByIndex(int index)
        {
            IWizardPage page;
            return m_Pages.TryGetValue(index, out page) ? page : null;
        }

        public void MoveFirst()
        {
            if (m_Pages.Count != 0)
            {
                MoveTo(m_Pages.Keys[0]);
            }
        }

        public void MoveNext()
        {
            if (CanMoveNext)
            {
                MoveTo(m_Pages.Keys[m_Pages.IndexOfKey(m_CurrentIndex) + 1]);
            }
        }

        public void MovePrevious()
        {
            if (CanMovePrevious)
            {
                MoveTo(m_Pages.Keys[m_Pages.IndexOfKey(m_CurrentIndex) - 1]);
            }
        }

        private void MoveTo(int index)
        {
            int previous = m_CurrentIndex;
            m_CurrentIndex = index;
            WizardPageLocationChanged?.Invoke(this, new WizardPageLocationChangedEventArgs
            {
                PageIndex = index,
                PreviousPageIndex = previous,
                PageLocation = PageLocation
            });
        }
    }
}
