using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenlaRa.DataAccessLayer
{
	/// <summary>
	/// Summary description for ServiceParameterCollection.
	/// </summary>
	[DataContract]
	public class ServiceParameterCollection :
	IDataParameterCollection, IEnumerator
	{
		/// <summary>
		/// paramList and paramNames are kept in step. paramList gives case-insensitive lookup by
		/// name and paramNames keeps the order used for index access and enumeration. Both are
		/// DataMembers, so both cross the service boundary.
		/// </summary>
		[DataMember]
		public Dictionary<string,ServiceParameter> paramList = 
			new Dictionary<string,ServiceParameter>(StringComparer.OrdinalIgnoreCase);
		[DataMember]
		public List<string> paramNames = new List<string>();
		#region IDataParameterCollection Members

		/// <summary>Removes a parameter from collection.</summary>
		/// <param name="parameterName">parameter name to be removed</param>
		public void RemoveAt(string parameterName)
		{
			paramList.Remove(parameterName);
			// Every matching entry is removed, compared ignoring case, to match how the dictionary
			// compares keys.
			paramNames.RemoveAll(name => string.Equals(name, parameterName, StringComparison.OrdinalIgnoreCase));
		}
		/// <summary>Get and set the parameter object in the collection with the specified name</summary>
		/// <param name="parameterName">Name of the parameter to be fetched or set</param>
		public object this[string parameterName]
		{
			get
			{
				// An unknown name throws KeyNotFoundException.
				return paramList[parameterName];
			}
			set
			{
				// The type must match exactly, so subclasses are rejected. A null value throws
				// NullReferenceException.
				if (value.GetType() == typeof(ServiceParameter))
				{
					// Only paramList is written here; paramNames is left unchanged.
					paramList[parameterName] = (ServiceParameter)value;
				}
				else
				{
					throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceParameter)));
				}
			}
		}

		/// <summary>Checks whether the parameter collection contains the specified parameter.</summary>
		public bool Contains(string parameterName)
		{
			return paramList.ContainsKey(parameterName);
		}
		/// <summary>Gets the location of the object <see cref="ServiceParameter"/> within the collection.</summary>
		public int IndexOf(string parameterName)
		{
			// List.IndexOf compares names exactly, including case. It returns -1 when no name
			// matches.
			return this.paramNames.IndexOf(parameterName);
		}

		#endregion

		#region IList Members
		/// <summary>Gets a value indicating whether collection is read only. Default is false</summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>Get and set the parameter object in the collection at the specified location</summary>
		/// <param name="index">Index of the parameter to be fetched or set</param>
		object IList.this[int index]
		{
			get
			{
				string paramName = this.paramNames[index];
				return this.paramList[paramName];
			}
			set
			{
				if (value.GetType() == typeof(ServiceParameter))
				{
					this.paramList[this.paramNames[index]] = (ServiceParameter)value;
				}
				else
				{
					throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceParameter)));
				}
			}
		}

		/// <summary>Removes the paramter from the specified location.</summary>
		/// <param name="index">The location of the paramter to be removed</param>
		/// <seealso cref="IList.RemoveAt"/>
		void IList.RemoveAt(int index)
		{
			string paramName = this.paramNames[index];
			// Which parameter to drop is read from paramNames first, then it is removed from both
			// lists.
			this.paramNames.RemoveAt(index);
			this.paramList.Remove(paramName);
		}

		
		public void Insert(int index, object value)
		{
			if (value.GetType() == typeof(ServiceParameter))
			{
				string paramName = ((ServiceParameter)value).ParameterName;
				// Dictionary.Add throws on a duplicate name (ignoring case) before paramNames is
				// touched, so the two lists stay in step.
				this.paramList.Add(paramName, (ServiceParameter)value);
				this.paramNames.Insert(index, paramName);
			}
			else
			{
				throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceParameter)));
			}
		}

		public void Remove(object value)
		{
			if (value.GetType() == typeof(ServiceParameter))
			{
				string paramName = ((ServiceParameter)value).ParameterName;
				this.paramList.Remove(paramName);
				// List.Remove drops only the first entry whose case matches exactly.
				this.paramNames.Remove(paramName);
			}
			else
			{
				throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceParameter)));
			}
		}

		bool IList.Contains(object value)
		{
            // Any value that is not a ServiceParameter throws InvalidCastException.
            return paramList.ContainsValue((ServiceParameter)value);
		}

		/// <summary>Removes all parameters from the collection.</summary>
		public void Clear()
		{
			this.paramList.Clear();
			this.paramNames.Clear();
		}

		int IList.IndexOf(object value)
		{
			if (value.GetType() == typeof(ServiceParameter))
			{
				string paramName = ((ServiceParameter)value).ParameterName;
				return this.paramNames.IndexOf(paramName);
			}
			else
			{
				throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceParameter)));
			}
		}

		/// <summary>Adds a Parameter object to the parameter collection.</summary>
		/// <exception cref="Exception">if Type other than Parameter is passed</exception>
		public int Add(object value)
		{
			if (value.GetType() == typeof(ServiceParameter))
			{
				ServiceParameter param = (ServiceParameter)value;
				// A duplicate name throws here, before paramNames is changed.
				this.paramList.Add(param.ParameterName, param);
				this.paramNames.Add(param.ParameterName);
				return 1;
			}
			else
			{
				throw new Exception(string.Format("only {0} objects allowed", typeof(ServiceParameter)));
			}
		}

		#endregion

		#region ICollection Members
		///<summary>Gets a value indicating whether collection is of fixed length or not.</summary>
		public bool IsFixedSize
		{
			get { return false; }
		}
		/// <summary>Gets a value indicating whether the collection is synchronized.</summary>
		/// <value>Always return false to indicate that the collection is not synchronized</value>
		public bool IsSynchronized
		{
			get { return false; }
		}
		/// <summary>Gets the number of parameters in the Collection</summary>
		public int Count
		{
			get { return this.paramList.Count; }
		}

		/// <summary>Unimplemented</summary>
		public void CopyTo(Array array, int index)
		{
		}

		/// <summary>Unimplemented</summary>
		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region IEnumerable Members
		/// <summary>Returns an <see cref="IEnumerator"/> that is used to iterate throug the collection</summary>
		public IEnumerator GetEnumerator()
		{
			// The collection is its own enumerator, so two enumerations running at the same time
			// share one cursor.
			Reset();
			return this;
		}

		#endregion

		#region IEnumerator Members
		private int currentIndex = -1;
		/// <summary>Resets the enumerator</summary>
		public void Reset()
		{
			currentIndex = -1;
		}

		/// <summary>Returns the current element on which Enumerator is pointing to</summary>
		public object Current
		{
			get
			{

				// Before the first MoveNext the index is -1 and this throws.
				string paramName = this.paramNames[this.currentIndex];
				return this.paramList[paramName];

			}
		}

		/// <summary>Moves the enumerator to the next element</summary>
		public bool MoveNext()
		{
			// Pre-increments and compares with the count. With 2 parameters, the first two calls
			// move to indexes 0 and 1 and return true; the third moves to 2 and returns false.
			return (this.paramList.Count > (currentIndex = currentIndex + 1));
		}

		#endregion
	}
}
