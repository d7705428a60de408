/*
 * Holds a key name with a growing array of messages and orders instances by culture-sensitive
 * comparison of their key names, so sorting an array of them sorts by key.
 */
using System;

namespace GarvoVo.Utility
{
	public class KeyedMessageList : IComparable
	{
		public KeyedMessageList()
		{
			this.KeyName = "";
			this.Messages = new string[0];
		}

		public string KeyName
		{
			get { return _KeyName; }
			set { _KeyName = value; }
		}

		public string[] Messages
		{
			get { return _Messages; }
			set { _Messages = value; }
		}

		public void AddMessage(string message)
		{
			if (_Messages == null || _Messages.Length == 0)
			{
				_Messages = new string[1];
			}
			else
			{
				// Array.Resize copies into a new array one slot longer, so each added message
				// costs a copy of all earlier ones.
				Array.Resize<string>(ref _Messages, _Messages.Length + 1);
			}

			_Messages[_Messages.Length - 1] = message;
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if (obj is KeyedMessageList)
			{
				KeyedMessageList keyedList = (KeyedMessageList)obj;
				return this.KeyName.CompareTo(keyedList.KeyName);
			}
			else
			{
				return this.KeyName.CompareTo(obj.ToString());
			}
		}

		#endregion

		protected string _KeyName;
		protected string[] _Messages;
	}
}
