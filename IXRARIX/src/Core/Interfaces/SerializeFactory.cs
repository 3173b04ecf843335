using System;
using System.IO;
using System.Linq;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Interfaces
{
	/// <summary>
	/// Saving and loading of objects whose concrete type is only known at run time: a key naming the type is
	/// written before the object, and reading the key makes an empty object of that type to read into.
	/// </summary>
	public static class SerializeFactory
	{
		public interface ISerializeFactoryWorker<T>
		{
			void WriteKey(BinaryWriter stream, T item);

			/// <summary>
			/// version is that of the record holding the key, for workers whose key layout changed.
			/// </summary>
			T NewFromKey(BinaryReader stream, int version);
		}

		/// <summary>
		/// The key is the type's index in the array, so the array's order is part of the file format.
		/// Each type needs a parameterless constructor (it may be private).
		/// </summary>
		public class CodedArrayWorker<T> : ISerializeFactoryWorker<T> where T : class
		{
			private readonly Type[] mTypes;

			public CodedArrayWorker(Type[] types)
			{
				Debugging.AssertObject(types, "types of " + typeof(T).Name);
				mTypes = types;
			}

			public void WriteKey(BinaryWriter stream, T item)
			{
				int code = Array.IndexOf(mTypes, item.GetType());
				Debugging.AssertCondition(code >= 0, item.GetType().Name + " has no type code");
				stream.Write(code);
			}

			public T NewFromKey(BinaryReader stream, int version)
			{
				int code = stream.ReadInt32();
				if (code < 0 || code >= mTypes.Length)
					throw new IXRARIXException($"The file is damaged or newer than this program: unknown {typeof(T).Name} type {code}.");
				return (T)Activator.CreateInstance(mTypes[code], true);
			}

			/// <summary>
			/// True when the array holds every concrete type derived from T once and nothing else, so that
			/// every such object can be saved and a type added to the program is not forgotten here.
			/// </summary>
			protected bool DoubleCheckTypeArray()
			{
				var concrete = ReflectionUtility<T>.DerivedTypes().Where(type => !type.IsAbstract).ToList();
				return mTypes.Distinct().Count() == mTypes.Length
					&& mTypes.Length == concrete.Count
					&& concrete.All(type => mTypes.Contains(type));
			}
		}
	}
}
