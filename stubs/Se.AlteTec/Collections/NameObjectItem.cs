// Stand-in for the maker's shared library Se.AlteTec: a named value for lists and combo boxes.
using System.Collections;

namespace Se.AlteTec.Collections
{
	/// <summary>A value shown under a name (bind a list control with DisplayMember = "Name").</summary>
	public class NameObjectItem
	{
		private readonly string _name;
		private readonly object _value;

		public NameObjectItem(string name, object value)
		{
			_name = name;
			_value = value;
		}

		public string Name
		{
			get { return _name; }
		}

		public object Value
		{
			get { return _value; }
		}

		/// <summary>One item per element of items, named by the element's property nameProperty.</summary>
		public static ArrayList CreateArrayList(ICollection items, string nameProperty)
		{
			ArrayList list = new ArrayList();
			foreach (object item in items)
			{
				object name = item.GetType().GetProperty(nameProperty).GetValue(item, null);
				list.Add(new NameObjectItem(name == null ? "" : name.ToString(), item));
			}
			return list;
		}
	}
}
