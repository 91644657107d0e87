using System;
using System.Collections.Generic;
using UnityEngine;
using FriendGraph.Business;

namespace FriendGraph.Model
{
	/// <summary>Describes a root node containing a list of handles.</summary>
	/// <remarks>Can't use SerializableField attributes unless we get Unity to interpert this type too.
	/// Making the field public does work but not recommended for reasons outside the scope of this comment.
	/// This class will construct a collection of uninterface'd objects we can explicitly upcast.
	/// This unboxes a collection of interface objects but requires an upcast to unbox each entry.
	/// ex:
	/// DataContainer<ChatGroup, IChatGroup> temp;
	/// List<IChatGroup> temp_A(n) = temp.Data.(n) as Concrete(n).
	/// List<IChatGroup> temp_B(n) = new IChatGroup(temp.Data->Concrete_0, temp.Data->Concrete_1, ...).
	/// </remarks>
	///

	[Serializable]
	public class DataContainer<T_Concrete, T_Interface> : IDatas<T_Interface>, IDatasTotal, IConcreteDatas<T_Concrete> where T_Concrete : T_Interface
	{
		[SerializeField] protected List<T_Concrete> data;

		public DataContainer()
		{
			// Starts empty so Data and Total work before any set; SetConcreteData(null) would make
			// both throw.
			data = new List<T_Concrete>();
		}

		/// <summary>Returns a collection of concretes as a list of interface objects.</summary>
		/// <remarks>This operation is a bit heavy and will allocate memory.</remarks>
		public List<T_Interface> Data => data.ConvertAll<T_Interface>(from => from);

		/// <summary>Retrieve the number of avaliable entries.</summary>
		/// <remarks>Virtual for inheritence.</remarks>
		public virtual int Total
		{
			get
			{
				// Counts through Data, which allocates a converted copy on every call.
				return Data.Count;
			}

			// Assignments are dropped here; RangedDataContainer overrides this to store a value.
			protected set { }
		}

		/// <summary>A convenience method to get the value as a concretly typed list.</summary>
		///
		public List<T_Concrete> GetConcreteData()
		{
			// Returns the backing list, so edits change the container.
			return data;
		}

		/// <summary>A convenience method to set the value as a concretly typed List set.</summary>
		public void SetConcreteData(List<T_Concrete> concretes)
		{
			data = concretes;
		}
	}

	/// <summary>Specialized case of the above container class where the concrete and interface types are the same.</summary>
	/// <remarks>If this was C++ I'd use a template to typedef the class instead of using this catch-all class.</remarks>
	///<typeparam name="T_Concrete">A concrete type, usually where a concrete class is also the interface type.</typeparam>
	///
	[Serializable]
	public class DataContainer<T_Concrete> : DataContainer<T_Concrete, T_Concrete>
	{
		// Nothing else to do here.
	}

	/// <summary>A data container containing other data that responds to range queries.</summary>
	/// <remarks>Has a total count of items in addition to other items to respond to range queries.</remarks>
	/// 
	[Serializable]
	public class RangedDataContainer<T_Concrete, T_Interface> : DataContainer<T_Concrete, T_Interface>, IDataRange where T_Concrete : T_Interface
    {
		/// <summary>
		/// Filled from the payload; setters are protected, so only subclasses or deserialization
		/// change them.
		/// </summary>
		[SerializeField] protected int total;
		[SerializeField] protected int size;
		[SerializeField] protected int from;

		/// <summary>Retrieve the from identifier for this buffer.</summary>
		public int From
		{
			get => from;
			protected set => from = value;
		}

		/// <summary>Retrieve the size of this buffer in elements.</summary>
		/// <remarks>This value should be equal to data->length.</remarks>
		public int Size
		{
			get => size;
			protected set => size = value;
		}

		/// <summary>Retrieve the number of avaliable entries.</summary>
		/// <remarks>This value was calculated by the server and may be different than the ->size value.</remarks>
		public override int Total
		{
			// Returns the stored server total, not the entry count: a page with Size 20 can report
			// Total 120.
			get
			{
				return total;
			}

			protected set
			{
				total = value;
			}
		}
	}
}
