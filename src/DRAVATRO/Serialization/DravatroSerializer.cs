using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DRAVATRO.Serialization
{
	/// <summary>
	/// Reads and writes one value of a plain type: bool, int, uint, long, float, string, Vector3.
	/// A string is length-prefixed, so an ASCII string of a given length always takes the same bytes.
	/// </summary>
	public static class DravatroSerializer<T>
	{
		public static void Read(BinaryReader i_Reader, ref T io_Value)
		{
			io_Value = (T)ValueSerializer.Read(i_Reader, typeof(T));
		}

		public static void Write(BinaryWriter i_Writer, T i_Value)
		{
			ValueSerializer.Write(i_Writer, typeof(T), i_Value);
		}
	}

	/// <summary>A list of plain values: the count, then each item.</summary>
	public static class DravatroSerializer<TList, TItem> where TList : IList<TItem>, new()
	{
		public static void Read(BinaryReader i_Reader, ref TList io_List)
		{
			io_List = new TList();
			int count = i_Reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				io_List.Add((TItem)ValueSerializer.Read(i_Reader, typeof(TItem)));
			}
		}

		public static void Write(BinaryWriter i_Writer, TList i_List)
		{
			i_Writer.Write(i_List.Count);
			foreach (TItem item in i_List)
			{
				ValueSerializer.Write(i_Writer, typeof(TItem), item);
			}
		}
	}

	/// <summary>A dictionary of plain keys and values: the count, then each key and its value.</summary>
	public static class DravatroSerializer<TDict, TKey, TValue> where TDict : IDictionary<TKey, TValue>, new()
	{
		public static void Read(BinaryReader i_Reader, ref TDict io_Dict)
		{
			io_Dict = new TDict();
			int count = i_Reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				TKey key = (TKey)ValueSerializer.Read(i_Reader, typeof(TKey));
				io_Dict[key] = (TValue)ValueSerializer.Read(i_Reader, typeof(TValue));
			}
		}

		public static void Write(BinaryWriter i_Writer, TDict i_Dict)
		{
			i_Writer.Write(i_Dict.Count);
			foreach (KeyValuePair<TKey, TValue> pair in i_Dict)
			{
				ValueSerializer.Write(i_Writer, typeof(TKey), pair.Key);
				ValueSerializer.Write(i_Writer, typeof(TValue), pair.Value);
			}
		}
	}

	/// <summary>The binary form of each plain type.</summary>
	internal static class ValueSerializer
	{
		public static object Read(BinaryReader i_Reader, Type i_Type)
		{
			if (i_Type == typeof(bool))		return i_Reader.ReadBoolean();
			if (i_Type == typeof(int))		return i_Reader.ReadInt32();
			if (i_Type == typeof(uint))		return i_Reader.ReadUInt32();
			if (i_Type == typeof(long))		return i_Reader.ReadInt64();
			if (i_Type == typeof(float))	return i_Reader.ReadSingle();
			if (i_Type == typeof(string))	return i_Reader.ReadString();
			if (i_Type == typeof(Vector3))	return new Vector3(i_Reader.ReadSingle(), i_Reader.ReadSingle(), i_Reader.ReadSingle());
			throw new NotSupportedException("DravatroSerializer: " + i_Type);
		}

		/// <summary>A null string is written as an empty one.</summary>
		public static void Write(BinaryWriter i_Writer, Type i_Type, object i_Value)
		{
			if (i_Type == typeof(bool))			i_Writer.Write((bool)i_Value);
			else if (i_Type == typeof(int))		i_Writer.Write((int)i_Value);
			else if (i_Type == typeof(uint))	i_Writer.Write((uint)i_Value);
			else if (i_Type == typeof(long))	i_Writer.Write((long)i_Value);
			else if (i_Type == typeof(float))	i_Writer.Write((float)i_Value);
			else if (i_Type == typeof(string))	i_Writer.Write((string)i_Value ?? string.Empty);
			else if (i_Type == typeof(Vector3))
			{
				Vector3 vector = (Vector3)i_Value;
				i_Writer.Write(vector.x);
				i_Writer.Write(vector.y);
				i_Writer.Write(vector.z);
			}
			else throw new NotSupportedException("DravatroSerializer: " + i_Type);
		}
	}
}
