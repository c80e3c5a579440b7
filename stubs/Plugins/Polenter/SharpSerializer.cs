// Stand-in for Polenter.Serialization's SharpSerializer (object graph serialiser), binary mode: writes an
// object graph to a stream and reads it back whole, each value with its runtime type so that it comes
// back as the same type (int stays int, a double a double, an enum its enum). Handles null, primitives,
// strings, enums, DateTime, TimeSpan, Guid, decimal, arrays, lists, dictionaries, other collections with
// an Add method, and other classes and structs through their public fields and read/write properties.
// An object met twice in the graph is written once and referred to after that.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Polenter.Serialization
{
	public enum BinarySerializationMode
	{
		SizeOptimized,
		Burst,
	}

	public sealed class SharpSerializerBinarySettings
	{
		/// <summary>
		/// Mode is kept but never read here, so SizeOptimized and Burst give the same bytes in this
		/// stub, whereas SharpSerializer writes a different binary layout for each mode.
		/// </summary>
		public BinarySerializationMode Mode { get; set; }

		public SharpSerializerBinarySettings()
		{
			Mode = BinarySerializationMode.SizeOptimized;
		}

		public SharpSerializerBinarySettings(BinarySerializationMode mode)
		{
			Mode = mode;
		}
	}

	public sealed class SharpSerializer
	{
		private const uint Magic = 0x53535A31;

		private readonly SharpSerializerBinarySettings m_settings;

		/// <summary>
		/// The parameterless constructor gives binary settings in this stub, while
		/// SharpSerializer's parameterless constructor serialises to XML.
		/// </summary>
		public SharpSerializer()
			: this(new SharpSerializerBinarySettings())
		{
		}

		public SharpSerializer(SharpSerializerBinarySettings settings)
		{
			m_settings = settings ?? new SharpSerializerBinarySettings();
		}

		public void Serialize(object data, Stream stream)
		{
			BinaryWriter bw = new BinaryWriter(stream, Encoding.UTF8, true);
			// The stub writes its own layout, beginning with this marker, which Deserialize checks
			// before it reads anything. Streams written by SharpSerializer's binary mode are not
			// read correctly here, and streams written here are not read correctly by
			// SharpSerializer.
			bw.Write(Magic);
			new GraphWriter(bw).Write(data);
			bw.Flush();
		}

		public object Deserialize(Stream stream)
		{
			BinaryReader br = new BinaryReader(stream, Encoding.UTF8, true);
			if (br.ReadUInt32() != Magic)
			{
				throw new InvalidDataException("Not a serialised object graph");
			}
			return new GraphReader(br).Read();
		}
	}

	internal enum Tag : byte
	{
		Null,
		Bool,
		Byte,
		SByte,
		Int16,
		UInt16,
		Int32,
		UInt32,
		Int64,
		UInt64,
		Single,
		Double,
		Decimal,
		Char,
		String,
		DateTime,
		TimeSpan,
		Guid,
		Enum,
		Array,
		Dictionary,
		Collection,
		Object,
		Reference,
		Type,
	}

	internal static class Members
	{
		private static readonly Dictionary<Type, MemberInfo[]> s_cache = new Dictionary<Type, MemberInfo[]>();

		/// <summary>Public instance fields and public read/write properties, in a stable order.</summary>
		public static MemberInfo[] Of(Type type)
		{
			lock (s_cache)
			{
				MemberInfo[] members;
				if (s_cache.TryGetValue(type, out members))
				{
					return members;
				}
				List<MemberInfo> list = new List<MemberInfo>();
				// Public fields are written and read back here as well as properties, unlike
				// SharpSerializer, which serialises only public properties.
				foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if (!f.IsNotSerialized && !f.IsInitOnly)
					{
						list.Add(f);
					}
				}
				foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0
						&& p.GetGetMethod() != null && p.GetSetMethod() != null)
					{
						list.Add(p);
					}
				}
				members = list.ToArray();
				s_cache[type] = members;
				return members;
			}
		}

		public static Type TypeOf(MemberInfo m)
		{
			FieldInfo f = m as FieldInfo;
			return f != null ? f.FieldType : ((PropertyInfo)m).PropertyType;
		}

		public static object Get(MemberInfo m, object target)
		{
			FieldInfo f = m as FieldInfo;
			return f != null ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target, null);
		}

		public static void Set(MemberInfo m, object target, object value)
		{
			FieldInfo f = m as FieldInfo;
			if (f != null)
			{
				f.SetValue(target, value);
			}
			else
			{
				((PropertyInfo)m).SetValue(target, value, null);
			}
		}

		/// <summary>The element type of a collection with an Add(T) method, or null.</summary>
		public static MethodInfo AddMethod(Type type)
		{
			if (!typeof(IEnumerable).IsAssignableFrom(type))
			{
				return null;
			}
			foreach (Type itf in type.GetInterfaces())
			{
				if (itf.IsGenericType && itf.GetGenericTypeDefinition() == typeof(ICollection<>))
				{
					return itf.GetMethod("Add");
				}
			}
			return null;
		}
	}

	internal sealed class GraphWriter
	{
		private readonly BinaryWriter m_bw;
		private readonly Dictionary<object, int> m_refs = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		private readonly Dictionary<Type, int> m_types = new Dictionary<Type, int>();

		public GraphWriter(BinaryWriter bw)
		{
			m_bw = bw;
		}

		private void WriteType(Type type)
		{
			int id;
			if (m_types.TryGetValue(type, out id))
			{
				m_bw.Write(id);
				return;
			}
			id = m_types.Count;
			m_types[type] = id;
			m_bw.Write(id);
			m_bw.Write(type.AssemblyQualifiedName);
		}

		public void Write(object value)
		{
			if (value == null)
			{
				m_bw.Write((byte)Tag.Null);
				return;
			}
			Type type = value.GetType();

			if (type.IsEnum)
			{
				m_bw.Write((byte)Tag.Enum);
				WriteType(type);
				m_bw.Write(Convert.ToInt64(value));
				return;
			}
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: m_bw.Write((byte)Tag.Bool); m_bw.Write((bool)value); return;
				case TypeCode.Byte: m_bw.Write((byte)Tag.Byte); m_bw.Write((byte)value); return;
				case TypeCode.SByte: m_bw.Write((byte)Tag.SByte); m_bw.Write((sbyte)value); return;
				case TypeCode.Int16: m_bw.Write((byte)Tag.Int16); m_bw.Write((short)value); return;
				case TypeCode.UInt16: m_bw.Write((byte)Tag.UInt16); m_bw.Write((ushort)value); return;
				case TypeCode.Int32: m_bw.Write((byte)Tag.Int32); m_bw.Write((int)value); return;
				case TypeCode.UInt32: m_bw.Write((byte)Tag.UInt32); m_bw.Write((uint)value); return;
				case TypeCode.Int64: m_bw.Write((byte)Tag.Int64); m_bw.Write((long)value); return;
				case TypeCode.UInt64: m_bw.Write((byte)Tag.UInt64); m_bw.Write((ulong)value); return;
				case TypeCode.Single: m_bw.Write((byte)Tag.Single); m_bw.Write((float)value); return;
				case TypeCode.Double: m_bw.Write((byte)Tag.Double); m_bw.Write((double)value); return;
				case TypeCode.Decimal: m_bw.Write((byte)Tag.Decimal); m_bw.Write((decimal)value); return;
				case TypeCode.Char: m_bw.Write((byte)Tag.Char); m_bw.Write((ushort)(char)value); return;
				case TypeCode.String: m_bw.Write((byte)Tag.String); m_bw.Write((string)value); return;
				case TypeCode.DateTime: m_bw.Write((byte)Tag.DateTime); m_bw.Write(((DateTime)value).ToBinary()); return;
			}
			if (value is TimeSpan)
			{
				m_bw.Write((byte)Tag.TimeSpan);
				m_bw.Write(((TimeSpan)value).Ticks);
				return;
			}
			if (value is Guid)
			{
				m_bw.Write((byte)Tag.Guid);
				m_bw.Write(((Guid)value).ToByteArray());
				return;
			}
			if (value is Type)
			{
				m_bw.Write((byte)Tag.Type);
				m_bw.Write(((Type)value).AssemblyQualifiedName);
				return;
			}

			if (!type.IsValueType)
			{
				int refId;
				if (m_refs.TryGetValue(value, out refId))
				{
					m_bw.Write((byte)Tag.Reference);
					m_bw.Write(refId);
					return;
				}
				m_refs[value] = m_refs.Count;
			}

			Array array = value as Array;
			if (array != null)
			{
				m_bw.Write((byte)Tag.Array);
				WriteType(type.GetElementType());
				m_bw.Write(array.Rank);
				for (int d = 0; d < array.Rank; ++d)
				{
					m_bw.Write(array.GetLength(d));
				}
				foreach (object item in array)
				{
					Write(item);
				}
				return;
			}

			IDictionary dict = value as IDictionary;
			if (dict != null)
			{
				m_bw.Write((byte)Tag.Dictionary);
				WriteType(type);
				m_bw.Write(dict.Count);
				foreach (DictionaryEntry entry in dict)
				{
					Write(entry.Key);
					Write(entry.Value);
				}
				return;
			}

			IList list = value as IList;
			if (list != null || Members.AddMethod(type) != null)
			{
				List<object> items = new List<object>();
				foreach (object item in (IEnumerable)value)
				{
					items.Add(item);
				}
				m_bw.Write((byte)Tag.Collection);
				WriteType(type);
				m_bw.Write(items.Count);
				foreach (object item in items)
				{
					Write(item);
				}
				return;
			}

			m_bw.Write((byte)Tag.Object);
			WriteType(type);
			MemberInfo[] members = Members.Of(type);
			m_bw.Write(members.Length);
			foreach (MemberInfo m in members)
			{
				m_bw.Write(m.Name);
				Write(Members.Get(m, value));
			}
		}
	}

	internal sealed class GraphReader
	{
		private readonly BinaryReader m_br;
		private readonly List<object> m_refs = new List<object>();
		private readonly List<Type> m_types = new List<Type>();

		public GraphReader(BinaryReader br)
		{
			m_br = br;
		}

		private Type ReadType()
		{
			int id = m_br.ReadInt32();
			if (id < m_types.Count)
			{
				return m_types[id];
			}
			Type type = ResolveType(m_br.ReadString());
			m_types.Add(type);
			return type;
		}

		private static Type ResolveType(string name)
		{
			Type type = Type.GetType(name, false);
			if (type != null)
			{
				return type;
			}
			// Look the type up among the loaded assemblies, by name without version.
			type = Type.GetType(name, an =>
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (a.GetName().Name == an.Name)
					{
						return a;
					}
				}
				return null;
			}, null, false);
			if (type == null)
			{
				throw new InvalidDataException("Unknown type in serialised data: " + name);
			}
			return type;
		}

		private static object Create(Type type)
		{
			if (type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
			{
				return ctor.Invoke(null);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		public object Read()
		{
			Tag tag = (Tag)m_br.ReadByte();
			switch (tag)
			{
				case Tag.Null: return null;
				case Tag.Bool: return m_br.ReadBoolean();
				case Tag.Byte: return m_br.ReadByte();
				case Tag.SByte: return m_br.ReadSByte();
				case Tag.Int16: return m_br.ReadInt16();
				case Tag.UInt16: return m_br.ReadUInt16();
				case Tag.Int32: return m_br.ReadInt32();
				case Tag.UInt32: return m_br.ReadUInt32();
				case Tag.Int64: return m_br.ReadInt64();
				case Tag.UInt64: return m_br.ReadUInt64();
				case Tag.Single: return m_br.ReadSingle();
				case Tag.Double: return m_br.ReadDouble();
				case Tag.Decimal: return m_br.ReadDecimal();
				case Tag.Char: return (char)m_br.ReadUInt16();
				case Tag.String: return m_br.ReadString();
				case Tag.DateTime: return DateTime.FromBinary(m_br.ReadInt64());
				case Tag.TimeSpan: return new TimeSpan(m_br.ReadInt64());
				case Tag.Guid: return new Guid(m_br.ReadBytes(16));
				case Tag.Type: return ResolveType(m_br.ReadString());
				case Tag.Enum:
				{
					Type type = ReadType();
					return Enum.ToObject(type, m_br.ReadInt64());
				}
				case Tag.Reference:
					return m_refs[m_br.ReadInt32()];
				case Tag.Array:
				{
					Type elementType = ReadType();
					int rank = m_br.ReadInt32();
					int[] lengths = new int[rank];
					for (int d = 0; d < rank; ++d)
					{
						lengths[d] = m_br.ReadInt32();
					}
					Array array = Array.CreateInstance(elementType, lengths);
					m_refs.Add(array);
					int[] index = new int[rank];
					for (int n = 0; n < array.Length; ++n)
					{
						int rest = n;
						for (int d = rank - 1; d >= 0; --d)
						{
							index[d] = lengths[d] == 0 ? 0 : rest % lengths[d];
							rest = lengths[d] == 0 ? 0 : rest / lengths[d];
						}
						array.SetValue(Read(), index);
					}
					return array;
				}
				case Tag.Dictionary:
				{
					Type type = ReadType();
					IDictionary dict = (IDictionary)Create(type);
					m_refs.Add(dict);
					int count = m_br.ReadInt32();
					for (int i = 0; i < count; ++i)
					{
						object key = Read();
						dict[key] = Read();
					}
					return dict;
				}
				case Tag.Collection:
				{
					Type type = ReadType();
					object collection = Create(type);
					m_refs.Add(collection);
					int count = m_br.ReadInt32();
					IList list = collection as IList;
					MethodInfo add = list == null ? Members.AddMethod(type) : null;
					for (int i = 0; i < count; ++i)
					{
						object item = Read();
						if (list != null)
						{
							list.Add(item);
						}
						else
						{
							add.Invoke(collection, new object[] { item });
						}
					}
					return collection;
				}
				case Tag.Object:
				{
					Type type = ReadType();
					object obj = Create(type);
					if (!type.IsValueType)
					{
						m_refs.Add(obj);
					}
					int count = m_br.ReadInt32();
					Dictionary<string, MemberInfo> byName = new Dictionary<string, MemberInfo>();
					foreach (MemberInfo m in Members.Of(type))
					{
						byName[m.Name] = m;
					}
					for (int i = 0; i < count; ++i)
					{
						string name = m_br.ReadString();
						object value = Read();
						MemberInfo member;
						if (byName.TryGetValue(name, out member))
						{
							Members.Set(member, obj, value);
						}
					}
					return obj;
				}
				default:
					throw new InvalidDataException("Bad serialised data");
			}
		}
	}
}
