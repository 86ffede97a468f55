using System;
using System.Collections.Generic;

namespace GenericUndoRedo
{
    /// <summary>
    /// Undo and redo stacks of mementos over one subject. Do records the step that undoes a change
    /// just made; Undo restores it and pushes the memento Restore returns onto the redo stack, Redo
    /// does the reverse. Steps recorded between BeginCompoundDo and EndCompoundDo undo as one.
    /// </summary>
    internal class UndoRedoHistory<T>
    {
        private const int DEFAULT_CAPACITY = 100;

        private readonly T m_Subject;
        private readonly LinkedList<IMemento<T>> m_UndoStack = new LinkedList<IMemento<T>>();
        private readonly Stack<IMemento<T>> m_RedoStack = new Stack<IMemento<T>>();
        private CompoundMemento<T> m_TempMemento;
        private int m_CompoundDepth;
        private bool m_InUndoRedo;

        public UndoRedoHistory(T subject) : this(subject, DEFAULT_CAPACITY)
        {
        }

        public UndoRedoHistory(T subject, int capacity)
        {
            m_Subject = subject;
            Capacity = capacity;
        }

        /// <summary>
        /// Most undo steps kept; the oldest is dropped past it.
        /// </summary>
        public int Capacity { get; set; }

        /// <summary>
        /// True while an undo or redo replays a step, so the code it runs records no new step.
        /// </summary>
        public bool InUndoRedo
        {
            get { return m_InUndoRedo; }
        }

        public int UndoCount
        {
            get { return m_UndoStack.Count; }
        }

        public int RedoCount
        {
            get { return m_RedoStack.Count; }
        }

        public bool CanUndo
        {
            get { return m_UndoStack.Count != 0; }
        }

        public bool CanRedo
        {
            get { return m_RedoStack.Count != 0; }
        }

        public void BeginCompoundDo()
        {
            if (m_CompoundDepth == 0)
            {
                m_TempMemento = new CompoundMemento<T>();
            }
            m_CompoundDepth++;
        }

        public void EndCompoundDo()
        {
            if (m_CompoundDepth == 0)
            {
                throw new InvalidOperationException("EndCompoundDo without BeginCompoundDo.");
            }
            m_CompoundDepth--;
            if (m_CompoundDepth == 0)
            {
                CompoundMemento<T> compound = m_TempMemento;
                m_TempMemento = null;
                if (compound.Count != 0)
                {
                    PushUndo(compound);
                    m_RedoStack.Clear();
                }
            }
        }

        /// <summary>
        /// Records the step that undoes a change just made; a new step clears the redo stack.
        /// </summary>
        public void Do(IMemento<T> memento)
        {
            if (m_InUndoRedo)
            {
                throw new InvalidOperationException("Do is not allowed during undo or redo.");
            }
            if (m_TempMemento != null)
            {
                m_TempMemento.Add(memento);
            }
            else
            {
                PushUndo(memento);
                m_RedoStack.Clear();
            }
        }

        public void Undo()
        {
            if (m_CompoundDepth != 0)
            {
                throw new InvalidOperationException("Undo is not allowed inside a compound step.");
            }
            if (!CanUndo)
            {
                return;
            }
            IMemento<T> top = m_UndoStack.First.Value;
            m_UndoStack.RemoveFirst();
            m_InUndoRedo = true;
            try
            {
                m_RedoStack.Push(top.Restore(m_Subject));
            }
            finally
            {
                m_InUndoRedo = false;
            }
        }

        public void Redo()
        {
            if (m_CompoundDepth != 0)
            {
                throw new InvalidOperationException("Redo is not allowed inside a compound step.");
            }
            if (!CanRedo)
            {
                return;
            }
            IMemento<T> top = m_RedoStack.Pop();
            m_InUndoRedo = true;
            try
            {
                PushUndo(top.Restore(m_Subject));
            }
            finally
            {
                m_InUndoRedo = false;
            }
        }

        /// <summary>
        /// Drops the newest redo step.
        /// </summary>
        public void PopRedo()
        {
            if (CanRedo)
            {
                m_RedoStack.Pop();
            }
        }

        public void Clear()
        {
            m_UndoStack.Clear();
            m_RedoStack.Clear();
        }

        private void PushUndo(IMemento<T> memento)
        {
            m_UndoStack.AddFirst(memento);
            while (m_UndoStack.Count > Capacity)
            {
                m_UndoStack.RemoveLast();
            }
        }
    }

    /// <summary>
    /// Several mementos undone as one step, in the reverse order they were recorded.
    /// </summary>
    internal class CompoundMemento<T> : IMemento<T>
    {
        private readonly List<IMemento<T>> m_Mementos = new List<IMemento<T>>();

        public int Count
        {
            get { return m_Mementos.Count; }
        }

        public void Add(IMemento<T> memento)
        {
            m_Mementos.Add(memento);
        }

        public bool IsSupported
        {
            get { return m_Mementos.TrueForAll(m => m.IsSupported); }
        }

        public IMemento<T> Restore(T target)
        {
            CompoundMemento<T> inverse = new CompoundMemento<T>();
            for (int i = m_Mementos.Count - 1; i >= 0; i--)
            {
                inverse.Add(m_Mementos[i].Restore(target));
            }
            return inverse;
        }
    }
}
