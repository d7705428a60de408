using System;
using System.Collections;
using System.ComponentModel;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci.GUI
{
	/// <summary>
	/// The queued items, bound as the data source of the queue grid. Items are found by list index
	/// or by name, and each keeps a 1-based Position that sorting by other columns leaves alone.
	/// </summary>
	public class ProcessableItemCollection : IBindingList
	{
		protected ArrayList _Items = new ArrayList();
		protected PropertyDescriptor _SortProperty;
		protected ListSortDirection _SortDirection;

		public event ListChangedEventHandler ListChanged;

		public ProcessableItem this[int index]
		{
			get { return (ProcessableItem)_Items[index]; }
		}

		/// <summary>
		/// The item with the given name, or null if there is none.
		/// </summary>
		public ProcessableItem this[string name]
		{
			get
			{
				foreach (ProcessableItem item in _Items)
				{
					if (item.Name == name)
					{
						return item;
					}
				}
				return null;
			}
		}

		public int Count
		{
			get { return _Items.Count; }
		}

		/// <summary>
		/// Appends the item and gives it the last position.
		/// </summary>
		public int Add(ProcessableItem item)
		{
			item.Position = _Items.Count + 1;
			int index = _Items.Add(item);
			OnListChanged(ListChangedType.ItemAdded, index);
			return index;
		}

		public bool Contains(string name)
		{
			return this[name] != null;
		}

		/// <summary>
		/// The list index of the item at the given position, or -1.
		/// </summary>
		public int IndexOf(int position)
		{
			for (int i = 0; i < _Items.Count; i++)
			{
				if (this[i].Position == position)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Removes the item at the list index; the items behind its position move up one place.
		/// </summary>
		public void RemoveAt(int index)
		{
			int position = this[index].Position;
			_Items.RemoveAt(index);
			foreach (ProcessableItem item in _Items)
			{
				if (item.Position > position)
				{
					item.Position--;
				}
			}
			OnListChanged(ListChangedType.ItemDeleted, index);
		}

		/// <summary>
		/// Exchanges the items at two positions, both their positions and their places in the list.
		/// </summary>
		public void Swap(int position1, int position2)
		{
			int index1 = IndexOf(position1);
			int index2 = IndexOf(position2);
			object item1 = _Items[index1];
			_Items[index1] = _Items[index2];
			_Items[index2] = item1;
			this[index1].Position = position1;
			this[index2].Position = position2;
			OnListChanged(ListChangedType.Reset, -1);
		}

		public IEnumerator GetEnumerator()
		{
			return new ProcessableItemEnumerator(this).GetEnumerator();
		}

		protected void OnListChanged(ListChangedType type, int index)
		{
			if (ListChanged != null)
			{
				ListChanged(this, new ListChangedEventArgs(type, index));
			}
		}

		#region IBindingList
		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			_SortProperty = property;
			_SortDirection = direction;
			object[] before = _Items.ToArray();
			_Items.Sort(new GenericObjectComparer(property, direction));
			// A sort that leaves the order as it was sends no notification, so the grid keeps its
			// row selection; the queue grid relies on this when it reselects moved items.
			for (int i = 0; i < before.Length; i++)
			{
				if (before[i] != _Items[i])
				{
					OnListChanged(ListChangedType.Reset, -1);
					break;
				}
			}
		}

		public void RemoveSort()
		{
			_SortProperty = null;
		}

		public bool IsSorted { get { return _SortProperty != null; } }
		public PropertyDescriptor SortProperty { get { return _SortProperty; } }
		public ListSortDirection SortDirection { get { return _SortDirection; } }
		public bool SupportsSorting { get { return true; } }
		public bool SupportsChangeNotification { get { return true; } }
		public bool SupportsSearching { get { return false; } }
		public bool AllowNew { get { return false; } }
		public bool AllowEdit { get { return true; } }
		public bool AllowRemove { get { return true; } }
		object IBindingList.AddNew() { throw new NotSupportedException(); }
		void IBindingList.AddIndex(PropertyDescriptor property) { }
		void IBindingList.RemoveIndex(PropertyDescriptor property) { }
		int IBindingList.Find(PropertyDescriptor property, object key) { throw new NotSupportedException(); }
		#endregion

		#region IList
		object IList.this[int index]
		{
			get { return _Items[index]; }
			set { throw new NotSupportedException(); }
		}
		bool IList.IsReadOnly { get { return false; } }
		bool IList.IsFixedSize { get { return false; } }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return _Items.SyncRoot; } }
		int IList.Add(object value) { return Add((ProcessableItem)value); }
		void IList.Clear() { _Items.Clear(); OnListChanged(ListChangedType.Reset, -1); }
		bool IList.Contains(object value) { return _Items.Contains(value); }
		int IList.IndexOf(object value) { return _Items.IndexOf(value); }
		void IList.Insert(int index, object value) { throw new NotSupportedException(); }
		void IList.Remove(object value) { if (_Items.Contains(value)) RemoveAt(_Items.IndexOf(value)); }
		void ICollection.CopyTo(Array array, int index) { _Items.CopyTo(array, index); }
		#endregion
	}
}
