using System;
using System.Collections;

namespace C1.Framework
{
    /// <summary>
    /// The children of an element. Adding an element sets its parent to the owner (removing it
    /// from a previous parent first); removing it clears the parent. Each change marks the owner
    /// for a new layout.
    /// </summary>
    public class ElementList : ArrayList
    {
        private readonly Element _owner;

        internal ElementList(Element owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The element whose children these are.
        /// </summary>
        public Element Owner
        {
            get { return _owner; }
        }

        public new Element this[int index]
        {
            get { return (Element)base[index]; }
            set
            {
                // Putting an element back at its own index does nothing; otherwise it would be
                // detached and reattached, with a removal and an addition reported.
                Element old = (Element)base[index];
                if (old == value)
                {
                    return;
                }
                Detach(old);
                Attach(value);
                base[index] = value;
                Changed(old, value);
            }
        }

        public override int Add(object value)
        {
            Element element = (Element)value;
            // Attaching first takes the element out of any list it is in, this one included, so it
            // never appears twice.
            Attach(element);
            int index = base.Add(element);
            Changed(null, element);
            return index;
        }

        public override void Insert(int index, object value)
        {
            Element element = (Element)value;
            Attach(element);
            // Detaching from a previous place in this same list may have moved the index.
            base.Insert(Math.Min(index, Count), element);
            Changed(null, element);
        }

        public override void Remove(object obj)
        {
            int index = IndexOf(obj);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public override void RemoveAt(int index)
        {
            Element old = (Element)base[index];
            base.RemoveAt(index);
            Detach(old);
            Changed(old, null);
        }

        public override void Clear()
        {
            if (Count == 0)
            {
                return;
            }
            // The copy is taken before clearing, so each element is detached and reported once the
            // list is already empty.
            object[] items = ToArray();
            base.Clear();
            foreach (Element old in items)
            {
                Detach(old);
                Changed(old, null);
            }
        }

        private void Attach(Element element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            Element oldParent = element.Parent;
            if (oldParent != null)
            {
                // This goes through the previous parent's own list, which detaches the element and
                // notifies that parent.
                oldParent.Children.Remove(element);
            }
            // The parent is set only after the removal, because that list detaches only elements
            // whose parent is still its owner.
            element.SetParent(_owner);
        }

        private void Detach(Element element)
        {
            // An element whose parent is no longer the owner is left as it is.
            if (element != null && element.Parent == _owner)
            {
                element.Invalidate();
                element.SetParent(null);
                element.NotifyTreeVisibility();
            }
        }

        private void Changed(Element removed, Element added)
        {
            if (removed != null)
            {
                _owner.OnChildRemoved(removed);
            }
            if (added != null)
            {
                added.NotifyTreeVisibility();
                added.SetDirty();
                _owner.OnChildAdded(added);
            }
        }
    }
}
