using System.Collections.Generic;
using System.IO;

namespace DRAVATRO.Serialization
{
	/// <summary>
	/// Reads and writes an IDravatroSerializable through its own ReadBinary/WriteBinary. Reading
	/// keeps the object ReadBinary returns (a struct comes back as a filled boxed copy).
	/// </summary>
	public static class DravatroSerializerClass<T> where T : IDravatroSerializable, new()
	{
		public static void Read(BinaryReader i_Reader, out T o_Value)
		{
			o_Value = (T)new T().ReadBinary(i_Reader);
		}

		public static void Write(BinaryWriter i_Writer, T i_Value)
		{
			i_Value.WriteBinary(i_Writer);
		}
	}

	/// <summary>A list of IDravatroSerializable items: the count, then each item.</summary>
	public static class DravatroSerializerClass<TList, TItem> where TList : IList<TItem>, new() where TItem : IDravatroSerializable, new()
	{
		public static void Read(BinaryReader i_Reader, out TList o_List)
		{
			o_List = new TList();
			int count = i_Reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				TItem item;
				DravatroSerializerClass<TItem>.Read(i_Reader, out item);
				o_List.Add(item);
			}
		}

		public static void Write(BinaryWriter i_Writer, TList i_List)
		{
			i_Writer.Write(i_List.Count);
			foreach (TItem item in i_List)
			{
				item.WriteBinary(i_Writer);
			}
		}
	}

	/// <summary>A dictionary of plain keys and IDravatroSerializable values: the count, then each key and its value.</summary>
	public static class DravatroSerializerClass<TDict, TKey, TValue> where TDict : IDictionary<TKey, TValue>, new() where TValue : IDravatroSerializable, new()
	{
		public static void Read(BinaryReader i_Reader, out TDict o_Dict)
		{
			o_Dict = new TDict();
			int count = i_Reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				TKey key = default(TKey);
				DravatroSerializer<TKey>.Read(i_Reader, ref key);
				TValue value;
				DravatroSerializerClass<TValue>.Read(i_Reader, out value);
				o_Dict[key] = value;
			}
		}

		public static void Write(BinaryWriter i_Writer, TDict i_Dict)
		{
			i_Writer.Write(i_Dict.Count);
			foreach (KeyValuePair<TKey, TValue> pair in i_Dict)
			{
				DravatroSerializer<TKey>.Write(i_Writer, pair.Key);
				pair.Value.WriteBinary(i_Writer);
			}
		}
	}
}
